using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The boss of one raid on its boss card: its picture, name, raid modifiers and reward. The card
/// of the available raid shows everything, later raids only the boss's shadow. Hovering the boss
/// shows it in the enemy tooltip; starting the raid puts its squad into MainManager, the boss
/// carrying the reward, and opens the battle.
/// </summary>
public class BossInfo : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public RaidTitle raidTitle;
    public MainManager.Biome bossBiome;
    public Image bossImage;
    public TMP_Text nameText;
    // The raid modifiers and the reward, hidden while the boss is a shadow.
    public GameObject infoObject;
    public RewardPreview rewardPreview;

    [HideInInspector] public TooltipEnemy tooltip;

    private static Color SHADOW_COLOR = Color.black;

    public void ShowAllInfo()
    {
        bossImage.color = Color.white;
        nameText.text = LocalizationManager.Instance.GetLocalizedString("Raid", raidTitle.ToString());
        infoObject.SetActive(true);
    }

    public void ShowShadow()
    {
        bossImage.color = SHADOW_COLOR;
        nameText.text = "?";
        infoObject.SetActive(false);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        tooltip.GenerateTooltip(GetSquad()[0]);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        tooltip.gameObject.SetActive(false);
    }

    private List<Dwarf> GetSquad()
    {
        return EnemyDatabase.Instance.GetRaidEnemies(raidTitle, MainManager.Instance.level);
    }

    public void StartBattle()
    {
        MainManager mainManager = MainManager.Instance;
        mainManager.ClearAllEnemies();
        List<Dwarf> squad = GetSquad();
        squad[0].lootItem = ArtifactDatabase.Instance.GetArtifact(rewardPreview.rewardItemTitle);
        foreach (Dwarf enemy in squad)
        {
            switch (enemy.race)
            {
                case Race.Troll:
                    mainManager.enemyTrolls.Add(enemy);
                    mainManager.battleType = MainManager.BattleType.RaidTroll;
                    break;
                case Race.Spider:
                    mainManager.enemySpiders.Add(enemy);
                    mainManager.battleType = MainManager.BattleType.RaidSpider;
                    break;
                case Race.Dragon:
                    mainManager.enemyDragons.Add(enemy);
                    mainManager.battleType = MainManager.BattleType.RaidDragon;
                    break;
                case Race.Demon:
                    mainManager.enemyDemons.Add(enemy);
                    mainManager.battleType = MainManager.BattleType.RaidDemon;
                    break;
            }
        }
        SceneManager.LoadScene(SceneControlManager.BATTLE_ID);
    }
}
