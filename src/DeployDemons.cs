/*
 * On Start, spawns one demon prefab for each entry in MainManager's enemy demon list, in list
 * order. It then passes the summed GetMaxHP values and the count to the enemy TeamManager. Each
 * spawn is positioned, given stats and a ground height, then a drawing layer, and only then
 * outfitted. A DPS bar follows a tenth of a second later.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class DeployDemons : MonoBehaviour
{
    public TeamManager playerManager;
    public TeamManager enemyManager;

    public GameObject DemonPrefab;

    public DPSMeter dpsMeter;

    int _demonAmount;

    void Start()
    {

        _demonAmount = MainManager.Instance.enemyDemons.Count;
        if (_demonAmount == 0)
            return;

        // One-based, so the first demon's ground offset is zero.
        int counter = 1;
        double totalHealth = 0;

        foreach (Dwarf demonData in MainManager.Instance.enemyDemons)
        {
            SpawnDemon(demonData, counter);
            counter += 1;
            totalHealth += DwarfHelpers.Instance.GetMaxHP(demonData);
        }
        enemyManager.SetTotalHealth(totalHealth);
        enemyManager.SetMemberCount(_demonAmount);
    }

    void SpawnDemon(Dwarf demonData, int counter)
    {
        var Demon = Instantiate(DemonPrefab);
        Demon.transform.parent = transform;

        // Example with three demons: counters 1, 2 and 3 give ground Y 0, 0.05 and 0.1 and x 30.8,
        // 31.6 and 32.4.
        float groundY = 0.0f + 0.15f * (counter - 1) / _demonAmount;
        Demon.transform.position = new Vector2(30.0f + 0.8f * counter, groundY);
        var dwarfStats = Demon.GetComponent<DwarfStats>();
        dwarfStats.SetFromData(demonData, false);
        dwarfStats.setGround(groundY);

        var dwarfOutfitter = Demon.GetComponent<DemonOutfitter>();
        // The layers count down from 50, so earlier demons draw above later ones. The layer must
        // be set before CreateDemonFromData reads it.
        int sortingLayer = 51 - counter;
        dwarfOutfitter.SetDrawingLayer(sortingLayer);
        dwarfOutfitter.CreateDemonFromData(demonData);

        var dwarfCombat = Demon.GetComponent<DemonCombat>();

        StartCoroutine(CreateDPSBarDelayed(dwarfStats, demonData, dwarfCombat));
    }

    IEnumerator CreateDPSBarDelayed(DwarfStats stats, Dwarf dwarfData, DemonCombat demonCombat)
    {
        // After 0.1 seconds the spawned object's Start has already run before the bar is built.
        yield return new WaitForSeconds(0.1f);
        dpsMeter.CreateDPSBarDemon(stats, dwarfData, demonCombat);
    }
}
