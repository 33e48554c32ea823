using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The event scene's screen: shows the deck of the current navigation (the bookmarked one on
/// entering), the gold and the shop tier, gives each card the background of its biome, and sells
/// the shop tier upgrade.
/// </summary>
public class UIManagerEventScene : MonoBehaviour
{
    // Each shop tier costs this much more than the one before: tier 2 costs 100, tier 3 200 …
    public static int SHOP_TIER_UPGRADE_COST = 100;

    public TooltipInfoForge tooltipInfoForge;
    public TooltipInfoEventScene tooltipInfo;
    public RerollButton rerollButton;
    public List<CardDeck> cardDecks = new List<CardDeck>();
    // Shown over the decks while the navigation is the raid.
    public GameObject raidView;
    public TMP_Text goldText;
    public TMP_Text shopTierText;
    public TMP_Text upgradeCostText;

    private double _shownGold = -1;

    private void Start()
    {
        // The navigation outlives the scene and may already be the bookmark, so the deck is shown
        // here rather than on the change. Listening starts afterwards: the bookmark is saved only
        // when the player changes decks, not for the deck the scene opens on (the tutorial and a
        // first round with a start artifact open the items).
        SceneControlManager.Instance.SetCurrentNavigation(MainManager.Instance.GetBookmark());
        ShowDeck(SceneControlManager.Instance.GetCurrentNavigation());
        SceneControlManager.OnNavigationChanged += OnNavigationChanged;
    }

    private void OnDestroy()
    {
        SceneControlManager.OnNavigationChanged -= OnNavigationChanged;
    }

    private void Update()
    {
        // Gold also changes outside this scene's own actions (halls opened over it).
        if (_shownGold != MainManager.Instance.GetCurrentGold())
        {
            UpdateGoldText();
        }
    }

    /// <summary>
    /// Refreshes gold and shop tier; with updateCards also the backgrounds of the shown deck's
    /// cards, after a card rolled.
    /// </summary>
    public void UpdateUI(bool updateCards)
    {
        UpdateGoldText();
        shopTierText.text = LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "shop tier") + ": " + MainManager.Instance.shopTier;
        upgradeCostText.text = "<color=yellow>" + UIHelpers.NumberToDisplayString(GetShopTierUpgradeCost()) + "</color>";

        if (!updateCards)
        {
            return;
        }
        foreach (CardDeck cardDeck in cardDecks)
        {
            if (!cardDeck.IsActiveDeck())
            {
                continue;
            }
            foreach (ButtonCreator card in cardDeck.GetComponentsInChildren<ButtonCreator>())
            {
                card.GetComponent<Image>().sprite = Resources.Load<Sprite>("cards/card_backgrounds/" + card.biome);
            }
        }
    }

    private int GetShopTierUpgradeCost()
    {
        return SHOP_TIER_UPGRADE_COST * MainManager.Instance.shopTier;
    }

    public void UpgradeShopTier()
    {
        if (!MainManager.Instance.ReduceGold(GetShopTierUpgradeCost()))
        {
            InfoMessageManager.Instance.ShowInfoMessage("INFO_MESSAGE_NOT_ENOUGH_GOLD", gameObject);
            return;
        }

        MainManager.Instance.shopTier = MainManager.Instance.shopTier + 1;
        SaveDataManager.Instance.SaveProgress(false);
        UpdateUI(false);
        // A tooltip still open describes the next upgrade now.
        if (tooltipInfo.gameObject.activeSelf)
        {
            ShowShopTierUpgradeInfo();
        }
    }

    public void ShowShopTierUpgradeInfo()
    {
        tooltipInfo.ShowUpgradeItemInfo(GetShopTierUpgradeCost());
    }

    private void UpdateGoldText()
    {
        _shownGold = MainManager.Instance.GetCurrentGold();
        goldText.text = UIHelpers.NumberToDisplayString(_shownGold);
    }

    private void OnNavigationChanged(NavigationOption navigationOption)
    {
        raidView.SetActive(navigationOption == NavigationOption.Raid);
        // A hall opening over the scene leaves the deck below as it is.
        if (MainManager.Instance.CheckBookmarkValid(navigationOption))
        {
            ShowDeck(navigationOption);
            MainManager.Instance.SaveBookmark(navigationOption);
        }
    }

    private void ShowDeck(NavigationOption navigationOption)
    {
        foreach (CardDeck cardDeck in cardDecks)
        {
            cardDeck.gameObject.SetActive(cardDeck.deckNavigation == navigationOption);
        }
        // The reroll cost comes from the shown deck.
        rerollButton.UpdateRerollCosts();
        UpdateUI(true);
    }
}
