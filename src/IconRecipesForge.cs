/*
 * Toggles the recipes popout, fading it out when it is active and fading it in otherwise. Its
 * tooltip is a localized description.
 */
using TMPro;
using UnityEngine;

public class IconRecipesForge : IconButton
{
    public GameObject recipesPopout = null;

    private ObjectFadeInOutAnimations _recipePopoutAnimations;

    protected override void Awake()
    {
        if (!Application.isPlaying)
        {
            return;
        }

        // Awake returns early outside play mode, so this lookup happens only while the game runs.
        _recipePopoutAnimations = recipesPopout.GetComponent<ObjectFadeInOutAnimations>();
    }

    protected override void CreateTooltipText()
    {
        _tooltipText = LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "RECIPES_FORGE_DESCRIPTION");
    }

    public override void SymbolClicked()
    {
        if (recipesPopout.activeSelf) _recipePopoutAnimations.PanelFadeOut();
        else _recipePopoutAnimations.PanelFadeIn();
    }
}
