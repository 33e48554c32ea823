using BayatGames.SaveGameFree.Examples;
using UnityEngine;
using UnityEngine.SceneManagement;
using Make = Play.Build;

namespace Play
{
    /// <summary>
    /// The Save Game Free example scene, opened by the start argument --save-game-example: the
    /// serializer choice and a target that the arrow keys stretch (scale example) and turn
    /// (rotation example); both keep it across starts.
    /// </summary>
    public static class SaveGameExampleScene
    {
        public const string NAME = "SaveGameFreeExample";
        public const int BUILD_INDEX = 90;

        public static void Create(Scene scene)
        {
            Make.Add<SerializerDropdown>("SerializerDropdown");
            Transform target = Make.Obj("Target").transform;
            Make.Add<ExampleSaveScale>("ExampleSaveScale").target = target;
            Make.Add<ExampleSaveRotation>("ExampleSaveRotation").target = target;
        }
    }
}
