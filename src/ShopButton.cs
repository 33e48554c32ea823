/*
 * Drives the event-scene shop icon. On start it decides whether the button appears at all and, if
 * it does, whether it stands for the black market or for the advanced shop, setting the matching
 * sprite and tooltip text. A click then toggles the matching popout, fading out an open one or
 * opening a closed one. The first time the advanced-shop panel is opened, the notice arrow is
 * destroyed and the feature is recorded as seen in the global save data, so later checks place no
 * arrow. Update is skipped while more than one scene is loaded.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopButton : IconButton
{
    public GameObject shopInfoPopout;
    public ObjectFadeInOutAnimations blackMarketPopout;
    public TooltipInfoEventScene tooltipInfo;
    public Sprite advancedShopSprite;
    public Sprite blackMarketSprite;
    public Sprite freeBlackMarketSprite;
    public Image iconImage;

    /// <summary>
    /// Taken from shopInfoPopout in Start and used by SymbolClicked to fade the advanced-shop panel
    /// in and out.
    /// </summary>
    private ObjectFadeInOutAnimations _shopPanelAnimations;
    private GameObject _indicatorArrow;

    void Start()
    {
        // Outside play mode Start does nothing, not even the base setup.
        if (!Application.isPlaying) { return; }

        base.Start();

        _shopPanelAnimations = shopInfoPopout.GetComponent<ObjectFadeInOutAnimations>();
        CheckShopButtonUnlocked();
    }

    protected override void CreateTooltipText()
    {
        // set in CheckShopButtonUnlocked, so not created here
    }

    public void CheckShopButtonUnlocked()
    {
        // The button starts hidden and only one of the two branches shows it again. With neither
        // the black market nor any advanced profession unlocked, it stays inactive. The black
        // market takes precedence when both are unlocked.
        gameObject.SetActive(false);
        if (MainManager.Instance.IsBlackMarketUnlocked())
        {
            _tooltipText = LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "BLACK_MARKET_ICON_INFO");
            if (MainManager.Instance.blackMarketMode == MainManager.BlackMarketMode.Free)
            {
                iconImage.sprite = freeBlackMarketSprite;
            }
            else
            {
                iconImage.sprite = blackMarketSprite;
            }
            gameObject.SetActive(true);
        }
        else if(RuneCircleManager.Instance.IsAnyAdvancedProfessionUnlocked())
        {
            _tooltipText = LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "advanced shop info");
            // The advanced shop has a single sprite, while the black market picks between a free
            // and a normal sprite by its mode.
            iconImage.sprite = advancedShopSprite;
            gameObject.SetActive(true);
            if (!SaveDataManager.Instance.globalData.unlockedFunctionalities.Contains("ADVANCED_SHOP"))
            {
                //place arrow to notify player about the advanced shop
                PlaceIndicatorArrow();
            }
        }

    }

    public override void SymbolClicked()
    {
        if(MainManager.Instance.IsBlackMarketUnlocked())
        {
            // This works as a toggle: an open black-market popout fades out, and a closed one is
            // only activated, with no fade-in called from here.
            if (blackMarketPopout.gameObject.activeSelf)
            {
                blackMarketPopout.PanelFadeOut();
            }
            else
            {
                blackMarketPopout.gameObject.SetActive(true);
            }
        }
        else
        {
            if (shopInfoPopout.activeSelf)
            {
                _shopPanelAnimations.PanelFadeOut();
            }
            else
            {
                // The arrow and the unlock flag are cleared only when the advanced-shop panel
                // opens, never when it closes.
                if (!SaveDataManager.Instance.globalData.unlockedFunctionalities.Contains("ADVANCED_SHOP"))
                {
                    //destroy the indicator arrow
                    Destroy(_indicatorArrow);
                    //save to global data so that arrow clears out next time
                    SaveDataManager.Instance.globalData.unlockedFunctionalities.Add("ADVANCED_SHOP");
                }
                _shopPanelAnimations.PanelFadeIn();
            }
        }
    }

    void Update()
    {
        if (!Application.isPlaying) { return; }
        if (SceneControlManager.Instance.GetNumberOfCurrentScenes() > 1) {return;}
        base.Update();
    }

    private void PlaceIndicatorArrow()
    {
        // Keeps a repeated CheckShopButtonUnlocked from stacking a second arrow while the first
        // one still exists.
        if(_indicatorArrow != null) { return; }

        _indicatorArrow = Instantiate(Resources.Load<GameObject>("Prefabs/IndicatorArrow"));
        // The arrow is parented first so it moves with the button. It is then placed 32 units
        // below the button's world position and turned 180 degrees around z.
        _indicatorArrow.transform.SetParent(transform);
        _indicatorArrow.transform.localScale = new Vector3(1, 1, 1);
        _indicatorArrow.transform.position = transform.position + new Vector3(0, -32, 0);
        _indicatorArrow.transform.Rotate(new Vector3(0, 0, 180f));
    }
}
