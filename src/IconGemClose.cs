/*
 * Closes whatever screen is current when the gem icon is clicked or Escape is pressed, and keeps a
 * stack of open closeable windows that Escape dismisses first. TryCloseCurrentContext is static so
 * other code can reuse the same close rules. It checks the loaded scenes in a fixed order, and the
 * first matching branch that returns wins.
 */
using System.Collections.Generic;

using UnityEngine;

public class IconGemClose : IconButton
{
    /// <summary>
    /// Works as a stack: AddObjectToClose pushes an entry, Escape closes the most recently added
    /// one, and duplicates are refused.
    /// </summary>
    private List<CloseableWindow> _objectsToClose = new List<CloseableWindow>();

    protected override void Awake()
    {
        if (!Application.isPlaying) return;

        // Finds a tooltip in the scene only when none was assigned in the inspector.
        if (tooltip == null)
        {
            tooltip = FindAnyObjectByType<TooltipBase>();
        }
    }
    protected override void CreateTooltipText()
    {
        _tooltipText = LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "CLOSE_GEM_INFO");
    }
    
    public override void SymbolClicked()
    {
        TryCloseCurrentContext(gameObject);
    }

    /// <summary>
    /// Order matters here. Rune saving runs whenever the rune scene is loaded, even when the title
    /// or result branch then returns. The Inventory fallback fires only outside the tutorial, and
    /// only when the caller lives in the scene SceneControlManager reports as current, so an icon
    /// in a background scene does nothing.
    /// </summary>
    public static void TryCloseCurrentContext(GameObject caller)
    {
        if (SceneControlManager.Instance.IsSceneLoaded("RuneCircleScene"))
        {
            RuneCircleManager.Instance.canReset = false;
            RuneCircle.Instance.SaveRunes(-1);
        }
        if (SceneControlManager.Instance.IsSceneLoaded("TitleScene"))
        {
            SceneControlManager.Instance.UnloadAndLoadScene("RuneCircleScene", "ClanScene"); 
            return;
        }

        if (SceneControlManager.Instance.IsSceneLoaded("ResultScene"))
        {
            ResultsClosed();
            return;
        }

        if (!MainManager.Instance.IsTutorial())
        {
            if (SceneControlManager.Instance.GetCurrentScene() == caller.scene.name)
            {
                SceneControlManager.Instance.NavigateScene(NavigationOption.Inventory);
            }
        }
    }

    public void Update()
    {
        if (!Application.isPlaying) return;

        base.Update();
        // Escape is handled only while the rune circle or formation scene is loaded.
        if(SceneControlManager.Instance.IsSceneLoaded("RuneCircleScene") ||
            SceneControlManager.Instance.IsSceneLoaded("FormationScene"))
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                CloseNextObjectInHierarchy();
            }
        }
    }

    /// <summary>
    /// While windows are registered, Escape closes only the newest one. Entries leave the list only
    /// through RemoveObjectToClose, and once the list is empty the next Escape closes the scene
    /// context.
    /// </summary>
    private void CloseNextObjectInHierarchy()
    {
        if (_objectsToClose.Count > 0)
        {
            _objectsToClose[_objectsToClose.Count - 1].CloseWindow();
        }
        else
        {
            SymbolClicked();
        }
    }

    public bool AddObjectToClose(CloseableWindow objectToClose)
    {
        if (_objectsToClose.Contains(objectToClose))
        {
            return false;
        }
        _objectsToClose.Add(objectToClose);
        return true;
    }

    public bool RemoveObjectToClose(CloseableWindow objectToClose)
    {
        return _objectsToClose.Remove(objectToClose);
    }

    public bool AreAnyClosableWindowsOpen()
    {
        return _objectsToClose.Count > 0;
    }

    /// <summary>
    /// Loads scenes by build id through Unity's SceneManager directly. After a cleared battle, each
    /// lootMythril amount is added onto the matching mythrilAmount entry and the loot goes to the
    /// inventory before the event scene loads. Otherwise the title scene loads.
    /// </summary>
    private static void ResultsClosed()
    {
        SoundManager.Instance.PlayMenuTheme();

        if (MainManager.Instance.BattleClear())
        {
            //earns the loot from last battle
            foreach (KeyValuePair<string, int> myth in MainManager.Instance.lootMythril)
            {
                MainManager.Instance.mythrilAmount[myth.Key] += myth.Value;
            }

            MainManager.Instance.AddLootToInventory();

            UnityEngine.SceneManagement.SceneManager.LoadScene(SceneControlManager.EVENT_ID);
        }
        else
        {
            UnityEngine.SceneManagement.SceneManager.LoadScene(SceneControlManager.TITLESCENE_ID);
        }
    }
}
