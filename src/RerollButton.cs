using Common;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Reroll button that charges gold per reroll and forwards reroll actions to whichever of the three
/// card decks is active.
/// </summary>
public class RerollButton : IconButton
{
    public CardDeck cardDeck1;
    public CardDeck cardDeck2;
    public CardDeck cardDeck3;

    [HideInInspector] public bool isVeteranReroll = false;
    public GameObject rerollPopout;

    private TMP_Text _rerollCostText;
    private int _rerollCost;
    
    protected override void Awake()
    {
        if (!Application.isPlaying) { return; }

        _rerollCostText = GetComponentInChildren<TMP_Text>();
        _rerollCost = 0;
    }

    void Update()
    {
        if (!Application.isPlaying) { return; }
        // Skipped while more than one scene is loaded, so the button does not react under an
        // overlaid scene.
        if (SceneControlManager.Instance.GetNumberOfCurrentScenes() > 1) {return;}
        base.Update();
    }

    protected override void CreateTooltipText()
    {
        // Tooltip is rebuilt on every show so the cost shown matches the latest value set by
        // UpdateRerollCosts.
        _tooltipText = "<align=center><size=125%>" + LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "EventScene/Canvas/Buttons/RerollButton/ButtonText (TMP)") + "</size>" + "\n\n";
        _tooltipText = _tooltipText + string.Format(LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "gold cost"), _rerollCost) + "\n\n";
        string localizationTable = "Battle Preparation";
        // Gamepad players get the description from the "Switch" table, whose wording can fit
        // controller input.
        if (MainManager.CurrentControlScheme == EControlScheme.Gamepad)
        {
            localizationTable = "Switch";
        }
        _tooltipText = _tooltipText + "</size></align><align=left>" + LocalizationManager.Instance.GetLocalizedString(localizationTable, "reroll description");
    }

    protected override void ShowTooltip()
    {
        CreateTooltipText();
        base.ShowTooltip();
    }

    public override void SymbolClicked()
    {
        if (!CanPickCard()){
        return;
        }
        if (MainManager.Instance.IsTutorial() && !TutorialManagerEventScene.Instance.ButtonClicked("reroll"))
        {
            return;
        }

        //show popup if event is rare and active
        if (SaveDataManager.Instance.playerSettings.eventPrompt == "on" && GetActiveCardDeck().CheckRareEvent())
        {
          rerollPopout.SetActive(true);
        }
        else{
            ReduceGoldAndReroll();
        }
    }
        
    /// <summary>
    /// Sets the flag before SymbolClicked so that ReduceGoldAndReroll, reached now or later from
    /// the popout, applies the veteran multiplier. A refused click drops the flag; only the popout,
    /// waiting for its answer, keeps it.
    /// </summary>
    public void RerollVeteran()
    {
        isVeteranReroll = CanPickCard();
        SymbolClicked();
        isVeteranReroll = isVeteranReroll && rerollPopout.activeSelf;
    }

    public int GetAmbushCardNumber()
    {
        return GetActiveCardDeck().GetAmbushCardNumber();
    }

    public void ReduceGoldAndReroll(int rerollMultiplier = 1)
    {
        // A veteran reroll is paid as 10 rerolls.
        if (isVeteranReroll)
        {
            rerollMultiplier = 10;
        }
        // Counters only change when gold suffices; the deck's own ReduceGoldAndReroll runs either
        // way and does its own gold handling.
        if (MainManager.Instance.HasEnoughGold(_rerollCost * rerollMultiplier))
        {
            int activeDeck = GetActiveCardDeckNumber();
            // count battle rerolls
            if (activeDeck == 1)
            {
                MainManager.Instance.battleRerolls++;
            }

            // count veteran rerolls
            if(activeDeck == 3)
            {
                if (isVeteranReroll)
                {
                    // A veteran reroll counts as 10 rerolls for the pity counter and is passed to
                    // the deck as multiplier 10.
                    cardDeck3.SetVeteranReroll();
                }
                MainManager.Instance.IncreaseVeteranRerollPity(rerollMultiplier);
            }
        }
        // The flag is cleared, paid or not, so the next click is ordinary.
        isVeteranReroll = false;
        GetActiveCardDeck().ReduceGoldAndReroll(rerollMultiplier);
    }

    public void RerollAfterArtifactEvent(int buttonNumber)
    {
        GetActiveCardDeck().RerollAfterArtifactEvent(buttonNumber);
    }

    public void RerollAfterChampionSelectionEvent(int buttonNumber)
    {
        GetActiveCardDeck().RerollAfterChampionSelectionEvent(buttonNumber);
    }

    public int GetBattleRerolls()
    {
        return MainManager.Instance.battleRerolls;
    }

    public void ResetAllOtherPositions(int buttonNumber)
    {
        GetActiveCardDeck().ResetAllOtherPositions(buttonNumber);
    }

    public void UpdateRerollCosts()
    {
        // Cost comes from the active deck, so call this again whenever the active deck changes.
        _rerollCost = GetActiveCardDeck().GetRerollCost();
        string rerollCost = UIHelpers.NumberToDisplayString(_rerollCost);
        _rerollCostText.text = "<color=yellow>" + rerollCost + "</color>";
    }

    public int GetRerollCost()
    {
        return _rerollCost;
    }

    public bool CanPickCard()
    {
        return GetActiveCardDeck().CanPickCard();
    }

    /// <summary>
    /// Checks decks in order 1, 2, 3 and returns the first active one; returns null if none is,
    /// which callers here dereference directly.
    /// </summary>
    public CardDeck GetActiveCardDeck()
    {
        if (cardDeck1.IsActiveDeck()) { return cardDeck1; }
        if (cardDeck2.IsActiveDeck()) { return cardDeck2; }
        if (cardDeck3.IsActiveDeck()) { return cardDeck3; }

        Debug.LogError("No CardDeck is active!");
        return null;
    }

    /// <summary>
    /// Same order as GetActiveCardDeck; 0 means no deck is active, which matches neither counter
    /// branch.
    /// </summary>
    private int GetActiveCardDeckNumber()
    {
        if (cardDeck1.IsActiveDeck()) { return 1; }
        if (cardDeck2.IsActiveDeck()) { return 2; }
        if (cardDeck3.IsActiveDeck()) { return 3; }

        Debug.LogError("No CardDeck is active!");
        return 0;
    }

    public override Selectable FindSelectableOnLeft()
    {
        if (!Application.isPlaying) { return base.FindSelectableOnLeft(); }
        // Moving left from this button lands on the third card of the active deck.
        return GetActiveCardDeck().card3.GetComponent<Selectable>();
    }
}
