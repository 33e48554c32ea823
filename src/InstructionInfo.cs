/*
 * Paged help panel for the three forge actions: upgrade, disassemble and reforge. Awake fills two
 * parallel lists of localized titles and texts in that order, using gamepad wording for the last
 * two texts when a gamepad is in use. The previous and next buttons step a page index that wraps
 * around, and UpdateInfo shows the entry at that index.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class InstructionInfo : MonoBehaviour
{
    public TMP_Text titleText = null;
    public TMP_Text infoText = null;

    private List<string> _localizedTitles = new List<string>();
    private List<string> _localizedInfo = new List<string>();

    private ObjectFadeInOutAnimations _fadeAnimations = null;

    private int infoPage;
    private int infoPageCount;

    private void Awake()
    {
        _fadeAnimations = GetComponent<ObjectFadeInOutAnimations>();
        _localizedTitles.Add(LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "upgrade"));
        _localizedTitles.Add(LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "disassemble"));
        _localizedTitles.Add(LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "reforge"));

        _localizedInfo.Add(LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "upgrade explanation"));

        if (MainManager.CurrentControlScheme == Common.EControlScheme.Gamepad)
        {
            _localizedInfo.Add(LocalizationManager.Instance.GetLocalizedString("Switch", "disassemble explanation"));
            _localizedInfo.Add(LocalizationManager.Instance.GetLocalizedString("Switch", "reforge explanation"));
        }
        else
        {
            _localizedInfo.Add(LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "disassemble explanation"));
            _localizedInfo.Add(LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "reforge explanation"));
        }
    }

    private void Start()
    {
        infoPage = 0;
        // Must match the three entries added to each list in Awake, because UpdateInfo indexes
        // both lists with infoPage.
        infoPageCount = 3;
        UpdateInfo();
    }

    public void ButtonPrev()
    {
        infoPage--;
        // Wraps backwards: from page 0 the previous button goes to page 2.
        if (infoPage < 0) infoPage = infoPageCount - 1;
        UpdateInfo();
    }

    public void ButtonNext()
    {
        infoPage++;
        // Wraps forwards: from page 2 the next button goes back to page 0.
        if (infoPage > infoPageCount - 1) infoPage = 0;
        UpdateInfo();
    }

    public void ButtonOk()
    {
        _fadeAnimations.PanelFadeOut();
    }

    public void UpdateInfo()
    {
        titleText.text = _localizedTitles[infoPage];
        infoText.text = _localizedInfo[infoPage];
    }
}
