/*
 * Totals stat changes by name in memory and logs each achievement only on its first unlock; both
 * methods are virtual.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the online stats counted this session and the achievements unlocked.
/// </summary>
public class AchievementHandler : MonoBehaviour
{
    protected readonly Dictionary<string, int> _stats = new Dictionary<string, int>();
    protected readonly HashSet<Achievement> _unlocked = new HashSet<Achievement>();

    public virtual void UpdateStat(string stat, int amount)
    {
        // A stat not yet counted starts from zero, because TryGetValue leaves current at its
        // default.
        _stats.TryGetValue(stat, out int current);
        _stats[stat] = current + amount;
    }

    public virtual void UnlockAchievement(Achievement achievement)
    {
        if (_unlocked.Add(achievement))
        {
            Debug.Log("Achievement unlocked: " + achievement);
        }
    }
}
