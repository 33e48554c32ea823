/*
 * Two components for the in-game map of halls. MapContainer watches the halls key and opens or
 * fades out the map object, except while the player is typing, on the title screen or in the event
 * scene. MapFunctions sits on the map panel and builds the unlock table from defaults and save
 * data on Start, then colours the hall buttons. Its button handlers swap the current hall scene
 * for another through the scene control manager and hide the map, and OnEnable fades the panel in.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

public class MapContainer : MonoBehaviour
{
    public GameObject mapObject;

    private void Start()
    {
    }


    // Update is called once per frame
    void Update()
    {
        // Checked first, so typing text that includes the bound key does not toggle the map.
        if (MainManager.Instance.userIsTyping) return;

        if (SceneManager.GetSceneByBuildIndex(SceneControlManager.TITLESCENE_ID).isLoaded)
            return; //don't open map in titlescreen

        if (Input.GetKeyDown(SaveDataManager.Instance.playerSettings.keybindings["HallsKey"]))
        {

            // The event scene block applies only when more than one scene is loaded and this
            // object belongs to the event scene.
            if (SceneManager.sceneCount>1 && gameObject.scene == SceneManager.GetSceneByBuildIndex(SceneControlManager.EVENT_ID))
                return; //don't allow opening the map in event scene


            // Closing goes through the fade-out animation, while opening only activates the
            // object.
            if (mapObject.activeSelf)
                mapObject.GetComponent<ObjectFadeInOutAnimations>().PanelFadeOut();
            else
                mapObject.SetActive(true);
        }

    }
}

[RequireComponent(typeof(ObjectFadeInOutAnimations))]
public class MapFunctions : MonoBehaviour
{
    /// <summary>
    /// Keys are hall names. Any name in the save data is set to true, and a name not among the
    /// defaults is added as a new entry.
    /// </summary>
    public Dictionary<string, bool> unlockedHalls = new Dictionary<string, bool>();

    /// <summary>
    /// Build index of the scene holding this map, set in Start. The buttons use it both to skip
    /// reloading the current hall and as the scene to unload.
    /// </summary>
    private int _currentBuildIndex = -1;

    //text colors to update
    public TMP_Text tavernButtonText;
    public TMP_Text inventoryButtonText;
    public TMP_Text skillsButtonText;
    public TMP_Text storageButtonText;
    public TMP_Text forgeButtonText;
    public TMP_Text formationButtonText;
    public TMP_Text menuButtonText;

    // Start is called before the first frame update
    void Start()
    {
        _currentBuildIndex = gameObject.scene.buildIndex;

        unlockedHalls.Add("skills", true);
        unlockedHalls.Add("formation", false);
        unlockedHalls.Add("storage", false);
        unlockedHalls.Add("forge", false);
        unlockedHalls.Add("tavern", false);

        foreach (string unlockedHall in SaveDataManager.Instance.globalData.unlockedHalls)
        {
            // Save data can only unlock halls, never relock them; skills starts unlocked.
            unlockedHalls[unlockedHall] = true; //set save data unlocked halls overriding initial values
        }

        Color highlightColor = Color.green;

        switch (_currentBuildIndex)
        {
            case SceneControlManager.INVENTORY_ID:
                inventoryButtonText.color = highlightColor;
                break;
            case SceneControlManager.RUNECIRCLE_ID:
                skillsButtonText.color = highlightColor;
                break;
            case SceneControlManager.STORAGE_ID:
                storageButtonText.color = highlightColor;
                break;
            case SceneControlManager.FORGE_ID:
                forgeButtonText.color = highlightColor;
                break;
            case SceneControlManager.FORMATION_ID:
                formationButtonText.color = highlightColor;
                break;
            case SceneControlManager.TAVERN_ID:
                tavernButtonText.color = highlightColor;
                break;
        }

        // Runs after the highlight, so a locked hall shows gray even when it is the current scene.
        // Inventory and menu have no unlock entry and are never grayed.
        if (!unlockedHalls["skills"]) skillsButtonText.color = Color.gray;
        if (!unlockedHalls["formation"]) formationButtonText.color = Color.gray;
        if (!unlockedHalls["storage"]) storageButtonText.color = Color.gray;
        if (!unlockedHalls["forge"]) forgeButtonText.color = Color.gray;
        if (!unlockedHalls["tavern"]) tavernButtonText.color = Color.gray;
    }

    public void ButtonEntrance()
    {
        // Leaves the halls by resetting the scene IDs and then unloading the current hall scene.
        SceneControlManager.Instance.ResetIDs();
        SceneManager.UnloadSceneAsync(_currentBuildIndex);
        return;
    }

    public void ButtonTavern()
    {
        // Clicking the hall already shown, or a locked one, does nothing. Otherwise the current
        // scene is swapped for the tavern and the map is hidden; the other hall buttons follow the
        // same pattern.
        if (_currentBuildIndex == SceneControlManager.TAVERN_ID) return;

        if (!unlockedHalls["tavern"]) return;
        SceneControlManager.Instance.UnloadAndLoadScene(_currentBuildIndex, SceneControlManager.TAVERN_ID);
        gameObject.SetActive(false);

    }

    public void ButtonMenu()
    {
        // The pause scene loads on top of the current one, so the hall stays loaded while the map
        // hides.
        SceneManager.LoadScene(SceneControlManager.PAUSE_ID, LoadSceneMode.Additive);
        gameObject.SetActive(false);

        return;

    }

    public void ButtonSkills()
    {
        if (_currentBuildIndex == SceneControlManager.RUNECIRCLE_ID) return;

        if (!unlockedHalls["skills"]) return;

        SceneControlManager.Instance.UnloadAndLoadScene(_currentBuildIndex, SceneControlManager.RUNECIRCLE_ID);
        gameObject.SetActive(false);
    }

    public void ButtonFormation()
    {
        if (_currentBuildIndex == SceneControlManager.FORMATION_ID) return;

        if (!unlockedHalls["formation"]) return;

        SceneControlManager.Instance.UnloadAndLoadScene(_currentBuildIndex, SceneControlManager.FORMATION_ID);
        gameObject.SetActive(false);
    }

    public void ButtonInventory()
    {
        // Inventory has no unlock check, so it can always be opened from the map.
        if (_currentBuildIndex == SceneControlManager.INVENTORY_ID) return;

        SceneControlManager.Instance.UnloadAndLoadScene(_currentBuildIndex, SceneControlManager.INVENTORY_ID);
        gameObject.SetActive(false);
    }

    public void ButtonForge()
    {
        if (_currentBuildIndex == SceneControlManager.FORGE_ID) return;

        if (!unlockedHalls["forge"]) return;

        SceneControlManager.Instance.UnloadAndLoadScene(_currentBuildIndex, SceneControlManager.FORGE_ID);
        gameObject.SetActive(false);

    }

    public void ButtonStorage()
    {
        if (_currentBuildIndex == SceneControlManager.STORAGE_ID) return;

        if (!unlockedHalls["storage"]) return;

        SceneControlManager.Instance.UnloadAndLoadScene(_currentBuildIndex, SceneControlManager.STORAGE_ID);
        gameObject.SetActive(false);

    }


    private void OnEnable()
    {
        // In the rune circle scene, the runes are saved every time the map opens.
        if (gameObject.scene == SceneManager.GetSceneByBuildIndex(SceneControlManager.RUNECIRCLE_ID))
        {
            RuneCircle.Instance.SaveRunes(-1);
        }


        GetComponent<ObjectFadeInOutAnimations>().PanelFadeIn();
    }



}
