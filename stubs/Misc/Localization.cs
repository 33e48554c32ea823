// Stand-in for Unity's Localization package (UnityEngine.Localization and
// UnityEngine.Localization.Components): the game only imports these namespaces, so each holds one
// internal placeholder type so that it exists in the compiled stand-in.
namespace UnityEngine.Localization
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace UnityEngine.Localization.Components
{
    internal static class NamespacePlaceholder
    {
    }
}
