/*
 * Spawns the player's dwarfs in ascending Position order, stopping at MainManager's participating
 * count. It reports their summed GetMaxHP and that count to the player TeamManager. Each spawn
 * gets stats, an outfit, a portrait and a delayed DPS bar. Afterwards the second child of the
 * portrait creator is selected for UI navigation. The same child is reselected whenever the
 * navigation layer raises OnLayerSelected, with a fallback to the layer's first selectable when
 * that child is inactive.
 */
using System.Collections;
using System.Linq;
using Platforms.Ui;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using OPS.AntiCheat.Prefs;

public class DeployDwarfs : MonoBehaviour
{
    public TeamManager playerManager;
    public TeamManager enemyManager;

    public GameObject dwarfPrefab;

    public DwarfPortraitCreator portraitCreator;

    public DPSMeter dpsMeter;

    int _dwarfAmount;
    [SerializeField] private NavigationLayer _navigationLayer = null;

    void Start()
    {
        _dwarfAmount = MainManager.Instance.GetNumParticipatingDwarves();

        int counter = 0;

        // Make so that sorted order is corret
        var playerDwarfs = MainManager.Instance.playerDwarfs.OrderBy(o => o.Position).ToList<Dwarf>();
        double totalHealth = 0;

        foreach (Dwarf dwarfData in playerDwarfs)
        {
            SpawnDwarf(dwarfData, counter);
            counter += 1;
            totalHealth += DwarfHelpers.Instance.GetMaxHP(dwarfData);
            // Counter is incremented before this check, so exactly _dwarfAmount dwarfs spawn when
            // the list has that many, and any extra dwarfs are left out.
            if (counter >= _dwarfAmount) break;
        }
        playerManager.SetTotalHealth(totalHealth);
        playerManager.SetMemberCount(_dwarfAmount);

        // Child index 1 is the ChoiceGO panel, and GetChild throws if the portrait creator has
        // fewer than two children.
        var sel = portraitCreator.transform.GetChild(1).transform.GetComponent<Selectable>();
        sel.Select();
    }

    private void OnEnable()
    {
        // Subscribed in OnEnable and removed in OnDisable, so the handler is attached only while
        // this component is enabled.
        _navigationLayer.OnLayerSelected += OnLayerSelected;
    }

    private void OnDisable()
    {
        _navigationLayer.OnLayerSelected -= OnLayerSelected;
    }

    void OnLayerSelected()
    {
        // When the layer remembers a previous selection, the handler bails out if no EventSystem
        // exists or one is mid-selection. Otherwise it falls through and selects the panel anyway.
        if (_navigationLayer.RememberLastSelection && _navigationLayer.LastSelectedGameObject != null)
        {
            if (EventSystem.current == null || EventSystem.current.alreadySelecting) return;
        }

        Transform entryPanel = portraitCreator.transform.GetChild(1); // ChoiceGO
        // An inactive panel cannot take focus, so the layer's FirstSelected is used instead, when
        // it is set.
        if (!entryPanel.gameObject.activeInHierarchy)
        {
            if (_navigationLayer.FirstSelected != null)
                _navigationLayer.FirstSelected.Select();
            return;
        }

        EventSystem.current.SetSelectedGameObject(entryPanel.gameObject);
    }

    void SpawnDwarf(Dwarf dwarfData, int counter)
    {
        var Dwarf = Instantiate(dwarfPrefab);
        Dwarf.transform.parent = transform;

        // Example with four dwarfs: counters 0 to 3 give ground Y -0.53, -0.555, -0.58 and -0.605.
        float groundY = -0.53f - 0.1f * counter / _dwarfAmount;
        int position = dwarfData.Position;
        // A negative Position is treated as unset, and the sorted index is used in its place.
        if (position < 0)
        {
            Debug.Log("position was not set for dwarf: " + dwarfData.name);
            position = counter;
        }
        // Dwarfs stand left of the origin: Position 0 gives x -0.5 and Position 3 gives x -2.0.
        // Enemy deployers place their units from x 30 rightward.
        Dwarf.transform.position = new Vector2(-0.5f * (position+1), groundY);
        var dwarfStats = Dwarf.GetComponent<DwarfStats>();
        dwarfStats.SetFromData(dwarfData, true);
        dwarfStats.setGround(groundY);

        var dwarfOutfitter = Dwarf.GetComponent<DwarfOutfitter>();
        // Layers step by four: 1, 5, 9, 13.
        dwarfOutfitter.SetDrawingLayer(counter * 4 + 1);
        dwarfOutfitter.CreateDwarfFromData(dwarfData);

        var dwarfCombat = Dwarf.GetComponent<DwarfCombat>();
        portraitCreator.CreateDwarfPortrait(dwarfStats, dwarfData, dwarfCombat);

        StartCoroutine(CreateDPSBarDelayed(dwarfStats, dwarfData, dwarfCombat));
    }

    IEnumerator CreateDPSBarDelayed(DwarfStats stats, Dwarf dwarfData, DwarfCombat dwarfCombat)
    {
        yield return new WaitForSeconds(0.1f);
        dpsMeter.CreateDPSBar(stats, dwarfData, dwarfCombat);
    }

}
