// ButtonCreator imports this namespace. The databases it reads live in the global namespace,
// because MainManager uses them without the import, so the namespace holds nothing.
namespace DatabaseAccess
{
}
