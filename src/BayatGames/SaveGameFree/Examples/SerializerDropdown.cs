// Replacement for the Save Game Free examples' SerializerDropdown (the library is not in this
// project): the examples' choice of serializer; this replacement has the JSON one.
using BayatGames.SaveGameFree.Serializers;
using UnityEngine;

namespace BayatGames.SaveGameFree.Examples
{
    public class SerializerDropdown : MonoBehaviour
    {
        public static SerializerDropdown Singleton;

        private readonly ISaveGameSerializer _activeSerializer = new SaveGameJsonSerializer();

        public ISaveGameSerializer ActiveSerializer => _activeSerializer;

        private void Awake()
        {
            Singleton = this;
        }
    }
}
