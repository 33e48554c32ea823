/*
 * Shows a pause-menu tooltip whose only text is filled with a localized description chosen by
 * which Generate method is called, after which the tooltip makes itself visible. Awake caches the
 * child text, and Start hides the object until a Generate method shows it again.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class TooltipPauseMenu : BaseTooltip
{
  private TMP_Text _tooltipText;

  private Dictionary<string, string> _localizedStrings = new Dictionary<string, string>();

  void Awake()
  {
    // Takes the first TMP_Text on this object or its children, so the tooltip is expected to hold
    // a single text.
    _tooltipText = GetComponentInChildren<TMP_Text>();
  }

  private void Start()
  {
    gameObject.SetActive(false);
  }

  public void GenerateModeTooltip()
  {
    // This key is a path-like string and is looked up in the table exactly as written.
    _tooltipText.text = LocalizationManager.Instance.GetLocalizedString("Main Menu", "MainMenu/Canvas/PopoutContainer/ModeInfoPopout/Text (TMP)");
    gameObject.SetActive(true);
  }

  public void GenerateAutosellTooltip()
  {
    _tooltipText.text = LocalizationManager.Instance.GetLocalizedString("Main Menu", "MainMenu/Canvas/PopoutContainer/AutosellInfoPopout/Text (TMP)");
    gameObject.SetActive(true);
  }

  public void GenerateEventPromptTooltip()
  {
    _tooltipText.text = LocalizationManager.Instance.GetLocalizedString("Main Menu", "EVENT_PROMPT_DESCRIPTION");
    gameObject.SetActive(true);
  }

  public void GenerateBattlePreparationTooltip()
  {
    _tooltipText.text = LocalizationManager.Instance.GetLocalizedString("Main Menu", "BATTLE_PREPARATION_DESCRIPTION");
    gameObject.SetActive(true);
  }
}
