// Stand-in for Unity.VisualScripting: the game only imports the namespace. It must hold no real
// type (it would make names in the importing file ambiguous), only one internal placeholder so
// that the namespace exists in the compiled stand-in.
namespace Unity.VisualScripting
{
    internal static class NamespacePlaceholder
    {
    }
}
