using System;
using System.Collections.Generic;

/// <summary>
/// What all clans share: the unlocked halls and functions, achievement counters, local highscores,
/// the gems, the skill points and the runes.
/// </summary>
[Serializable]
public class GlobalData
{
    public List<string> unlockedHalls = new List<string>();
    public List<string> unlockedFunctionalities = new List<string>();
    public Dictionary<Achievement, int> achievementStats = new Dictionary<Achievement, int>();
    public Dictionary<int, int> highscores = new Dictionary<int, int>();
    public bool cheatDetected;
    public int gems;
    public int availableSkillPoints;
    public int investedSkillPoints;
    public List<Rune> runes = new List<Rune>();
}
