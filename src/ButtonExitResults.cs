/*
 * Leaves the battle results: after a cleared battle it ends any tutorial, adds loot mythril to the
 * saved totals and to the inventory, and loads the event scene; otherwise it goes to the title
 * scene.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;
using DG.Tweening;

public class ButtonExitResults : IconButton
{
    protected override void CreateTooltipText()
    {
        _tooltipText = LocalizationManager.Instance.GetLocalizedString("Battle Results", "EXIT_RESULTS_DESCRIPTION");
    }

    public override void SymbolClicked()
    {
        SoundManager.Instance.PlayMenuTheme();

        if (MainManager.Instance.BattleClear())
        {
            if (MainManager.Instance.IsTutorial())
            {
                TutorialManagerResults.FinishTutorial();
            }

            foreach (KeyValuePair<string, int> currency in MainManager.Instance.lootMythril)
            {
                // The += indexer needs every loot currency key to exist already in mythrilAmount,
                // or it throws KeyNotFoundException.
                MainManager.Instance.mythrilAmount[currency.Key] += currency.Value;
            }

            MainManager.Instance.AddLootToInventory();
            // Loot is merged before the scene change, because loading the scene ends this
            // handler's frame.
            SceneManager.LoadScene(SceneControlManager.EVENT_ID);
        }
        else
        {
           SceneManager.LoadScene(SceneControlManager.TITLESCENE_ID);
        }
 
    }

    public void Update()
    {
        if (!Application.isPlaying)
        {
            return;
        }
        base.Update();
        // The right arrow key triggers the same exit as clicking, checked every frame.
        if (Input.GetKeyDown(KeyCode.RightArrow))
        {
            SymbolClicked();
        }
    }
}
