// Stand-in for Unity's Localization package (UnityEngine.Localization and
// UnityEngine.Localization.Components): the game only imports these namespaces, so the nested one
// holds an internal placeholder type so that both exist in the compiled stand-in.
namespace UnityEngine.Localization.Components
{
    internal static class NamespacePlaceholder
    {
    }
}
