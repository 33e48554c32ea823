// Stand-in for Unity.Mathematics: the game only imports the namespace. It must hold no real type
// (a Random or math here would make names in the importing files ambiguous), only one internal
// placeholder so that the namespace exists in the compiled stand-in.
namespace Unity.Mathematics
{
    internal static class NamespacePlaceholder
    {
    }
}
