using UnityEngine;

/// <summary>
/// Holds the skill tree between its visits: the clan's gems and skill points, kept in the global
/// data so they outlive the clan.
/// </summary>
public class SkillTreeManager : MonoBehaviour
{
    public static SkillTreeManager Instance;

    [HideInInspector]
    public bool canReset;

    public int gems
    {
        get => SaveDataManager.Instance.globalData.gems;
        set => SaveDataManager.Instance.globalData.gems = value;
    }

    public int availableSkillPoints
    {
        get => SaveDataManager.Instance.globalData.availableSkillPoints;
        set => SaveDataManager.Instance.globalData.availableSkillPoints = value;
    }

    public int investedSkillPoints
    {
        get => SaveDataManager.Instance.globalData.investedSkillPoints;
        set => SaveDataManager.Instance.globalData.investedSkillPoints = value;
    }

    private void Awake()
    {
        if (Instance != null)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
        DontDestroyOnLoad(gameObject);
    }
}
