using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Spawns the enemy squad of a regular battle or a troll or spider raid from MainManager (orcs,
/// trolls and spiders) and registers their combined health and count with the enemy team.
/// </summary>
public class DeployEnemies : MonoBehaviour
{
    public TeamManager playerManager;
    public TeamManager enemyManager;

    public GameObject orcPrefab;
    public GameObject trollPrefab;
    public GameObject spiderPrefab;

    public DPSMeter dpsMeter;

    int _enemyAmount;

    void Start()
    {
        MainManager mainManager = MainManager.Instance;
        _enemyAmount = mainManager.enemyOrcs.Count + mainManager.enemyTrolls.Count + mainManager.enemySpiders.Count;
        // No orcs, trolls or spiders in this battle means the enemy team totals are left to the
        // other deployers.
        if (_enemyAmount == 0)
            return;

        int counter = 0;
        double totalHealth = 0;

        foreach (Dwarf enemyData in AllEnemies(mainManager))
        {
            SpawnEnemy(enemyData, counter);
            counter += 1;
            totalHealth += DwarfHelpers.Instance.GetMaxHP(enemyData);
        }
        enemyManager.SetTotalHealth(totalHealth);
        enemyManager.SetMemberCount(_enemyAmount);
    }

    private static IEnumerable<Dwarf> AllEnemies(MainManager mainManager)
    {
        foreach (Dwarf orc in mainManager.enemyOrcs)
            yield return orc;
        foreach (Dwarf troll in mainManager.enemyTrolls)
            yield return troll;
        foreach (Dwarf spider in mainManager.enemySpiders)
            yield return spider;
    }

    void SpawnEnemy(Dwarf enemyData, int counter)
    {
        GameObject prefab = enemyData.race == Race.Troll ? trollPrefab : enemyData.race == Race.Spider ? spiderPrefab : orcPrefab;
        var Enemy = Instantiate(prefab);
        Enemy.transform.parent = transform;

        // Ground depth goes from -0.53 toward -0.63 as for the dwarves; trolls stand further back.
        float groundY = enemyData.race == Race.Troll ? -0.2f - 0.1f * counter / _enemyAmount : -0.53f - 0.1f * counter / _enemyAmount;
        int position = enemyData.Position < 0 ? counter : enemyData.Position;
        // Enemies line up rightward from x = 10, each 0.5 apart, facing the dwarves.
        Enemy.transform.position = new Vector2(10f + 0.5f * position, groundY);
        var dwarfStats = Enemy.GetComponent<DwarfStats>();
        dwarfStats.SetFromData(enemyData, false);
        dwarfStats.setGround(groundY);

        // Enemy layers count down from 50, apart from the dwarves' bands at the bottom.
        int sortingLayer = 50 - counter % 25;
        // A troll's outfitter dresses only its gear over the body its prefab draws.
        var dwarfOutfitter = Enemy.GetComponent<DwarfOutfitter>();
        dwarfOutfitter.SetDrawingLayer(sortingLayer);
        dwarfOutfitter.CreateDwarfFromData(enemyData);

        var dwarfCombat = Enemy.GetComponent<DwarfCombat>();
        StartCoroutine(CreateDPSBarDelayed(dwarfStats, enemyData, dwarfCombat));
    }

    IEnumerator CreateDPSBarDelayed(DwarfStats stats, Dwarf enemyData, DwarfCombat dwarfCombat)
    {
        yield return new WaitForSeconds(0.1f);
        dpsMeter.CreateDPSBarOrc(stats, enemyData, dwarfCombat);
    }
}
