/*
 * Handles the results scene's OK button and opens the pause menu. OkButton does the same loot
 * merge and scene choice as ButtonExitResults, and Update opens the pause scene on a key press.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using DG.Tweening;
using TMPro;
using UnityEngine.UI;

public class ButtonsResultScene : MonoBehaviour
{

    public void OkButton()
    {
        // During the tutorial this button does nothing; ButtonExitResults handles that case.
        if (MainManager.Instance.IsTutorial())
        {
            return;
        }

        SoundManager.Instance.PlayMenuTheme();

        if (MainManager.Instance.BattleClear())
        {
            foreach (KeyValuePair<string, int> currency in MainManager.Instance.lootMythril)
            {
                // Each loot currency key has to exist already in mythrilAmount, or the += throws.
                MainManager.Instance.mythrilAmount[currency.Key] += currency.Value;
            }

            MainManager.Instance.AddLootToInventory();

            SceneManager.LoadScene(SceneControlManager.EVENT_ID);
        }
        else
        {
           SceneManager.LoadScene(SceneControlManager.TITLESCENE_ID);
        }
 
    }


    void Start()
    {
        
    }

    void Update()
    {
        // The "MenuKey" binding must exist in the keybindings dictionary, or this lookup throws
        // every frame.
        if (Input.GetKeyDown(KeyCode.Escape)
                || Input.GetKeyDown(SaveDataManager.Instance.playerSettings.keybindings["MenuKey"]))
        {
            Scene scene = SceneManager.GetSceneByBuildIndex(SceneControlManager.PAUSE_ID);
            // The pause scene is loaded additively over the results, and only if it isn't already
            // loaded, so repeated presses never stack copies.
            if (!scene.isLoaded)
            {
                SceneManager.LoadScene(SceneControlManager.PAUSE_ID, LoadSceneMode.Additive);
            }
        }
    }
}
