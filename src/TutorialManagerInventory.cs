using UnityEngine;

/// <summary>
/// The inventory's part of the first-play guide: a hint to look at a dwarf's details, which goes
/// away once the details are closed.
/// </summary>
public class TutorialManagerInventory : MonoBehaviour
{
    public static TutorialManagerInventory Instance;

    public GameObject infoPanelInventory;

    private void Awake()
    {
        // Keeps only the first instance; later copies destroy themselves.
        if (Instance != null)
        {
            Destroy(gameObject);
            return;
        }

        // Outside the guide this object disables itself and Instance stays null, so callers must
        // check the guide state before using Instance.
        if (!MainManager.Instance.IsTutorial())
        {
            gameObject.SetActive(false);
            Instance = null;
            return;
        }

        Instance = this;
    }

    private void Start()
    {
        infoPanelInventory.SetActive(true);
    }

    /// <summary>
    /// True when the click is the one the hint waits for: the details window closed.
    /// </summary>
    public bool ButtonClicked(string buttonName)
    {
        if (buttonName != "closed" || !infoPanelInventory.activeSelf)
        {
            return false;
        }

        infoPanelInventory.SetActive(false);
        return true;
    }
}
