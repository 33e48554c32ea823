/*
 * A Unity component that keeps a Transform's local scale across sessions. Start optionally loads
 * it, Update grows or shrinks x and y from the Horizontal and Vertical axes each frame, and
 * quitting the application saves it. Save and Load share the identifier and read the active
 * serializer from SerializerDropdown.Singleton when called.
 */
using UnityEngine;
using BayatGames.SaveGameFree;
using BayatGames.SaveGameFree.Serializers;
using BayatGames.SaveGameFree.Encoders;
using BayatGames.SaveGameFree.Types;

namespace BayatGames.SaveGameFree.Examples
{
    public class ExampleSaveScale : MonoBehaviour
    {

        public Transform target;
        public bool loadOnStart = true;

        public string identifier = "exampleSaveScale.dat";

        private void Start()
        {
            if(loadOnStart)
            {
                Load();
            }
        }

        private void Update()
        {
            Vector3 targetScale = target.localScale;
            // Axis values run from -1 to 1 and are added on every frame with no floor, so an x of
            // 1 with an axis of -0.5 becomes 0.5.
            targetScale.x += Input.GetAxis("Horizontal");
            targetScale.y += Input.GetAxis("Vertical");
            target.localScale = targetScale;
        }

        void OnApplicationQuit()
        {
            Save();
        }

        /// <summary>
        /// Save the scale of the target.
        /// </summary>
        public void Save()
        {
            SaveGame.Save<Vector3Save>(identifier, target.localScale, SerializerDropdown.Singleton.ActiveSerializer);
        }

        /// <summary>
        /// Loads the scale of the target.
        /// </summary>
        public void Load()
        {
            target.localScale = SaveGame.Load<Vector3Save>(identifier, new Vector3Save(1f,1f,1f), SerializerDropdown.Singleton.ActiveSerializer);
        }
    }

}
