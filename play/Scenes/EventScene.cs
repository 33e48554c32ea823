using System.Linq;
using System.Reflection;
using Rewired.Integration.UnityUI;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Make = Play.Build;

namespace Play
{
    /// <summary>
    /// The event scene, the hub of a run: the three card decks (battles, items, recruits) with
    /// three cards each, the reroll and shop buttons with their popouts, the gold and shop tier,
    /// the tooltips, the first-play guide, the navigation panel that switches the decks and opens
    /// the halls, and the halls map. Each deck starts hidden;
    /// UIManagerEventScene shows the one of the current navigation.
    /// </summary>
    public static class EventScene
    {
        // What every card refers to.
        private class CardRefs
        {
            /// <summary>
            /// One set of prefabs and tooltips is shared by all nine cards, so each exists only
            /// once.
            /// </summary>
            public GameObject enemyPrefab;
            public GameObject mythrilPrefab;
            public TooltipEnemy tooltipEnemy;
            public TooltipBase tooltipBase;
            public TooltipItem tooltipItem;
            public TooltipInfoEventScene tooltipInfo;
            public RerollButton rerollButton;
            public UIManagerEventScene uIManager;
        }

        public static void Build(Scene scene)
        {
            // RegisterIndicatorArrow returns early when the prefab already loads, so building this
            // scene again adds no second arrow.
            RegisterIndicatorArrow();

            Make.Add<EventSystem>("EventSystem").gameObject.AddComponent<RewiredStandaloneInputModule>();
            UIManagerEventScene uIManager = Make.Add<UIManagerEventScene>("UIManagerEventScene");

            Transform canvas = Make.Add<Canvas>("EventCanvas").transform;
            // The gold text sits straight on the canvas, outside every deck, so it shows whichever
            // deck is current.
            uIManager.goldText = Make.Text("GoldText", canvas);

            // Tooltips.
            TooltipBase tooltipBase = Make.Add<TooltipBase>("TooltipBase", canvas);
            Make.Text("TooltipBaseText", tooltipBase.transform);

            TooltipItem tooltipItem = Make.Add<TooltipItem>("TooltipItem", canvas);
            Make.Text("TooltipItemTitle", tooltipItem.transform);
            Make.Text("TooltipItemText", tooltipItem.transform);

            // TooltipEnemy finds its texts by these names under its border.
            TooltipEnemy tooltipEnemy = Make.Add<TooltipEnemy>("TooltipEnemy", canvas);
            tooltipEnemy.borderObject = Make.Obj("TooltipEnemyBorder", tooltipEnemy.transform);
            Make.Text("TooltipTitle", tooltipEnemy.borderObject.transform);
            Make.Text("TooltipText", tooltipEnemy.borderObject.transform);
            // Both artifact icons hang under the tooltip itself, not under its border.
            tooltipEnemy.artifact1 = Make.Image("TooltipEnemyArtifact1", tooltipEnemy.transform).gameObject;
            tooltipEnemy.artifact2 = Make.Image("TooltipEnemyArtifact2", tooltipEnemy.transform).gameObject;

            TooltipInfoEventScene tooltipInfo = Make.Add<TooltipInfoEventScene>("TooltipInfoEventScene", canvas);
            Make.Text("TooltipInfoEventSceneText", tooltipInfo.transform);

            TooltipShopInfo tooltipShopInfo = Make.Add<TooltipShopInfo>("TooltipShopInfo", canvas);
            Make.Text("TooltipShopInfoText", tooltipShopInfo.transform);

            TooltipInfoForge tooltipInfoForge = Make.Add<TooltipInfoForge>("TooltipInfoForge", canvas);
            Make.Text("TooltipInfoForgeText", tooltipInfoForge.transform);

            uIManager.tooltipInfo = tooltipInfo;
            uIManager.tooltipInfoForge = tooltipInfoForge;

            // Reroll and shop buttons. RerollButton takes the first text below it as its cost.
            Transform buttons = Make.Obj("Buttons", canvas).transform;
            RerollButton rerollButton = Make.Add<RerollButton>("RerollButton", buttons);
            // The image is the button's target graphic, so it is what tints on hover and press.
            rerollButton.targetGraphic = rerollButton.gameObject.AddComponent<Image>();
            Make.Text("RerollCostText", rerollButton.transform);
            rerollButton.tooltip = tooltipBase;
            uIManager.rerollButton = rerollButton;

            ShopButton shopButton = Make.Add<ShopButton>("ShopButton", buttons);
            shopButton.iconImage = shopButton.gameObject.AddComponent<Image>();
            shopButton.targetGraphic = shopButton.iconImage;
            shopButton.tooltip = tooltipBase;
            shopButton.tooltipInfo = tooltipInfo;
            shopButton.advancedShopSprite = Resources.Load<Sprite>("icons_ui/advanced_shop");
            shopButton.blackMarketSprite = Resources.Load<Sprite>("icons_ui/black_market");
            shopButton.freeBlackMarketSprite = Resources.Load<Sprite>("icons_ui/black_market_free");
            Platform.FocusLayer(buttons.gameObject, rerollButton, EDirection.Down);
            Platform.GamepadLayout(canvas, buttons, new Vector3(0f, -150f, 0f), Make.Obj("ControllerHints", canvas, false));

            // Popouts.
            Transform popouts = Make.Obj("PopoutContainer", canvas).transform;
            // Every popout starts hidden, and each is handed to the shop or reroll button it
            // belongs to.
            GameObject shopInfoPopout = Make.Obj("ShopInfoPopout", popouts, false);
            shopInfoPopout.AddComponent<CanvasGroup>();
            shopInfoPopout.AddComponent<ObjectFadeInOutAnimations>();
            shopButton.shopInfoPopout = shopInfoPopout;
            uIManager.shopTierText = Make.Text("ShopTierText", shopInfoPopout.transform);
            Button upgradeButton = Make.Button("UpgradeButton", shopInfoPopout.transform, uIManager.UpgradeShopTier);
            Make.Text("UpgradeButtonText", upgradeButton.transform, "Upgrade");
            uIManager.upgradeCostText = Make.Text("UpgradeCostText", upgradeButton.transform);
            EventTrigger upgradeTrigger = upgradeButton.gameObject.AddComponent<EventTrigger>();
            AddTrigger(upgradeTrigger, EventTriggerType.PointerEnter, uIManager.ShowShopTierUpgradeInfo);
            // Leaving the upgrade button hides the tooltip that entering it showed.
            AddTrigger(upgradeTrigger, EventTriggerType.PointerExit, () => tooltipInfo.gameObject.SetActive(false));
            EventTrigger upgradeInfoTrigger = Make.Image("UpgradeInfoIcon", shopInfoPopout.transform).gameObject.AddComponent<EventTrigger>();
            AddTrigger(upgradeInfoTrigger, EventTriggerType.PointerEnter, tooltipShopInfo.ShowUpgradeInfo);
            AddTrigger(upgradeInfoTrigger, EventTriggerType.PointerExit, () => tooltipShopInfo.gameObject.SetActive(false));

            GameObject blackMarketPopout = Make.Obj("BlackMarketPopout", popouts, false);
            blackMarketPopout.AddComponent<CanvasGroup>();
            // The black market popout is handed over as its fade component, not as the object.
            shopButton.blackMarketPopout = blackMarketPopout.AddComponent<ObjectFadeInOutAnimations>();
            Make.Text("BlackMarketTitle", blackMarketPopout.transform, "Black Market");

            // The rare-event prompt: rerolling away a rare card is confirmed first. A veteran
            // reroll asked for before keeps its flag, so confirming rerolls as a veteran reroll;
            // cancelling drops it.
            GameObject rerollPopout = Make.Obj("RerollPopout", popouts, false);
            rerollButton.rerollPopout = rerollPopout;
            Make.Text("RerollPopoutText", rerollPopout.transform, "A rare card is on the deck. Reroll anyway?");
            Button confirm = Make.Button("RerollConfirmButton", rerollPopout.transform, () =>
            {
                // The prompt closes before the reroll runs. The veteran flag is left as it was.
                rerollPopout.SetActive(false);
                rerollButton.ReduceGoldAndReroll();
            });
            Make.Text("RerollConfirmButtonText", confirm.transform, "Reroll");
            Button cancel = Make.Button("RerollCancelButton", rerollPopout.transform, () =>
            {
                rerollPopout.SetActive(false);
                rerollButton.isVeteranReroll = false;
            });
            Make.Text("RerollCancelButtonText", cancel.transform, "Cancel");

            // Card pieces made while rolling.
            CardRefs refs = new CardRefs
            {
                enemyPrefab = EnemyPrefab(),
                mythrilPrefab = MythrilPrefab(),
                tooltipEnemy = tooltipEnemy,
                tooltipBase = tooltipBase,
                tooltipItem = tooltipItem,
                tooltipInfo = tooltipInfo,
                rerollButton = rerollButton,
                uIManager = uIManager
            };

            // The decks, in RerollButton's order: battles, items, recruits.
            Transform decks = Make.Obj("CardDecks", canvas).transform;
            rerollButton.cardDeck1 = Deck("BattleDeck", "BattleCard", decks, NavigationOption.BattleCards, ButtonCreator.CardType.Battle, refs);
            rerollButton.cardDeck2 = Deck("ItemDeck", "ItemCard", decks, NavigationOption.ItemCards, ButtonCreator.CardType.Item, refs);
            rerollButton.cardDeck3 = Deck("RecruitDeck", "RecruitCard", decks, NavigationOption.RecruitCards, ButtonCreator.CardType.Recruit, refs);
            // The decks are added in the same order as the three fields: battles, items, recruits.
            uIManager.cardDecks.Add(rerollButton.cardDeck1);
            uIManager.cardDecks.Add(rerollButton.cardDeck2);
            uIManager.cardDecks.Add(rerollButton.cardDeck3);

            // The veteran reroll button sits inside the recruit deck, so it shows only with that
            // deck.
            Button veteranReroll = Make.Button("VeteranRerollButton", rerollButton.cardDeck3.transform, rerollButton.RerollVeteran);
            Make.Text("VeteranRerollButtonText", veteranReroll.transform, "Veteran reroll");

            // The navigation panel (its deck symbols are BattleCardsTab, ItemCardsTab and
            // RecruitCardsTab) and the halls map.
            Halls.Navigation(scene, canvas, rerollButton);
            Halls.Map(canvas);

            uIManager.raidView = RaidView(canvas, tooltipItem, tooltipBase);

            // The first-play guide; outside the guide it switches itself off.
            TutorialManagerEventScene tutorial = Make.Add<TutorialManagerEventScene>("TutorialManagerEventScene");
            // The info panel starts hidden.
            tutorial.infoPanelEventScene = Make.Obj("TutorialInfoPanel", canvas, false);
            tutorial.infoText = Make.Text("TutorialInfoText", tutorial.infoPanelEventScene.transform);
        }

        // A raid: its boss card's biome, the modifiers shown (each with its numbers) and the reward.
        private class Raid
        {
            public RaidTitle title;
            public MainManager.Biome biome;
            public string reward;
            public (string name, int[] numbers)[] modifiers;
        }

        /// <summary>
        /// Boss cards are built in this order, which is the order the boss panel pages through. The
        /// title's enum name names the card's objects and its sprite under "raids/". A modifier
        /// without numbers takes an empty array.
        /// </summary>
        private static readonly Raid[] RAIDS =
        {
            new Raid { title = RaidTitle.TrollCave, biome = MainManager.Biome.Cave, reward = "Trolltooth Necklace", modifiers = new[] { ("Battlecry", new[] { 25, 10 }) } },
            new Raid { title = RaidTitle.TrollMountain, biome = MainManager.Biome.MountainPass, reward = "Heart of Iron", modifiers = new[] { ("Battlecry", new[] { 25, 10 }) } },
            new Raid { title = RaidTitle.TrollForest, biome = MainManager.Biome.Forest, reward = "Blood Necklace", modifiers = new[] { ("Battlecry", new[] { 30, 8 }) } },
            new Raid { title = RaidTitle.SpiderBlack, biome = MainManager.Biome.Cave, reward = "Spider Idol (Lower Half)", modifiers = new[] { ("Poison Fangs", new[] { 10 }) } },
            new Raid { title = RaidTitle.SpiderShadow, biome = MainManager.Biome.Ruins, reward = "Spider Idol (Upper Half)", modifiers = new[] { ("Poison Fangs", new[] { 10 }) } },
            new Raid { title = RaidTitle.SpiderTrinity, biome = MainManager.Biome.Forest, reward = "Black Lotus Ring", modifiers = new[] { ("Poison Fangs", new[] { 10 }) } },
            new Raid { title = RaidTitle.DragonFire, biome = MainManager.Biome.Ruins, reward = "Ashbringer Ring", modifiers = new[] { ("Dragon Curse", new int[0]) } },
            new Raid { title = RaidTitle.DragonIce, biome = MainManager.Biome.Glacier, reward = "Frostbringer Ring", modifiers = new[] { ("Frozen Tomb", new int[0]) } },
            new Raid { title = RaidTitle.DragonStorm, biome = MainManager.Biome.MountainPass, reward = "Stormbringer Ring", modifiers = new[] { ("Mana Burn", new int[0]) } },
            new Raid { title = RaidTitle.DemonForge, biome = MainManager.Biome.Ruins, reward = "Hot Coal", modifiers = new[] { ("Hellfire", new[] { 100 }), ("Demonic Fury", new[] { 5, 10 }) } }
        };

        /// <summary>
        /// The raid view, shown over the decks while the navigation is the raid: the warning sign,
        /// the boss card with a card for each raid's boss (named after its raid title: TrollCaveBoss
        /// the boss, TrollCaveReward its reward, TrollCaveBattlecry a modifier …), the buttons that
        /// page through the bosses, the victory text, the raid reset icon and the back button.
        /// </summary>
        private static GameObject RaidView(Transform canvas, TooltipItem tooltipItem, TooltipBase tooltipBase)
        {
            // The boss card backgrounds: one a biome, Forest to Glacier.
            Halls.RegisterSheet("cards/card_backgrounds_260", 5);
            GameObject view = Make.Obj("RaidView", canvas, false);

            TooltipRaidInfo tooltipRaidInfo = Make.Add<TooltipRaidInfo>("TooltipRaidInfo", view.transform);
            Make.Text("TooltipRaidInfoText", tooltipRaidInfo.transform);

            // The warning sign, the reset icon and the reward previews are added inactive and
            // activated only after their fields are set, so each has them when it wakes.
            WarningSign warningSign = Make.Obj("WarningSign", view.transform, false).AddComponent<WarningSign>();
            warningSign.warningText = Make.Text("RaidWarningText", warningSign.transform, "RAID_WARNING").gameObject;
            warningSign.unavailableText = Make.Text("RaidUnavailableText", warningSign.transform, "RAID_UNAVAILABLE").gameObject;
            warningSign.victoryText = Make.Text("RaidVictoryText", warningSign.transform, "RAID_ALL_VICTORIES").gameObject;
            warningSign.gameObject.SetActive(true);

            // The victory text starts hidden, and the panel and the reset icon share it.
            GameObject victoryObject = Make.Text("RaidVictory", view.transform, "RAID_VICTORY").gameObject;
            victoryObject.SetActive(false);

            BossPanel bossPanel = Make.Obj("BossPanel", view.transform, false).AddComponent<BossPanel>();
            bossPanel.targetGraphic = bossPanel.gameObject.AddComponent<Image>();
            // The border is the one image shared by all boss cards.
            bossPanel.cardBorderImage = Make.Image("BossCardBorder", bossPanel.transform, Resources.Load<Sprite>("cards/card_border"));
            bossPanel.victoryObject = victoryObject;
            bossPanel.bosses = new System.Collections.Generic.List<GameObject>();
            foreach (Raid raid in RAIDS)
            {
                bossPanel.bosses.Add(BossCard(raid, bossPanel.transform, tooltipRaidInfo, tooltipItem));
            }

            GameObject buttons = Make.Obj("BossButtons", view.transform);
            Make.Button("PrevBossButton", buttons.transform, bossPanel.PrevBoss);
            Make.Button("NextBossButton", buttons.transform, bossPanel.NextBoss);
            bossPanel.buttonObject = buttons;

            IconResetRaid reset = Make.Obj("IconResetRaid", view.transform, false).AddComponent<IconResetRaid>();
            reset.targetGraphic = reset.gameObject.AddComponent<Image>();
            reset.tooltip = tooltipBase;
            reset.bossPanel = bossPanel;
            reset.buttonObject = buttons;
            reset.victoryObject = victoryObject;
            reset.gameObject.SetActive(true);

            ButtonsRaid buttonsRaid = Make.Add<ButtonsRaid>("ButtonsRaid", view.transform);
            Make.Button("RaidBackButton", buttonsRaid.transform, buttonsRaid.BackButton);

            // The panel is activated last, once its bosses, paging buttons and reset icon exist.
            bossPanel.gameObject.SetActive(true);
            return view;
        }

        private static GameObject BossCard(Raid raid, Transform panel, TooltipRaidInfo tooltipRaidInfo, TooltipItem tooltipItem)
        {
            string name = raid.title.ToString();
            GameObject card = Make.Obj(name + "Card", panel);
            BossInfo bossInfo = Make.Add<BossInfo>(name + "Boss", card.transform);
            bossInfo.raidTitle = raid.title;
            bossInfo.bossBiome = raid.biome;
            bossInfo.bossImage = bossInfo.gameObject.AddComponent<Image>();
            // The sprite path is the raid title, as in "raids/TrollCave".
            bossInfo.bossImage.sprite = Resources.Load<Sprite>("raids/" + name);
            bossInfo.nameText = Make.Text(name + "Name", card.transform);
            bossInfo.infoObject = Make.Obj(name + "Info", card.transform);
            // Every raid enrages after three minutes: its enemies deal 200% more damage each second.
            foreach ((string modifier, int[] numbers) in raid.modifiers.Prepend(("Enrage", new[] { 180, 200 })))
            {
                // Each passive is named after the card and the modifier without spaces:
                // "TrollCaveEnrage", or "DemonForgeDemonicFury" for "Demonic Fury". Enrage always
                // comes first.
                RaidPassive passive = Make.Add<RaidPassive>(name + modifier.Replace(" ", ""), bossInfo.infoObject.transform);
                passive.targetGraphic = passive.gameObject.AddComponent<Image>();
                passive.passiveString = modifier;
                passive.scalingNumbers = new System.Collections.Generic.List<int>(numbers);
                passive.tooltip = tooltipRaidInfo;
            }
            RewardPreview reward = Make.Obj(name + "Reward", bossInfo.infoObject.transform, false).AddComponent<RewardPreview>();
            reward.targetGraphic = reward.gameObject.AddComponent<Image>();
            reward.tooltip = tooltipItem;
            reward.rewardItemTitle = raid.reward;
            reward.gameObject.SetActive(true);
            bossInfo.rewardPreview = reward;
            return card;
        }

        /// <summary>
        /// A deck of three cards named after cardName and their place, "BattleCard1" to
        /// "BattleCard3". It is added inactive, and deckNavigation tells which navigation shows it.
        /// </summary>
        private static CardDeck Deck(string name, string cardName, Transform parent, NavigationOption navigation, ButtonCreator.CardType type, CardRefs refs)
        {
            CardDeck deck = Make.Add<CardDeck>(name, parent, false);
            deck.deckNavigation = navigation;
            deck.card1 = Card(cardName + 1, deck.transform, type, 1, refs);
            deck.card2 = Card(cardName + 2, deck.transform, type, 2, refs);
            deck.card3 = Card(cardName + 3, deck.transform, type, 3, refs);
            return deck;
        }

        private static ButtonCreator Card(string name, Transform deck, ButtonCreator.CardType type, int number, CardRefs refs)
        {
            // The cards sit 300 apart around the middle: card 1 at x -300, card 2 at 0, card 3 at
            // 300.
            GameObject card = Make.Obj(name, deck);
            ((RectTransform)card.transform).anchoredPosition = new Vector2((number - 2) * 300f, 0f);
            Image background = card.AddComponent<Image>();
            // A plain Selectable lets navigation reach the card. It is not a Button, so show lists
            // no button tag for it.
            Selectable selectable = card.AddComponent<Selectable>();
            selectable.targetGraphic = background;

            ButtonCreator creator = card.AddComponent<ButtonCreator>();
            creator.cardType = type;
            creator.buttonNumber = number;
            creator.cardNameText = Make.Text(name + "Name", card.transform);
            creator.buttonText = Make.Text(name + "Label", card.transform);
            creator.statsText = Make.Text(name + "Stats", card.transform);
            creator.characterPanel = Make.Obj(name + "Enemies", card.transform).transform;
            creator.mythrilPanel = Make.Obj(name + "Mythril", card.transform).transform;
            creator.textEndlessObject = Make.Text(name + "Endless", card.transform, "Endless").gameObject;
            // The "Endless" text starts hidden.
            creator.textEndlessObject.SetActive(false);
            // Every card points at the same enemy and mythril prefab and the same tooltips.
            creator.characterPrefab = refs.enemyPrefab;
            creator.mythrilPrefab = refs.mythrilPrefab;
            creator.tooltipEnemy = refs.tooltipEnemy.gameObject;
            creator.tooltipDwarf = refs.tooltipBase.gameObject;
            creator.tooltipItem = refs.tooltipItem.gameObject;
            creator.rerollButton = refs.rerollButton;
            creator.uIManager = refs.uIManager;
            // Moving up from the card's enemies leads back to the card.
            typeof(ButtonCreator).GetField("_enemyUpTarget", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(creator, selectable);

            // Every card gets both an item part and a recruit part, whatever its type.
            UIBuy uIBuy = Make.Add<UIBuy>(name + "Item", card.transform);
            uIBuy.rarityBorder = Make.Image(name + "ItemBorder", uIBuy.transform);
            uIBuy.itemImage = Make.Image(name + "ItemIcon", uIBuy.transform);
            uIBuy.typeText = Make.Text(name + "ItemType", uIBuy.transform);
            uIBuy.costText = Make.Text(name + "ItemCost", uIBuy.transform);
            uIBuy.tooltip = refs.tooltipItem;
            creator.uIBuy = uIBuy;

            UIRecruit uIRecruit = Make.Add<UIRecruit>(name + "Recruit", card.transform);
            uIRecruit.professionText = Make.Text(name + "RecruitProfession", uIRecruit.transform);
            uIRecruit.costText = Make.Text(name + "RecruitCost", uIRecruit.transform);
            uIRecruit.tooltip = refs.tooltipBase;
            creator.uIRecruit = uIRecruit;

            EventButton eventButton = card.AddComponent<EventButton>();
            eventButton.tooltipInfo = refs.tooltipInfo;
            return creator;
        }

        // One enemy squad of a battle card; UIEnemy names each copy after its card and place.
        private static GameObject EnemyPrefab()
        {
            // One prefab is copied for every enemy squad on every battle card.
            GameObject prefab = Make.Prefab("Enemy");
            UIEnemy uIEnemy = prefab.AddComponent<UIEnemy>();
            uIEnemy.enemyImage = Make.Image("EnemyIcon", prefab.transform);
            uIEnemy.targetGraphic = uIEnemy.enemyImage;
            uIEnemy.nameText = Make.Text("EnemyName", prefab.transform);
            uIEnemy.amountText = Make.Text("EnemyAmount", prefab.transform);
            return prefab;
        }

        // One rarity of mythril ore (a treasure card's, the loot's, the clan's); MythrilItem names
        // each copy after its rarity.
        public static GameObject MythrilPrefab()
        {
            GameObject prefab = Make.Prefab("Mythril");
            MythrilItem mythrilItem = prefab.AddComponent<MythrilItem>();
            mythrilItem.mythrilImage = prefab.AddComponent<Image>();
            mythrilItem.mythrilImage.sprite = Resources.Load<Sprite>("icons_ui/mythril");
            mythrilItem.amountText = Make.Text("MythrilAmount", prefab.transform);
            return prefab;
        }

        private static void AddTrigger(EventTrigger trigger, EventTriggerType eventType, UnityEngine.Events.UnityAction action)
        {
            EventTrigger.Entry entry = new EventTrigger.Entry { eventID = eventType };
            // The event data is dropped, since the action takes none.
            entry.callback.AddListener(data => action());
            trigger.triggers.Add(entry);
        }

        // The arrow the shop button places to point at a newly unlocked advanced shop.
        public static void RegisterIndicatorArrow()
        {
            // Skipped when the prefab already loads, so registering twice makes no second arrow.
            if (Resources.Load<GameObject>("Prefabs/IndicatorArrow") != null)
            {
                return;
            }
            GameObject arrow = Make.Prefab("IndicatorArrow");
            arrow.AddComponent<Image>().sprite = Resources.Load<Sprite>("icons_ui/indicator_arrow");
            Runtime.RegisterResource("Prefabs/IndicatorArrow", arrow);
        }
    }
}
