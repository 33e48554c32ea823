using System;

/// <summary>
/// A task for the clan: collect items or vanquish foes of a kind, hunt or bring in a wanted orc.
/// </summary>
[Serializable]
public class Quest
{
    public enum QuestType
    {
        Collect,
        Vanquish,
        Hunt,
        Wanted
    }

    public QuestType questType;
    public string target;
    public int requiredAmount = 1;
    public int progress;

    public bool IsComplete()
    {
        return progress >= requiredAmount;
    }
}
