/*
 * Shows the raid boss card and lets the player page through bosses and start the current raid.
 * Awake caches the card's position, the tooltip, the biome backgrounds and a private outline
 * material, then calls InitAvailableRaids. InitAvailableRaids uses MainManager.GetAvailableRaid()
 * to fill _availableBosses from the serialized list, and DisplayBossCard shows only the entry at
 * _currentBossIndex. NextBoss and PrevBoss move that index with wrap-around. Hovering outlines and
 * lifts the card, and a click or symbol press starts the battle only when the shown boss matches
 * the available raid.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;
using DG.Tweening.Plugins;
using DG.Tweening.Plugins.Options;
using Common.UI;

public class BossPanel : RewiredSelectable, IPointerClickHandler
{
    /// <summary>
    /// Filled in Awake with one background per biome; a bossBiome that has no entry here makes the
    /// lookups in InitAvailableRaids and DisplayBossCard throw KeyNotFoundException.
    /// </summary>
    private Dictionary<MainManager.Biome, Sprite> _cardSpritesBackgrounds =
            new Dictionary<MainManager.Biome, Sprite>();
    private Color _outlineColor = new Color(0f, .5f, 1f);

    public List<GameObject> bosses;
    public Image cardBorderImage;
    public GameObject buttonObject;
    public GameObject victoryObject;

    /// <summary>
    /// Bosses kept in the order of the bosses list; InitAvailableRaids rebuilds it,
    /// _currentBossIndex indexes it, and it is the only list that clicks and paging act on.
    /// </summary>
    private List<GameObject> _availableBosses = new List<GameObject>();

    /// <summary>
    /// Captured once in Awake; the hover tweens move away from this value and back to it.
    /// </summary>
    private Vector3 _posOrig;
    private RectTransform _rectTransform;
    private Image _imageBG; // Default sprite
    private TooltipEnemy _tooltip;
    private Material _outlineMaterial;
    private Material _origMaterial;

    private int _currentBossIndex;
    private bool _submitDown;

    protected override void Awake()
    {
        // Outside Play Mode nothing below runs, so no resources are loaded and no material is
        // instantiated.
        if (!Application.isPlaying)
        {
            return;
        }

        _posOrig = transform.localPosition;
        _rectTransform = (RectTransform)transform;
        _imageBG = GetComponent<Image>();
        _tooltip = FindableManager.Singleton.GetFindable<TooltipEnemy>();

        // Get card background sprites
        Sprite[] cardBorderSprites = Resources.LoadAll<Sprite>("cards/card_backgrounds_260");
        // The sheet order decides each biome's background, and the sheet needs at least five
        // sprites or this indexing throws.
        _cardSpritesBackgrounds.Add(MainManager.Biome.Forest, cardBorderSprites[0]);
        _cardSpritesBackgrounds.Add(MainManager.Biome.MountainPass, cardBorderSprites[1]);
        _cardSpritesBackgrounds.Add(MainManager.Biome.Cave, cardBorderSprites[2]);
        _cardSpritesBackgrounds.Add(MainManager.Biome.Ruins, cardBorderSprites[3]);
        _cardSpritesBackgrounds.Add(MainManager.Biome.Glacier, cardBorderSprites[4]);

        _origMaterial = cardBorderImage.material;
        // The copy keeps the SetFloat, SetVector and SetColor calls on this card from changing the
        // material asset loaded from Resources.
        _outlineMaterial = GameObject.Instantiate(Resources.Load<Material>("OutlineSpriteMaterial"));
        _outlineMaterial.SetFloat(SpriteOutline.ShaderProperties.Shrink, -1f);
        _outlineMaterial.SetVector(SpriteOutline.ShaderProperties.SpriteBounds,
                (Vector4)SpriteOutlineHelper.GetSpriteBounds(cardBorderImage));

        //Disable available bosses
        InitAvailableRaids();

        // This runs after InitAvailableRaids, so the panel is filled first and then hidden;
        // deactivating it also triggers OnDisable, which puts the original border material back.
        if (MainManager.Instance.GetAvailableRaid() < 0) //All are victories
        {
            buttonObject.SetActive(false);
            victoryObject.SetActive(true);
            gameObject.SetActive(false);   
        }

    }

    protected override void Update ()
    {
        base.Update();
        if (!Application.isPlaying)
        {
            return;
        }
        // The outline shader takes the border's world position every frame, because the hover
        // tween keeps moving the card.
        _outlineMaterial.SetVector(SpriteOutline.ShaderProperties.WorldPosition,
                (Vector4)cardBorderImage.rectTransform.position);
    }

    public void InitAvailableRaids()
    {
        // Every rebuild starts again at the first card, including rebuilds started by
        // IconResetRaid.
        _currentBossIndex = 0;
        _availableBosses.Clear();
        // When this flag is set, the current boss and every boss after it are added, and earlier
        // ones are skipped. For example, with bosses [A, B, C] and B matching, the list is [B, C].
        // With 0 every boss is added, and with no match the list stays empty and paging shows
        // nothing.
        bool foundAvailable = false;
        if (MainManager.Instance.GetAvailableRaid() == 0) //not enough victories, ill show a preview of next available
        {
            foundAvailable = true;
        }
        foreach (var boss in bosses)
        {
            BossInfo bossInfo = boss.GetComponentInChildren<BossInfo>(true);
            bossInfo.tooltip = _tooltip;
            if (bossInfo.raidTitle == (RaidTitle)MainManager.Instance.GetAvailableRaid())
            {
                _imageBG.sprite = _cardSpritesBackgrounds[bossInfo.bossBiome];
                _outlineMaterial.SetColor("_OutlineColor", Color.white);
                boss.SetActive(true);
                bossInfo.ShowAllInfo();
                foundAvailable = true;
            }
            else
            {
                boss.SetActive(false);
            }
            if(foundAvailable){
                _availableBosses.Add(boss);
            }
        }
        // This overrides the SetActive calls above, so only index 0 stays active.
        DisplayBossCard();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // DisplayBossCard leaves only the card at _currentBossIndex active, so this loop acts on
        // that card.
        foreach (GameObject boss in _availableBosses)
        {
            if (boss.gameObject.activeInHierarchy)
            {
                BossInfo bossInfo = boss.GetComponentInChildren<BossInfo>();
                // A value of 0 is the preview case: a shown boss that doesn't match gets the
                // victories message rather than the generic refusal.
                int availableRaid = MainManager.Instance.GetAvailableRaid();
                if(bossInfo.raidTitle == (RaidTitle)availableRaid){
                    boss.GetComponentInChildren<BossInfo>().StartBattle();
                }else if(availableRaid == 0){
                    InfoMessageManager.Instance.ShowInfoMessage("INFO_MESSAGE_REACH_50_VICTORIES", gameObject);
                }
                else{
                    InfoMessageManager.Instance.ShowInfoMessage("INFO_MESSAGE_CANNOT_CHALLENGE_RAID", gameObject);
                }
            }
        }
    }

    public override void OnPointerEnter(PointerEventData eventData)
    {
        cardBorderImage.material = _outlineMaterial;
        // The card rises 8 units on y over 0.25 s; the Vector3 becomes a Vector2 for DOAnchorPos,
        // so z is dropped.
        _rectTransform.DOAnchorPos(new Vector3(_posOrig.x, _posOrig.y + 8, _posOrig.z), 0.25f).SetEase(Ease.InOutQuint);
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        cardBorderImage.material = _origMaterial;
        _rectTransform.DOAnchorPos(_posOrig, 0.25f).SetEase(Ease.InBack);
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        // Hiding the card can skip OnPointerExit, so the outline material is cleared here as well.
        cardBorderImage.material = _origMaterial;
    }

    public void NextBoss()
    {
        _currentBossIndex++;
        // With three cards, index 2 becomes 3 and then wraps to 0.
        if (_currentBossIndex >= _availableBosses.Count)
        {
            _currentBossIndex = 0;
        }

        DisplayBossCard();
    }

    public void PrevBoss()
    {
        _currentBossIndex--;
        if (_currentBossIndex < 0)
        {
            // With three cards, index 0 becomes -1 and then wraps to 2; with an empty list it
            // stays at -1 and DisplayBossCard loops over nothing.
            _currentBossIndex = _availableBosses.Count - 1;
        }
        DisplayBossCard();
    }

    private void DisplayBossCard()
    {
        for (int i = 0; i < _availableBosses.Count; ++i)
        {
            // includeInactive is needed because the boss may have just been deactivated.
            var bossInfo = _availableBosses[i].GetComponentInChildren<BossInfo>(true);
            if (i == _currentBossIndex)
            {
                _availableBosses[i].SetActive(true);
                _imageBG.sprite = _cardSpritesBackgrounds[bossInfo.bossBiome];
            }
            else
            {
                _availableBosses[i].SetActive(false);
            }

            // Show the Shadow Raids
            if (bossInfo.raidTitle == (RaidTitle)MainManager.Instance.GetAvailableRaid())
            {
                bossInfo.ShowAllInfo();
            }
            else
            {
                bossInfo.ShowShadow();
            }
        }
    }
    
    public override void SymbolClicked()
    {
        // The press reuses the click path with null event data, which OnPointerClick never reads.
        OnPointerClick(null);
    }
}
