using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The forge's modifier card: choosing it draws one of the current biome's stat modifiers and lays
/// the card on the forge, so the placed item is reforged with that modifier instead of being
/// disassembled. A locked card keeps its modifier when chosen again and after forging.
/// </summary>
public class ModifierCard : MonoBehaviour
{
    public TMP_Text modifierText;
    public Image lockImage;
    public Sprite lockedSprite;
    public Sprite unlockedSprite;

    [HideInInspector] public string statModifier = "";
    [HideInInspector] public bool isChosen;

    private bool _isLocked;

    private void Start()
    {
        UpdateCard();
    }

    public void ChooseModifier(bool keepModifier)
    {
        if (statModifier == "" || !(keepModifier || _isLocked))
        {
            List<string> options = ItemHelpers.statModifierOptionsForBiome[MainManager.Instance.GetBiome()];
            statModifier = options[Random.Range(0, options.Count)];
        }
        isChosen = true;
        UpdateCard();
        ForgeManager.Instance.UpdateForge();
    }

    public void LockCard()
    {
        _isLocked = !_isLocked;
        UpdateCard();
    }

    /// <summary>
    /// Takes the card off the forge; an unlocked card forgets its modifier.
    /// </summary>
    public void PutAway()
    {
        isChosen = false;
        if (!_isLocked)
        {
            statModifier = "";
        }
        UpdateCard();
    }

    private void UpdateCard()
    {
        modifierText.text = statModifier == "" ? "" : LocalizationManager.Instance.GetLocalizedString("Classes and Stats", statModifier);
        lockImage.sprite = _isLocked ? lockedSprite : unlockedSprite;
    }
}
