// Stand-in for the phone's saved-games (cloud) service: it keeps each named save as a file in
// cloud/ under Application.persistentDataPath, so a run can put another phone's copy there.
using System.IO;
using UnityEngine;

namespace SavedGames
{
    public static class SavedGameService
    {
        public static void Save(string name, byte[] data)
        {
            Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, "cloud"));
            File.WriteAllBytes(GetPath(name), data);
        }

        // Null when the cloud holds no save of that name.
        public static byte[] Load(string name)
        {
            return File.Exists(GetPath(name)) ? File.ReadAllBytes(GetPath(name)) : null;
        }

        private static string GetPath(string name)
        {
            return Path.Combine(Application.persistentDataPath, "cloud", name);
        }
    }
}
