using TMPro;
using UnityEngine;

/// <summary>
/// The skill tree of the skills hall: shows the clan's gems and free skill points, prices the next
/// point and the reset, and returns the invested points on a reset. Each point bought costs more
/// than the one before.
/// </summary>
public class SkillTree : MonoBehaviour
{
    private const int SKILL_POINT_BASE_COST = 10;
    private const int SKILL_POINT_COST_INCREASE = 5;
    private const int RESET_COST_PER_POINT = 2;

    public static SkillTree Instance;

    public TMP_Text gemsText;
    public TMP_Text skillPointsText;

    private void Awake()
    {
        Instance = this;
    }

    private void Update()
    {
        gemsText.text = SkillTreeManager.Instance.gems.ToString();
        skillPointsText.text = SkillTreeManager.Instance.availableSkillPoints.ToString();
    }

    public void SaveSkillTree()
    {
        SaveDataManager.Instance.SaveGlobalData();
    }

    /// <summary>
    /// Example: with 3 points bought so far the next one costs 10 + 5 * 3 = 25 gems.
    /// </summary>
    public int GetNextSkillPointCost()
    {
        int pointsOwned = SkillTreeManager.Instance.availableSkillPoints + SkillTreeManager.Instance.investedSkillPoints;
        return SKILL_POINT_BASE_COST + SKILL_POINT_COST_INCREASE * pointsOwned;
    }

    public int GetResetCost()
    {
        return RESET_COST_PER_POINT * SkillTreeManager.Instance.investedSkillPoints;
    }

    public void Reset()
    {
        SkillTreeManager.Instance.availableSkillPoints += SkillTreeManager.Instance.investedSkillPoints;
        SkillTreeManager.Instance.investedSkillPoints = 0;
    }
}
