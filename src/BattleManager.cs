using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Runs one battle: it knows both teams, keeps the battle clock, the loot that drops and the
/// announcements, and when a team is defeated it stores the results in MainManager and opens the
/// result scene. In endless battles it also lets the level go up, on its own or on the player's
/// word.
/// </summary>
public class BattleManager : MonoBehaviour
{
    public static BattleManager Instance;

    public GameObject announcementPrefab;
    public DeployEternal deployEternal;
    // Shown in endless battles when the next level is ready and autoprogression is off.
    public GameObject battleIncreaseButton;

    [SerializeField] private bool _autoprogression = true;

    private TeamManager _playerManager;
    private TeamManager _enemyManager;

    private float _battleStartTime;
    private float _battleEndTime;
    private bool _isClockRunning;
    private bool _battleOver;

    private float _frontlineEnemy;
    private BattleAnnouncement _currentAnnouncement;
    private Coroutine _bulletTimeRoutine;
    private List<Item> _loot = new List<Item>();

    private static float BULLET_TIME_DURATION = 1f;
    private static float MYTHRIL_DROP_CHANCE = 0.05f;

    private void Awake()
    {
        Instance = this;
        Time.timeScale = 1f;
        _battleStartTime = Time.time;
        _isClockRunning = true;
        // Mythril dropped in this battle is counted from zero.
        MainManager.Instance.ResetMythrilLoot();
    }

    private void Update()
    {
        // The enemy frontline is looked up once a frame; while no enemy stands, the last one is kept.
        if (_enemyManager != null)
        {
            DwarfCombat frontline = _enemyManager.FindFrontline(false);
            if (frontline != null)
            {
                _frontlineEnemy = frontline.transform.position.x;
            }
        }
    }

    public void SetManager(TeamManager teamManager, bool isPlayer)
    {
        if (isPlayer)
        {
            _playerManager = teamManager;
        }
        else
        {
            _enemyManager = teamManager;
        }
    }

    public TeamManager GetTeamManagerOpponent(bool isPlayer)
    {
        return isPlayer ? _enemyManager : _playerManager;
    }

    public bool IsRaid()
    {
        return MainManager.Instance.IsRaid();
    }

    public float GetBattleDuration()
    {
        if (_isClockRunning)
        {
            return Time.time - _battleStartTime;
        }
        return _battleEndTime - _battleStartTime;
    }

    public float GetFrontlineEnemy()
    {
        return _frontlineEnemy;
    }

    /// <summary>
    /// The last enemy fell. The clock stops here; the enemy team reports its defeat once the game
    /// over delay has passed.
    /// </summary>
    public void Victory()
    {
        StopClock();
    }

    /// <summary>
    /// Reported every frame by the defeated team once its game over delay has passed; only the
    /// first report ends the battle.
    /// </summary>
    public void SetDefeated(bool isPlayer)
    {
        if (_battleOver)
        {
            return;
        }
        _battleOver = true;
        StopClock();
        EndBattle(!isPlayer);
    }

    private void StopClock()
    {
        if (_isClockRunning)
        {
            _battleEndTime = Time.time;
            _isClockRunning = false;
        }
    }

    /// <summary>
    /// Stores the results and opens the result scene. Victories in regular battles and raids, and
    /// every endless battle, pay the enemies' bounty as gold and give experience and progress; a
    /// brawl and a lost battle give none. Rune circle bonuses raise the gold and experience.
    /// </summary>
    private void EndBattle(bool playerWon)
    {
        if (_bulletTimeRoutine != null)
        {
            StopCoroutine(_bulletTimeRoutine);
        }
        Time.timeScale = 1f;

        MainManager mainManager = MainManager.Instance;
        Dictionary<OutOfCombatStat, float> outOfCombatStats = RuneCircleManager.Instance.GetOutOfCombatStats();
        mainManager.lastBattleTime = GetBattleDuration();
        mainManager.IndicateBattleOver();

        int exp = 0;
        bool isEndless = mainManager.battleType == MainManager.BattleType.Endless;
        if (isEndless || (playerWon && mainManager.battleType != MainManager.BattleType.Brawl))
        {
            if (isEndless)
            {
                exp = (int)_enemyManager.totalExp;
                mainManager.levelIncreaseFromEndless = deployEternal.GetCurrentLevel() - mainManager.level;
                mainManager.IncreaseLevel();
            }
            else
            {
                exp = mainManager.GetNextBattleExp();
                if (mainManager.IsRaid())
                {
                    mainManager.IncreaseRaidLevel();
                }
                else
                {
                    mainManager.levelIncreaseFromEndless = -1;
                    mainManager.IncreaseLevel();
                }
            }
            exp = Mathf.CeilToInt(exp * (1f + outOfCombatStats[OutOfCombatStat.battleExpGained] / 100f));
            mainManager.AddGold(_enemyManager.totalBounty * (1f + outOfCombatStats[OutOfCombatStat.battleGoldGained] / 100f));
        }

        // The experience must be set first: SetBattleStats copies it into the totals.
        mainManager.SetLastBattleExp(exp);
        mainManager.SetBattleStats(_playerManager.GetBattleStats(), _playerManager.GetBattleDeaths());
        mainManager.SetLoot(_loot);

        SceneManager.LoadScene(SceneControlManager.RESULT_ID);
    }

    /// <summary>
    /// Shows a message over the battle. A message still on screen is replaced unless it has a higher
    /// priority, in which case the new one is dropped.
    /// </summary>
    public void DisplayAnnouncement(string text, Color color, int priority)
    {
        if (_currentAnnouncement != null)
        {
            if (_currentAnnouncement.priority > priority)
            {
                return;
            }
            Destroy(_currentAnnouncement.gameObject);
        }
        _currentAnnouncement = Instantiate(announcementPrefab).GetComponent<BattleAnnouncement>();
        _currentAnnouncement.priority = priority;
        _currentAnnouncement.SetupAnnouncement(text, color);
    }

    /// <summary>
    /// Slows the game to the given time scale for a second of real time.
    /// </summary>
    public void BulletTime(float timeScale)
    {
        if (_bulletTimeRoutine != null)
        {
            StopCoroutine(_bulletTimeRoutine);
        }
        _bulletTimeRoutine = StartCoroutine(BulletTimeRoutine(timeScale));
    }

    private IEnumerator BulletTimeRoutine(float timeScale)
    {
        Time.timeScale = timeScale;
        yield return new WaitForSecondsRealtime(BULLET_TIME_DURATION);
        Time.timeScale = 1f;
        _bulletTimeRoutine = null;
    }

    /// <summary>
    /// The loot item the fallen enemy carried, taken into the battle's loot; null when it carried
    /// none. Endless waves are made on the spot and carry no loot.
    /// </summary>
    public Item CheckEnemyForItem(DwarfStats dwarfStats)
    {
        if (MainManager.Instance.battleType == MainManager.BattleType.Endless)
        {
            return null;
        }
        Dwarf enemy = GetEnemyList(dwarfStats.race).Find(dwarf => dwarf.id == dwarfStats.id);
        if (enemy == null || enemy.lootItem == null)
        {
            return null;
        }
        _loot.Add(enemy.lootItem);
        return enemy.lootItem;
    }

    private List<Dwarf> GetEnemyList(Race race)
    {
        switch (race)
        {
            case Race.Troll:
                return MainManager.Instance.enemyTrolls;
            case Race.Spider:
                return MainManager.Instance.enemySpiders;
            case Race.Dragon:
                return MainManager.Instance.enemyDragons;
            case Race.Demon:
                return MainManager.Instance.enemyDemons;
            default:
                return MainManager.Instance.enemyOrcs;
        }
    }

    /// <summary>
    /// Whether a fallen enemy without an item drops mythril. The rune circle's battleMythrilGained
    /// percentage raises the chance.
    /// </summary>
    public bool HasMythrilDrop()
    {
        float chance = MYTHRIL_DROP_CHANCE * (1f + RuneCircleManager.Instance.GetOutOfCombatStats()[OutOfCombatStat.battleMythrilGained] / 100f);
        return Random.value < chance;
    }

    public bool IsAutoprogressionOn()
    {
        return _autoprogression;
    }

    public void IndicateBattleCanIncrease()
    {
        battleIncreaseButton.SetActive(true);
    }

    /// <summary>
    /// Wired to the battle increase button: the endless battle goes up one level.
    /// </summary>
    public void IncreaseBattle()
    {
        battleIncreaseButton.SetActive(false);
        deployEternal.IncreaseLevel();
    }
}
