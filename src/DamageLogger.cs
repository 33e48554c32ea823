using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Remembers the damage a player unit took, so that its cause of death can be told: the hits of
/// its last seconds, summed by source.
/// </summary>
public class DamageLogger
{
    // Seconds before the last hit that count toward the cause of death.
    private static float DEATH_WINDOW = 5f;
    private static int MAX_ENTRIES = 100;
    private static List<string> SOURCE_TABLES = new List<string> { "Artifacts", "Classes and Stats", "Runes", "Battle Results", "Ultimates and Passives", "Items" };

    private List<DamageLogContainer> _log = new List<DamageLogContainer>();

    public void LogDamage(DamageLogContainer entry)
    {
        _log.Add(entry);
        if (_log.Count > MAX_ENTRIES)
        {
            _log.RemoveAt(0);
        }
    }

    /// <summary>
    /// One line per source and damage type, the heaviest first, for example "Burning: 42 (Fire)".
    /// </summary>
    public string GenerateFormattedAndLocalizedLog()
    {
        if (_log.Count == 0)
        {
            return "";
        }
        float lastHit = _log[_log.Count - 1].timestamp;
        var sums = _log.Where(entry => entry.timestamp >= lastHit - DEATH_WINDOW)
            .GroupBy(entry => (entry.damageSource, entry.damageType))
            .Select(group => (group.Key.damageSource, group.Key.damageType, amount: group.Sum(entry => entry.damageAmount)))
            .OrderByDescending(sum => sum.amount);

        List<string> lines = new List<string>();
        foreach (var sum in sums)
        {
            string source = LocalizationManager.Instance.SearchLocalizedString(sum.damageSource, SOURCE_TABLES);
            if (source == "other")
            {
                source = sum.damageSource;
            }
            string damageType = LocalizationManager.Instance.GetLocalizedString("Classes and Stats", sum.damageType);
            lines.Add(source + ": " + sum.amount + " (" + damageType + ")");
        }
        return string.Join("\n", lines);
    }
}
