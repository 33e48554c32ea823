using System.Collections.Generic;
using TMPro;
using UnityEngine;

/// <summary>
/// Runs the event-scene steps of the first-play guide: buy an item, reroll, go to the recruits and
/// recruit a dwarf, go to the battles and pick one. Each step lets through only what it expects;
/// the results screen takes the guide over after the battle.
/// </summary>
public class TutorialManagerEventScene : MonoBehaviour
{
    public static TutorialManagerEventScene Instance;

    public GameObject infoPanelEventScene;
    public TMP_Text infoText;

    /// <summary>
    /// The guide's steps here, from tutorialNumber 1 on: the click each one waits for (a card pick,
    /// "reroll", or the name of the deck to go to) and the deck it happens on.
    /// </summary>
    private static readonly List<(string expected, NavigationOption deck)> s_steps = new List<(string, NavigationOption)>
    {
        ("item", NavigationOption.ItemCards),
        ("reroll", NavigationOption.ItemCards),
        (NavigationOption.RecruitCards.ToString(), NavigationOption.RecruitCards),
        ("recruit", NavigationOption.RecruitCards),
        (NavigationOption.BattleCards.ToString(), NavigationOption.BattleCards),
        ("battle", NavigationOption.BattleCards)
    };

    private void Awake()
    {
        // Keeps only the first instance; later copies destroy themselves.
        if (Instance != null)
        {
            Destroy(gameObject);
            return;
        }

        // Outside the guide this object disables itself and Instance stays null, so callers must
        // check the guide state before using Instance.
        if (!MainManager.Instance.IsTutorial())
        {
            gameObject.SetActive(false);
            Instance = null;
            return;
        }

        Instance = this;
        MainManager.OnTutorialNumberChange += ShowStepInfo;
    }

    private void Start()
    {
        ShowStepInfo(MainManager.Instance.tutorialNumber);
    }

    private void OnDestroy()
    {
        if (Instance == this)
        {
            MainManager.OnTutorialNumberChange -= ShowStepInfo;
        }
    }

    /// <summary>
    /// True, and the step is done, when the click is the one the current step waits for. Past
    /// this scene's steps the guide no longer holds anything back here.
    /// </summary>
    public bool ButtonClicked(string buttonName)
    {
        int step = MainManager.Instance.tutorialNumber;
        if (step > s_steps.Count)
        {
            return true;
        }

        if (s_steps[step - 1].expected == buttonName)
        {
            return MainManager.Instance.TryCompleteTutorialStep(step);
        }
        return false;
    }

    /// <summary>
    /// Only the deck of the current step may be shown. Going there is a step of its own when the
    /// step asks for it; progressTutorial false checks without completing it.
    /// </summary>
    public bool CanNavigate(NavigationOption navigationOption, bool progressTutorial)
    {
        int step = MainManager.Instance.tutorialNumber;
        if (step > s_steps.Count)
        {
            return true;
        }

        if (s_steps[step - 1].deck != navigationOption)
        {
            return false;
        }
        if (progressTutorial && s_steps[step - 1].expected == navigationOption.ToString())
        {
            MainManager.Instance.TryCompleteTutorialStep(step);
        }
        return true;
    }

    private void ShowStepInfo(int step)
    {
        bool inThisScene = step >= 1 && step <= s_steps.Count;
        infoPanelEventScene.SetActive(inThisScene);
        if (inThisScene)
        {
            infoText.text = LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "TUTORIAL_EVENT_STEP_" + step);
        }
    }
}
