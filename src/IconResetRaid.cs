/*
 * Icon shown only in playtest builds or free black-market mode. Each press lowers raidLevel by one
 * and rebuilds the BossPanel, and it also re-shows the panel if the all-victories state had hidden
 * it.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class IconResetRaid : IconButton
{
    public BossPanel bossPanel;
    public GameObject buttonObject;
    public GameObject victoryObject;

    protected override void Awake()
    {
        if (!Application.isPlaying)
        {
            return;
        }
        // Outside playtest builds the icon stays visible only when the black-market mode is Free.
        if (!MainManager.IS_PLAYTEST && MainManager.Instance.blackMarketMode != MainManager.BlackMarketMode.Free)
        {
            gameObject.SetActive(false);
        }
    }
    protected override void CreateTooltipText()
    {
        _tooltipText = "";
    }

    public override void SymbolClicked()
    {
        // raidLevel never drops below 0; at 0 a press does nothing.
        if (MainManager.Instance.raidLevel > 0)
        {
            MainManager.Instance.raidLevel--;
            {
                // This undoes the all-victories state that BossPanel.Awake may have set, before
                // the rebuild.
                if (!bossPanel.gameObject.activeInHierarchy)
                {
                   bossPanel.gameObject.SetActive(true);
                   buttonObject.SetActive(true);
                   victoryObject.SetActive(false); 
                }

               bossPanel.InitAvailableRaids();
            }
        }
    }

    /// <summary>
    /// Update here doesn't call base.Update; joystick buttons 3, 4 and 5 all act as a press.
    /// </summary>
    protected override void Update()
    {
        if (Input.GetKeyDown(KeyCode.JoystickButton3) || Input.GetKeyDown(KeyCode.JoystickButton4)
                || Input.GetKeyDown(KeyCode.JoystickButton5))
        {
            SymbolClicked();
        }
    }
}
