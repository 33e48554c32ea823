// Stand-in for JetBrains.Annotations: the game only imports the namespace, so it holds one
// internal placeholder type so that it exists in the compiled stand-in.
namespace JetBrains.Annotations
{
    internal static class NamespacePlaceholder
    {
    }
}
