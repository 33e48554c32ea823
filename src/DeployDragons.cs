/*
 * On Start, spawns one dragon prefab for each entry in MainManager's enemy dragon list and reports
 * the summed GetMaxHP and the count to the enemy TeamManager. Placement and drawing layer come
 * from each dragon's own Position, not from list order. A DPS bar is created 0.1 seconds after
 * each spawn.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class DeployDragons : MonoBehaviour
{
    public TeamManager playerManager;
    public TeamManager enemyManager;

    public GameObject DragonPrefab;

    public DPSMeter dpsMeter;

    int _dragonAmount;

    void Start()
    {
        _dragonAmount = MainManager.Instance.enemyDragons.Count;
        if (_dragonAmount == 0)
            return;

        double totalHealth = 0;

        foreach (Dwarf dragonData in MainManager.Instance.enemyDragons)
        {
            SpawnDragon(dragonData);
            totalHealth += DwarfHelpers.Instance.GetMaxHP(dragonData);
        }
        enemyManager.SetTotalHealth(totalHealth);
        enemyManager.SetMemberCount(_dragonAmount);
    }

    void SpawnDragon(Dwarf dragonData)
    {
        var Dragon = Instantiate(DragonPrefab);
        Dragon.transform.parent = transform;

        // Example with two dragons: Position 0 gives y -0.4 and x 30, and Position 1 gives y -0.45
        // and x 30.8. Dragons sharing a Position overlap exactly.
        float groundY = -0.4f - 0.1f * dragonData.Position / _dragonAmount;
        Dragon.transform.position = new Vector2(30.0f + 0.8f * dragonData.Position, groundY);
        var dwarfStats = Dragon.GetComponent<DwarfStats>();
        dwarfStats.SetFromData(dragonData, false);
        dwarfStats.setGround(groundY);

        var dwarfOutfitter = Dragon.GetComponent<DragonOutfitter>();
        // Offset by one, so Position 0 draws on layer 1.
        dwarfOutfitter.SetDrawingLayer(dragonData.Position + 1);
        dwarfOutfitter.CreateDragonFromData(dragonData);

        var dragonCombat = Dragon.GetComponent<DragonCombat>();

        // The bar is built after a short wait, once the new dragon's Start has run.
        StartCoroutine(CreateDPSBarDelayed(dwarfStats, dragonData, dragonCombat));
    }

    IEnumerator CreateDPSBarDelayed(DwarfStats stats, Dwarf dragonData, DragonCombat dragonCombat)
    {
        yield return new WaitForSeconds(0.1f);
        dpsMeter.CreateDPSBarDragon(stats, dragonData, dragonCombat);
    }
}
