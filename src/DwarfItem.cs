/*
 * Draws one dwarf in the results screen. UpdateDwarf tints each child Image by matching its name
 * to equipment slots, sets the breathing animation from fallen state, and shows the level-up
 * effect and up to two artifact icons based on battleStats. battleStats must be set before
 * UpdateDwarf, or artifacts and level-up are skipped. Awake calls UpdateDwarf(null) to blank the
 * item, hovering shows a stats tooltip, and a symbol press moves selection to
 * _selectOnButtonPressed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;
using DG.Tweening;
using System;
using OPS.AntiCheat;
using Common.UI;

public class DwarfItem : RewiredSelectable
{
    public Dwarf dwarf;
    public Image artifactImage1;
    public Image artifactImage2;
    public int id;
    public GameObject levelUpEffect;

    /// <summary>
    /// Cached once in Awake; GetComponentsInChildren also returns an Image on this object itself,
    /// so every image here goes through the slot matching.
    /// </summary>
    private Image[] spriteImages;

    /// <summary>
    /// Recomputed from the dwarf's state and applied by CheckSprite to every slot image that has a
    /// sprite.
    /// </summary>
    public Color renderColor;
    /// <summary>
    /// Per-dwarf results: "levelUps" drives the effect and item-name keys pick artifact icons; when
    /// it is null both are skipped.
    /// </summary>
    public Dictionary<string, double> battleStats;
    public Dictionary<string, string> battleDeath;

    private TooltipStats tooltip;

    [SerializeField] private Selectable _selectOnButtonPressed;
    DwarfItemBodyAnimation _dwarfItemBodyAnimation;

    protected override void Awake()
    {
        if (!Application.isPlaying)
        {
            return;
        }
        tooltip = FindableManager.Singleton.GetFindable<TooltipStats>();
        spriteImages = GetComponentsInChildren<Image>();
        _dwarfItemBodyAnimation = GetComponentInChildren<DwarfItemBodyAnimation>();
        renderColor = Color.white;
        levelUpEffect.SetActive(false);
        // With a null dwarf every image turns transparent, and the artifact and level-up steps are
        // skipped.
        UpdateDwarf(null);
    }

    public void UpdateDwarf(Dwarf dwarf)
    {
        
        this.dwarf = dwarf;
        foreach (var spriteImage in spriteImages)
        {
            // Clearing goes image by image, so artifact and cost images also turn transparent.
            if (this.dwarf == null)
            {
                spriteImage.color = Color.clear;
                continue;
            }
            if(this.dwarf.hasFallen){
                // Revived overrides fallen when both are set.
                renderColor = Color.red;
                _dwarfItemBodyAnimation.SetBreathing(false);
            }
            else
            {
                renderColor = Color.white;
                _dwarfItemBodyAnimation.SetBreathing(true);
            }
            if(this.dwarf.wasRevived){
                renderColor = Color.green;
            }

            // Every image is tested against all ten names by substring, and later matches
            // overwrite earlier ones. For example, an image named "WeaponOffhand" matches
            // "Offhand" first and then "WeaponOffhand".
            CheckSprite(spriteImage, "Offhand");
            CheckSprite(spriteImage, "WeaponOffhand");
            CheckSprite(spriteImage, "Body");
            CheckSprite(spriteImage, "Face");
            CheckSprite(spriteImage, "Hair");
            CheckSprite(spriteImage, "Helmet");
            CheckSprite(spriteImage, "Mainhand");
            CheckSprite(spriteImage, "WeaponMainhand");
            CheckSprite(spriteImage, "Shoulders");
            CheckSprite(spriteImage, "Shield");
        }
        if(dwarf != null){
            _dwarfItemBodyAnimation.UpdateDwarfBody(dwarf); 
            CheckArtifactUsage();
            CheckLevelUp();
        }
        
    }

    private void CheckLevelUp(){
        levelUpEffect.SetActive(false);
        // When battleStats is non-null it must contain "levelUps", or the indexer throws; any
        // positive count shows the effect.
        if(battleStats != null && battleStats["levelUps"] > 0){
            levelUpEffect.SetActive(true);
        }
    }

    private void CheckArtifactUsage()
    {
        // Both icons are hidden first so icons from a previous dwarf don't stay visible.
        artifactImage1.gameObject.SetActive(false);
        artifactImage2.gameObject.SetActive(false);
        if (battleStats == null)
        {
            return;
        }
        List<Sprite> sprites = new List<Sprite>();
        // The feather is checked before the zero-exp return, so in that case it is the only icon
        // that can appear.
        if (battleStats.ContainsKey("Phoenix Feather"))
        {
            sprites.Add(Resources.Load<Sprite>("Sprites/Items/phoenix_feather"));
        }

        if(MainManager.Instance.totalBattleStats["exp"] == 0){
            //Since ex is 0, it's safe to say this battle was autowined and no other sprite should be added.
            if (sprites.Count > 0)
            {
                artifactImage1.gameObject.SetActive(true);
                artifactImage1.sprite = sprites[0];
            }
            return;
        }

        // The order of these checks sets priority, since only the first two sprites are shown. For
        // example, Phoenix Feather, Arkenstone and Kakapo Egg show the feather and the Arkenstone,
        // and the egg is dropped.
        if (battleStats.ContainsKey("Mug of Everlasting Bock"))
        {
            sprites.Add(Resources.Load<Sprite>("Sprites/Items/strong_beer"));
        }
        if (battleStats.ContainsKey("Dragon Bacon 1") || battleStats.ContainsKey("Dragon Bacon 2"))
        {
            sprites.Add(Resources.Load<Sprite>("Sprites/Items/dragon_bacon"));
        }
        if (battleStats.ContainsKey("Ashbringer Ring"))
        {
            sprites.Add(Resources.Load<Sprite>("Sprites/Items/ring_dragon"));
        }
        if (battleStats.ContainsKey("Frostbringer Ring"))
        {
            sprites.Add(Resources.Load<Sprite>("Sprites/Items/ring_dragon_ice"));
        }
        if (battleStats.ContainsKey("Stormbringer Ring"))
        {
            sprites.Add(Resources.Load<Sprite>("Sprites/Items/ring_dragon_storm"));
        }
        if (battleStats.ContainsKey("Black Lotus Ring"))
        {
            sprites.Add(Resources.Load<Sprite>("Sprites/Items/ring_black_lotus"));
        }
        if (battleStats.ContainsKey("Arkenstone"))
        {
            sprites.Add(Resources.Load<Sprite>("Sprites/Items/arkenstone"));
        }
        if (battleStats.ContainsKey("Amulet of Warding Burning")
            || battleStats.ContainsKey("Amulet of Warding Shocked")
            || battleStats.ContainsKey("Amulet of Warding Frozen"))
        {
            sprites.Add(Resources.Load<Sprite>("Sprites/Items/amulet_warding"));
        }
        if (battleStats.ContainsKey("Blood Necklace"))
        {
            sprites.Add(Resources.Load<Sprite>("Sprites/Items/amulet_blood"));
        }
        if (battleStats.ContainsKey("Kakapo Egg"))
        {
            sprites.Add(Resources.Load<Sprite>("Sprites/Items/egg_kakapo"));
        }
        if (battleStats.ContainsKey("Blueberries 6"))
        {
            sprites.Add(Resources.Load<Sprite>("Sprites/Items/blueberries"));
        }
        if (battleStats.ContainsKey("Ham Hock 3"))
        {
            sprites.Add(Resources.Load<Sprite>("Sprites/Items/ham_hock"));
        }
        if (sprites.Count > 0)
        {
            artifactImage1.gameObject.SetActive(true);
            artifactImage1.sprite = sprites[0];
        }

        if (sprites.Count > 1)
        {
            artifactImage2.gameObject.SetActive(true);
            artifactImage2.sprite = sprites[1];
        }
    }

    private void CheckSprite(Image spriteImage, string name)
    {
        // Object.ToString gives the GameObject name followed by the type, so this matches slot
        // names against the image's object name.
        if (spriteImage.ToString().Contains(name))
        {
            if (dwarf.GetSpriteFromName(name) != null)
            {
                spriteImage.color = renderColor;
                spriteImage.sprite = dwarf.GetSpriteFromName(name);
            }
            else
            {
                spriteImage.color = Color.clear;
            }
        }
        else if(spriteImage.ToString().Contains("RecruitCost")){
            spriteImage.color = Color.white;
        }
    }

    public override void OnPointerEnter(PointerEventData eventData)
    {
        tooltip.GenerateDwarfTooltip(this);
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        tooltip.gameObject.SetActive(false);
    }
    public override void SymbolClicked()
    {
        // Bar navigation is turned on before the selection moves, so the selected target can use
        // it.
        StatBar.BarNavigationEnabled = true;
        if(_selectOnButtonPressed != null)
            _selectOnButtonPressed.Select();
    }
}
