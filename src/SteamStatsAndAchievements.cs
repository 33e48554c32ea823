using Steamworks;

/// <summary>
/// Sends the stats and achievements to the Steam client as they change.
/// </summary>
public class SteamStatsAndAchievements : AchievementHandler
{
    public override void UpdateStat(string stat, int amount)
    {
        base.UpdateStat(stat, amount);
        SteamUserStats.SetStat(stat, _stats[stat]);
        SteamUserStats.StoreStats();
    }

    public override void UnlockAchievement(Achievement achievement)
    {
        base.UnlockAchievement(achievement);
        SteamUserStats.SetAchievement(achievement.ToString());
        SteamUserStats.StoreStats();
    }
}
