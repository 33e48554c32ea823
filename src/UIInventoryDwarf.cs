using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The inventory's dwarf panel ("CharacterPanel"): one entry for each dwarf of the field, by
/// position (ten places; a dwarf without one takes the first free place), each showing the
/// dwarf's name and level. A click on an entry opens the details window for that dwarf; the
/// window signals back when it shows a dwarf and when it closes.
/// </summary>
public class UIInventoryDwarf : MonoBehaviour, ISignalInventory
{
    private const int MAX_POSITIONS = 10;

    public GameObject dwarfPrefab;
    public DetailsScript detailsScript;
    public TooltipBase tooltip;

    private readonly List<(Dwarf dwarf, TMP_Text label)> _entries = new List<(Dwarf, TMP_Text)>();

    private void Start()
    {
        // A dwarf that has no place on the field yet takes the first free one (0 to 9).
        foreach (Dwarf dwarf in MainManager.Instance.playerDwarfs.Where(d => d.Position < 0))
        {
            dwarf.Position = Enumerable.Range(0, MAX_POSITIONS).First(p => MainManager.Instance.playerDwarfs.All(d => d.Position != p));
        }

        int number = 1;
        foreach (Dwarf dwarf in MainManager.Instance.playerDwarfs.OrderBy(d => d.Position))
        {
            GameObject entry = Instantiate(dwarfPrefab, transform);
            // Named by its place in the panel, as the entries are found again by name.
            entry.name = "InventoryDwarf" + number++;
            entry.GetComponent<Button>().onClick.AddListener(() => OpenDetails(dwarf));
            _entries.Add((dwarf, entry.GetComponentInChildren<TMP_Text>()));
        }
        UpdateEntries();
    }

    public void OpenDetails(Dwarf dwarf)
    {
        detailsScript.gameObject.SetActive(true);
        detailsScript.UpdateDetails(dwarf);
    }

    /// <summary>
    /// The details window shows a dwarf: the panel's own tooltip goes away.
    /// </summary>
    public void SignalDetailsClicked()
    {
        tooltip.gameObject.SetActive(false);
        detailsScript.NavigationButtonClicked("Details");
    }

    /// <summary>
    /// The details window closed: the entries show the dwarves as they are now (a new name).
    /// </summary>
    public void SignalDetailsClosed()
    {
        UpdateEntries();
    }

    private void UpdateEntries()
    {
        foreach ((Dwarf dwarf, TMP_Text label) in _entries)
        {
            label.text = dwarf.name + "\n<size=75%>" + LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "level") + " " + dwarf.level + "</size>";
        }
    }
}
