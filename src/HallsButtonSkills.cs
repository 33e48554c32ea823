/*
 * Hides its own object at start if the title scene is loaded at that moment.
 */
using UnityEngine;
using UnityEngine.UI;

public class HallsButtonSkills : MonoBehaviour
{
    void Start()
    {
        if (UnityEngine.SceneManagement.SceneManager.GetSceneByBuildIndex(SceneControlManager.TITLESCENE_ID).isLoaded)
        {
            gameObject.SetActive(false);
        }

    }

    void Update()
    {
        
    }
}
