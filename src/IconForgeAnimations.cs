/*
 * Toggle for the forge animation player setting. Start reads the saved value into a flag and its
 * matching sprite. Each click flips the flag, writes and saves the setting, then rebuilds and
 * shows the tooltip so it describes the new state.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class IconForgeAnimations : IconButton
{
    public Sprite spriteAnimationOn;
    public Sprite spriteAnimationOff;

    private Image _icon;
    private bool _forgeAnimationOn;

    protected override void Awake()
    {
        if (!Application.isPlaying)
        {
            return;
        }

        _icon = GetComponent<Image>();

    }

    private void Start()
    {
        if (!Application.isPlaying)
        {
            return;
        }

        // Only the exact value "on" counts as enabled; any other saved value is treated as off.
        if (SaveDataManager.Instance.playerSettings.forgeAnimation == "on")
        {
            _forgeAnimationOn = true;
            _icon.sprite = spriteAnimationOn;
        }

        else
        {
            _forgeAnimationOn = false;
            _icon.sprite = spriteAnimationOff;
        }
        base.Start();
    }

    protected override void CreateTooltipText()
    {
        if (_forgeAnimationOn)
            _tooltipText = LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "FORGE_ANIMATION_ON_INFO");
        else
            _tooltipText = LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "FORGE_ANIMATION_OFF_INFO");
    }

    public override void SymbolClicked()
    {
        _forgeAnimationOn = !_forgeAnimationOn;

        if (_forgeAnimationOn)
        {
            _icon.sprite = spriteAnimationOn;
            SaveDataManager.Instance.playerSettings.forgeAnimation = "on";
        }

        else
        {
            SaveDataManager.Instance.playerSettings.forgeAnimation = "off";
            _icon.sprite = spriteAnimationOff;
        }

        // Saved on every click, so the choice persists without a separate save step.
        SaveDataManager.Instance.SavePlayerSettings(false);

        CreateTooltipText();
        ShowTooltip();
    }

}
