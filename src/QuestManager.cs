/*
 * One persistent instance holds the active quests, and TrackQuest adds an amount to each
 * unfinished quest of matching type and target. TrackHuntOrWantedQuest credits both Hunt and
 * Wanted quests for one name.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Counts the clan's progress on its active quests as items are collected and foes fall.
/// </summary>
public class QuestManager : MonoBehaviour
{
    public static QuestManager Instance;

    public List<Quest> activeQuests = new List<Quest>();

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

    public void TrackQuest(Quest.QuestType questType, string title, int amount = 1)
    {
        foreach (Quest quest in activeQuests)
        {
            // The last step can overshoot, e.g. 9 of 10 plus 3 gives 12; after that the quest
            // stops counting.
            if (quest.questType == questType && quest.target == title && !quest.IsComplete())
            {
                quest.progress += amount;
            }
        }
    }

    public void TrackHuntOrWantedQuest(string dwarfName)
    {
        TrackQuest(Quest.QuestType.Hunt, dwarfName);
        TrackQuest(Quest.QuestType.Wanted, dwarfName);
    }
}
