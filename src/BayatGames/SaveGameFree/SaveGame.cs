// Replacement for the Save Game Free library's SaveGame class (the library is not in this
// project): saves and loads one object a file in Application.persistentDataPath through an
// ISaveGameSerializer, or a file's bytes as they are (SaveRaw, LoadRaw).
using System.IO;
using System.Text;
using BayatGames.SaveGameFree.Serializers;
using UnityEngine;

namespace BayatGames.SaveGameFree
{
    public static class SaveGame
    {
        public static Encoding DefaultEncoding = Encoding.UTF8;

        public static void Save<T>(string identifier, T obj, ISaveGameSerializer serializer)
        {
            string path = GetPath(identifier);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (FileStream stream = File.Create(path))
            {
                serializer.Serialize(obj, stream, DefaultEncoding);
            }
        }

        public static T Load<T>(string identifier, T defaultValue, ISaveGameSerializer serializer)
        {
            string path = GetPath(identifier);
            if (!File.Exists(path))
            {
                return defaultValue;
            }
            using (FileStream stream = File.OpenRead(path))
            {
                return serializer.Deserialize<T>(stream, DefaultEncoding);
            }
        }

        public static void SaveRaw(string identifier, byte[] byteArray)
        {
            string path = GetPath(identifier);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, byteArray);
        }

        // Null when nothing is saved under the identifier.
        public static byte[] LoadRaw(string identifier)
        {
            string path = GetPath(identifier);
            return File.Exists(path) ? File.ReadAllBytes(path) : null;
        }

        private static string GetPath(string identifier)
        {
            return Path.Combine(Application.persistentDataPath, identifier);
        }
    }
}
