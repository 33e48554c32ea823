/*
 * Handles the skill screen buttons: leaving saves the skill tree and then picks a scene change,
 * buying spends gems for one skill point, and resetting takes two steps. ResetButton opens a
 * confirmation popout, and ConfirmReset pays and resets. Each handler raises its event only after
 * its checks pass.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using TMPro;

public class ButtonsSkills : MonoBehaviour
{
    public GameObject resetPopout;
    public event System.EventHandler OnResetClicked;
    public event System.EventHandler OnResetConfirmed;
    public event System.EventHandler OnSkillPointBought;


    public void BackButton()
    {
        SkillTree.Instance.SaveSkillTree();

        // With the title scene loaded, the skills scene is swapped for the clan scene; otherwise
        // only the current scene is unloaded.
        if (UnityEngine.SceneManagement.SceneManager.GetSceneByBuildIndex(SceneControlManager.TITLESCENE_ID).isLoaded)
        {
            SceneControlManager.Instance.UnloadAndLoadScene(SceneControlManager.SKILLS_ID, SceneControlManager.CLAN_ID);
        }
        else
        {
            SceneControlManager.Instance.UnloadCurrentScene();
        }
    }

    public void BuyButton()
    {
        // Without enough gems nothing changes and OnSkillPointBought is not raised.
        if (SkillTreeManager.Instance.gems >= SkillTree.Instance.GetNextSkillPointCost())
        {
            SkillTreeManager.Instance.gems -= SkillTree.Instance.GetNextSkillPointCost();
            SkillTreeManager.Instance.availableSkillPoints++;
            OnSkillPointBought?.Invoke(this, System.EventArgs.Empty);
        }
    }

    public void ResetButton()
    {
        // dont reset if no skill points are invested
        if(SkillTreeManager.Instance.investedSkillPoints > 0)
        {
            OnResetClicked?.Invoke(this, System.EventArgs.Empty);
            resetPopout.SetActive(true);
        }        
    }

    public void ConfirmReset()
    {
        // Without enough gems the popout stays open and nothing is reset or raised.
        if (SkillTreeManager.Instance.gems >= SkillTree.Instance.GetResetCost())
        {
            SkillTreeManager.Instance.gems -= SkillTree.Instance.GetResetCost();
            SkillTree.Instance.Reset();

            OnResetConfirmed?.Invoke(this, System.EventArgs.Empty);
            resetPopout.SetActive(false);
            
        }
    }
}
