using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A rune of the rune circle. Its stats grow with the points invested in the slot it sits in;
/// placementPosition is that slot, or -1 while it lies in the inventory.
/// </summary>
[Serializable]
public class Rune
{
    public string title;
    public string spriteName;
    public int tier;
    public DamageType damageType;
    public Profession profession;
    public RuneType runeType;
    public RuneSubType runeSubType;
    public bool isUnique;
    public bool locked;
    public int placementPosition = -1;
    public Dictionary<string, float> stats = new Dictionary<string, float>();
    public Dictionary<string, float> statsPerPoint = new Dictionary<string, float>();

    public Sprite GetSprite()
    {
        return Resources.Load<Sprite>("Runes/" + spriteName);
    }

    public Dictionary<string, float> GetScaledStats(int points)
    {
        Dictionary<string, float> scaled = new Dictionary<string, float>();
        foreach (KeyValuePair<string, float> stat in stats)
        {
            statsPerPoint.TryGetValue(stat.Key, out float perPoint);
            scaled[stat.Key] = stat.Value + perPoint * points;
        }
        return scaled;
    }
}
