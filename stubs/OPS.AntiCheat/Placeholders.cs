// Stand-in for OPS.AntiCheat's namespaces that the game only imports (OPS.AntiCheat.Prefs,
// OPS.AntiCheat.Prevention): one internal placeholder type each, so that the namespace exists in
// the compiled stand-in (OPS.AntiCheat itself exists through its nested namespaces).
namespace OPS.AntiCheat.Prefs
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace OPS.AntiCheat.Prevention
{
    internal static class NamespacePlaceholder
    {
    }
}
