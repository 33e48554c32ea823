// Stand-in for Unity's Universal Render Pipeline (UnityEngine.Rendering.Universal): the game only
// imports the namespace (no Light2D or other type is used), so it holds one internal placeholder
// type so that it exists in the compiled stand-in.
namespace UnityEngine.Rendering.Universal
{
    internal static class NamespacePlaceholder
    {
    }
}
