/*
 * A Unity component that keeps a Transform's rotation across sessions. Start loads it when
 * loadOnStart is set, Update turns it about z from the Horizontal axis each frame, and quitting
 * the application saves it. Save and Load use the same identifier, and each takes whatever
 * serializer SerializerDropdown.Singleton reports at the moment it is called.
 */
using UnityEngine;
using BayatGames.SaveGameFree;
using BayatGames.SaveGameFree.Serializers;
using BayatGames.SaveGameFree.Encoders;
using BayatGames.SaveGameFree.Types;

namespace BayatGames.SaveGameFree.Examples
{
    public class ExampleSaveRotation : MonoBehaviour
    {

        public Transform target;
        public bool loadOnStart = true;

        public string identifier = "exampleSaveRotation.dat";

        private void Start()
        {
            if(loadOnStart)
            {
                Load();
            }
        }

        private void Update()
        {
            Vector3 eulerAngles = target.rotation.eulerAngles;
            // Adds the raw axis value, between -1 and 1, as degrees on every frame, so a z of 30
            // with an axis of 0.5 becomes 30.5.
            eulerAngles.z += Input.GetAxis("Horizontal");
            target.rotation = Quaternion.Euler(eulerAngles);
        }

        void OnApplicationQuit()
        {
            Save();
        }

        /// <summary>
        /// Save the rotation of the target.
        /// </summary>
        public void Save()
        {
            SaveGame.Save<QuaternionSave>(identifier, target.rotation, SerializerDropdown.Singleton.ActiveSerializer);
        }

        /// <summary>
        /// Loads the rotation of the target.
        /// </summary>
        public void Load()
        {
            target.rotation = SaveGame.Load<QuaternionSave>(identifier, Quaternion.identity, SerializerDropdown.Singleton.ActiveSerializer);
        }
    }

}
