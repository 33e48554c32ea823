/*
 * Runs the endless battle mode and disables itself in Awake for any other battle type. Update
 * compares enemy exp gained since the last level against the orc estimate for the current level.
 * When that is exceeded, it stops the running wave and either calls IncreaseLevel or signals
 * BattleManager, depending on autoprogression. IncreaseLevel recomputes the thresholds, snapshots
 * exp and re-arms the check. A new wave starts when the deploy timer lapses or too few enemies are
 * alive, but not while one is running. A wave may spawn a troll or elite group first and then
 * always spawns the regular orcs, each placed ahead of the player frontline.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using OPS.AntiCheat.Field;

public class DeployEternal : MonoBehaviour
{
    public GameObject orcPrefab;
    public GameObject trollPrefab;

    public TeamManager playerManager;
    public TeamManager enemyManager;

    public DPSMeter dpsMeter;

    /// <summary>
    /// Absolute Time.time at which the next wave is due. Starting at 0 makes the first Update
    /// launch a wave at once.
    /// </summary>
    float _deployTimer;
    /// <summary>
    /// Counts spawns that got past the frontline check. Taken modulo 50, it cycles the sorting
    /// layer through 1 to 50.
    /// </summary>
    int _enemyCounter;

    int _currentLevel;
    int _startOrcExpCounter;
    /// <summary>
    /// Orcs estimated for the current level alone, which doubles as the exp threshold for levelling
    /// up.
    /// </summary>
    int _orcsForNextBattle;
    /// <summary>
    /// A quarter of the threshold, at least 1. A threshold of 10 gives 2, and a threshold of 3
    /// gives 1.
    /// </summary>
    int _minEnemiesAlive = 1;

    /// <summary>
    /// Set while a crossing of the exp threshold should be acted on. It is cleared when that
    /// happens and set again by CheckLevelUp, so the crossing is handled once per level.
    /// </summary>
    bool _checkLevelUp = true;
    /// <summary>
    /// True while SpawnEnemiesCoroutine runs, which blocks Update from starting a second wave.
    /// </summary>
    bool _spawningEnemies;

    /// <summary>
    /// Together with _lastTrollLevel, records the level whose special group has already spawned, so
    /// repeated waves at the same level skip it.
    /// </summary>
    int _lastEliteLevel;
    int _lastTrollLevel;

    /// <summary>
    /// Enemy totalExp as it stood at the last IncreaseLevel. It starts at 0.
    /// </summary>
    int _expCounter;

    float _championSpawnChance;
    float _chieftainSpawnChance;
    /// <summary>
    /// Caps the regular wave size, and spawning pauses while more than this many enemies are alive.
    /// </summary>
    static int MAX_ENEMY_NUMBER = 99;
    static float WAIT_BETWEEN_SPAWNS = 0.05f;
    static float CHAMPION_SPAWN_CHANCE_BASE = 0.001f; 
    static float CHIEFTAIN_SPAWN_CHANCE_BASE = 0.02f; 
     
    Coroutine _spawnCoroutine;

    void Awake()
    {
        // Disabling the component stops Update, so nothing spawns outside endless battles.
        if (MainManager.Instance.battleType != MainManager.BattleType.Endless)
        {
            this.enabled = false;
            return;
        }

        _deployTimer = 0;
        _enemyCounter = 0;

        _currentLevel = (int)MainManager.Instance.level;
        _startOrcExpCounter = GetEstimatedNumOrcsCumulative(_currentLevel - 1);
        // The difference of cumulative sums equals GetEstimatedNumOrcs at the current level. If
        // levels 1 to 3 estimate 6, 8 and 10, level 3 gives 24 minus 14, which is 10. Level 0 or
        // below gives 0.
        _orcsForNextBattle = GetEstimatedNumOrcsCumulative(_currentLevel) - GetEstimatedNumOrcsCumulative(_currentLevel - 1);
        _minEnemiesAlive = Mathf.Max(1, _orcsForNextBattle / 4);
        // The rune stat is a percentage: a value of 50 turns 0.02 into 0.03.
        _chieftainSpawnChance = CHIEFTAIN_SPAWN_CHANCE_BASE * (1f + RuneCircleManager.Instance.GetOutOfCombatStats()[OutOfCombatStat.chieftainChanceIncrease]/100f);
        _championSpawnChance = CHAMPION_SPAWN_CHANCE_BASE * (1f + RuneCircleManager.Instance.GetOutOfCombatStats()[OutOfCombatStat.chieftainChanceIncrease]/100f);
    }

    // for the ui
    public int GetCurrentLevel()
    {
        return _currentLevel;
    }

    public int GetOrcsForNextBattle()
    {
        // Update levels up only when exp exceeds the threshold, so the first level is reached at
        // threshold plus one.
        return _orcsForNextBattle + 1; // Make first one generous!
    }

    public int GetExpSinceLastLevel()
    {
        return (int)enemyManager.totalExp - _expCounter;
    }

    void Update()
    {
        int expSinceLvl = GetExpSinceLastLevel();
        // Strictly greater: a threshold of 10 triggers at 11 exp since the last level.
        if (_checkLevelUp && expSinceLvl > _orcsForNextBattle)
        {
            if (_spawnCoroutine != null)
            {
                // A stopped coroutine never reaches its final line, so the flag is reset here.
                // Otherwise no further wave could start.
                StopCoroutine(_spawnCoroutine);
                _spawningEnemies = false;
            }

            // Cleared so this block does not repeat every frame while a manual level increase is
            // pending.
            _checkLevelUp = false;

            if (BattleManager.Instance.IsAutoprogressionOn())
            {
                IncreaseLevel();
            }
            else
            {
                BattleManager.Instance.IndicateBattleCanIncrease();
            }
        }

        // Because the flag was reset above, a new wave can begin in the same frame as a level-up.
        // After an automatic increase, that wave already uses the new level.
        if ((_deployTimer < Time.time) || (enemyManager.GetNumMembersAlive() <= _minEnemiesAlive))
        {
            if (!_spawningEnemies) 
            {
                // The delay grows by a quarter second per level, capped at 55 extra. Level 20
                // gives 10 seconds, and level 220 onward gives 60 seconds.
                _deployTimer = Time.time + 5f + Mathf.Min(_currentLevel * 0.25f, 55f);
                _spawnCoroutine = StartCoroutine(SpawnEnemiesCoroutine());
            }
        }
    }

    public void CheckLevelUp()
    {
        _checkLevelUp = true;
    }

    /// <summary>
    /// The order matters. The exp snapshot is taken after the new threshold is set, so exp since
    /// the last level restarts at zero for the new target, and re-arming comes last. The last elite
    /// and troll levels are not reset, so the new level can still get its own special group.
    /// </summary>
    public void IncreaseLevel()
    {
        _currentLevel += 1;

        // Reset one time use items
        playerManager.ResetOneTimeUseItems();

        _orcsForNextBattle = GetEstimatedNumOrcsCumulative(_currentLevel) - GetEstimatedNumOrcsCumulative(_currentLevel - 1);
        _minEnemiesAlive = Mathf.Max(1, _orcsForNextBattle / 4);

        _expCounter = (int)enemyManager.totalExp;

        CheckLevelUp();

    }

    int GetEstimatedNumOrcsCumulative(int lvl)
    {
        // Sums the estimates for levels 1 through lvl. Any lvl of 0 or less returns 0.
        int estNumOrcs = 0;
        for (int i = 0; i < lvl; i++)
        {
            estNumOrcs += GetEstimatedNumOrcs(i + 1);
        }
        return estNumOrcs;
    }

    int GetEstimatedNumOrcs(int lvl)
    {
        int uniqueEnemyNum = EnemyDatabase.Instance.GetNumUniqueEnemies(lvl).Item2;
        int squadEnemyNum = EnemyDatabase.Instance.GetMaxSquadNum(lvl).Item2;
        // Item2 of both tuples multiplied together. For example, 4 and 3 estimate 12 orcs.
        return uniqueEnemyNum * squadEnemyNum;
    }

    bool CanSpawnNewEnemy()
    {
        return enemyManager.GetNumMembersAlive() <= MAX_ENEMY_NUMBER;
    }

    IEnumerator SpawnEnemiesCoroutine()
    {
        // Reset only when the coroutine completes normally, or by Update when it stops the wave.
        _spawningEnemies = true;

        int numSpawns;
        Dwarf spawnDwarf;

        int eliteLevel = MainManager.Instance.GetEliteLevel(_currentLevel);

        // First trolls
        int orcSquadNum;
        // Trolls come only when no raid is available, the level is a multiple of 50 and this level
        // has not had them yet. Because this is checked before the elite branch, the elite branch
        // is skipped whenever this one runs.
        if (MainManager.Instance.GetAvailableRaid() < 0 && (_currentLevel % 50 == 0) && (_currentLevel > _lastTrollLevel))
        {
            _lastTrollLevel = _currentLevel;

            int trollAmount = 0;
            int trollScaleLevel = 100;
            if (_currentLevel >= 350)
            {
                // Below level 350 trollAmount stays 0, so this branch spawns no trolls but still
                // takes the place of the elite group for that level. Level 350 gives 1 troll
                // scaled at 250, 450 gives 2, and 550 gives 3.
                trollAmount = Mathf.CeilToInt((_currentLevel - 349) / 100f);
                trollScaleLevel = _currentLevel - 100;
            }
            
            for (int i = 0; i < trollAmount; i++)
            {
                // The integer overload excludes 3, so each of the three troll kinds has a
                // one-in-three chance and default is not reached.
                int orders = UnityEngine.Random.Range(0, 3);
                switch (orders)
                {
                    case 2:
                        spawnDwarf = EnemyDatabase.Instance.GetForestTroll(trollScaleLevel);
                        break;
                    case 1:
                        spawnDwarf = EnemyDatabase.Instance.GetMountainTroll(trollScaleLevel);
                        break;
                    case 0:
                    default:
                        spawnDwarf = EnemyDatabase.Instance.GetCaveTroll(trollScaleLevel);
                        break;
                }

                SpawnTroll(spawnDwarf);

                // Only spawn when enemy counter allows (for QoL reasons ie. themer menu)
                do
                {
                    // Each spawn waits at least 0.05 seconds, then keeps waiting while more than
                    // MAX_ENEMY_NUMBER are alive.
                    yield return new WaitForSeconds(WAIT_BETWEEN_SPAWNS);
                } while (!CanSpawnNewEnemy());
            }
        }
        else if (eliteLevel > 0 && _currentLevel > _lastEliteLevel)
        {
            _lastEliteLevel = _currentLevel;

            // Elite orcs
            orcSquadNum = EnemyDatabase.Instance.GetMaxSquadNum(_currentLevel, eliteLevel, 100).Item1;
            numSpawns = 0;
            while (numSpawns < orcSquadNum)
            {
                spawnDwarf = EnemyDatabase.Instance.GetEliteOrcForLevel(_currentLevel);
                SpawnOrc(spawnDwarf);

                // Only spawn when enemy counter allows (for QoL reasons ie. themer menu)
                do
                {
                    yield return new WaitForSeconds(WAIT_BETWEEN_SPAWNS);
                } while (!CanSpawnNewEnemy());
                numSpawns += 1;
            }

            // Elite orcs
            if (_currentLevel >= 100)
            {
                // From level 100 on, there is a second elite group. Multiples of 20 (120, 140) get
                // reapers, and levels 10 past them (110, 130) get warlocks.
                orcSquadNum = EnemyDatabase.Instance.GetMaxSquadNum(_currentLevel, eliteLevel, 101).Item1;
                if (_currentLevel % 20 == 0)
                {
                    for (int i = 0; i < orcSquadNum; i++)
                    {
                        spawnDwarf = EnemyDatabase.Instance.GetEliteOrcReaperForLevel(_currentLevel);
                        SpawnOrc(spawnDwarf);

                        // Only spawn when enemy counter allows (for QoL reasons ie. themer menu)
                        do
                        {
                            yield return new WaitForSeconds(WAIT_BETWEEN_SPAWNS);
                        } while (!CanSpawnNewEnemy());
                    }
                }
                else if ((_currentLevel + 10) % 20 == 0) 
                {
                    for (int i = 0; i < orcSquadNum; i++)
                    {
                        spawnDwarf = EnemyDatabase.Instance.GetEliteOrcWarlockForLevel(_currentLevel);
                        SpawnOrc(spawnDwarf);

                        // Only spawn when enemy counter allows (for QoL reasons ie. themer menu)
                        do
                        {
                            yield return new WaitForSeconds(WAIT_BETWEEN_SPAWNS);
                        } while (!CanSpawnNewEnemy());
                    }
                }
            }
        }

        // The regular wave always follows any special group, sized by the level estimate and
        // capped at 99.
        orcSquadNum = Mathf.Min(MAX_ENEMY_NUMBER, GetEstimatedNumOrcs(_currentLevel));
        numSpawns = 0;
        while (numSpawns < orcSquadNum)
        {
            float spawnRoll = UnityEngine.Random.Range(0f, 1f);
            // One roll decides both tiers. Above level 15, a roll under the chieftain chance gives
            // a rare orc, unless a champion is chosen and the roll is also under the champion
            // chance. With the base values, a roll of 0.0005 gives a champion and 0.01 gives a
            // rare orc.
            if (spawnRoll < _chieftainSpawnChance && (_currentLevel > 15))
            {
                if (MainManager.Instance.championChosen && (spawnRoll < _championSpawnChance))
                {
                    // Using Array.GetValues method
                    Array values = Enum.GetValues(typeof(EnemyDatabase.ChampionOrc));
                    // Range with integers excludes the upper bound, so every enum value can be
                    // picked.
                    int randIdx = UnityEngine.Random.Range(0, values.Length);
                    EnemyDatabase.ChampionOrc randomBar = (EnemyDatabase.ChampionOrc)values.GetValue(randIdx);
                    spawnDwarf = EnemyDatabase.Instance.GetChampionOrcForLevel(_currentLevel, randomBar);
                }
                else
                {
                    spawnDwarf = EnemyDatabase.Instance.GetRandomRareOrcForLevelAndBiome(_currentLevel, MainManager.Instance.GetBiome());
                }
            }
            else
            {
                spawnDwarf = EnemyDatabase.Instance.GetRandomOrcForLevel(
                    _currentLevel, 
                    MainManager.Instance.GetBiome(), 
                    new List<int>(), 
                    new List<int>()
                );
            }

            SpawnOrc(spawnDwarf);

            // Only spawn when enemy counter allows (for QoL reasons ie. themer menu)
            do
            {
                yield return new WaitForSeconds(WAIT_BETWEEN_SPAWNS);
            } while (!CanSpawnNewEnemy());
            numSpawns += 1;
        }
        _spawningEnemies = false;
    }

    void SpawnOrc(Dwarf orcData)
    {
        // Without a frontline nothing is spawned and _enemyCounter is unchanged, although the
        // calling wave still counts the attempt.
        DwarfCombat playerFront = playerManager.FindFrontline();
        if (playerFront == null)
        {
            return;
        }

        // _enemyCounter 0 gives layer 1, 49 gives 50, and 50 wraps back to 1. The ground Y then
        // runs from -0.532 to -0.63.
        int sortingLayer = _enemyCounter % 50 + 1;
        float sortingLayerCount = 50f;

        float groundY = -0.53f - 0.1f * sortingLayer / sortingLayerCount;
        // Orcs appear 10 to 20 units ahead of the player frontline.
        var spawnPos = new Vector2(10.0f + UnityEngine.Random.Range(0.0f, 10.0f) + playerFront.transform.position.x, groundY);

        var Orc = Instantiate(orcPrefab, spawnPos, Quaternion.identity);
        Orc.transform.parent = transform;

        // Past x 100, Weight is scaled by 1 + x/1000 and truncated. At x 250 a Weight of 100
        // becomes 125.
        if (spawnPos.x > 100f)
        {
            // spawn hp weight multiplier
            float spawnMultiplier = 1f + spawnPos.x / 1000f;
            orcData.stats[MainStat.Weight] = (int)(orcData.stats[MainStat.Weight] * spawnMultiplier);
        }

        var dwarfStats = Orc.GetComponent<DwarfStats>();
        dwarfStats.SetFromData(orcData, false);
        dwarfStats.setGround(groundY);

        var dwarfOutfitter = Orc.GetComponent<DwarfOutfitter>();
        dwarfOutfitter.SetDrawingLayer(sortingLayer);
        dwarfOutfitter.CreateDwarfFromData(orcData);

        _enemyCounter += 1;
        enemyManager.IncreaseMemberTotalCount(1);

        var dwarfCombat = Orc.GetComponent<DwarfCombat>();
        StartCoroutine(CreateDPSBarDelayed(dwarfStats, orcData, dwarfCombat));
    }

    void SpawnTroll(Dwarf trollData)
    {
        DwarfCombat playerFront = playerManager.FindFrontline();
        if (playerFront == null)
        {
            return;
        }

        // Layer cycling is shared with orcs through _enemyCounter.
        int sortingLayer = _enemyCounter % 50 + 1;
        float sortingLayerCount = 50f;

        // The depth offset is multiplied by the troll's Position, so a Position of 0 puts the
        // troll at -0.2 whatever its layer. Trolls appear 20 to 30 units ahead of the frontline.
        float groundY = -0.2f - 0.1f * trollData.Position * sortingLayer / sortingLayerCount;
        var spawnPos = new Vector2(20.0f + UnityEngine.Random.Range(0.0f, 10.0f) + playerFront.transform.position.x, groundY);

        var Troll = Instantiate(trollPrefab, spawnPos, Quaternion.identity);
        Troll.transform.parent = transform;

        var dwarfStats = Troll.GetComponent<DwarfStats>();
        dwarfStats.SetFromData(trollData, false);
        dwarfStats.setGround(groundY);

        var dwarfOutfitter = Troll.GetComponent<TrollOutfitter>();
        dwarfOutfitter.SetDrawingLayer(sortingLayer);
        dwarfOutfitter.CreateTrollFromData(trollData);

        _enemyCounter += 1;
        enemyManager.IncreaseMemberTotalCount(1);

        var dwarfCombat = Troll.GetComponent<DwarfCombat>();
        StartCoroutine(CreateDPSBarDelayed(dwarfStats, trollData, dwarfCombat));
    }

    /// <summary>
    /// Orcs and trolls both get the orc-style DPS bar.
    /// </summary>
    IEnumerator CreateDPSBarDelayed(DwarfStats stats, Dwarf dwarfData, DwarfCombat dwarfCombat)
    {
        yield return new WaitForSeconds(0.1f);
        dpsMeter.CreateDPSBarOrc(stats, dwarfData, dwarfCombat);
    }
}
