/*
 * Names two base locations; PersistentDataPath is 0, so unset fields hold it.
 */
namespace BayatGames.SaveGameFree
{

    public enum SaveGamePath
    {
        PersistentDataPath,
        DataPath
    }

}
