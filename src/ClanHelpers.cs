using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Clan formations: the bonuses dwarves standing in a formation share in battle.
/// </summary>
public static class ClanHelpers
{
    public enum Formation
    {
        Bannerlords,
        BloodHunters,
        BludgeonCompany,
        DarkPact,
        HolyAlliance,
        Icebreakers,
        OrderOfFrost,
        Rangers,
        RidersOnTheStorm,
        SoldiersOfHeaven,
        SquiresOfFires,
        Wizardry
    }

    // The formation's number at level 1 and what each further level adds. What the number means
    // is up to the formation: extra fear stacks (DarkPact), a chance (Wizardry), a fraction of
    // damage (SquiresOfFires, Icebreakers, HolyAlliance's fracture), a factor (RidersOnTheStorm),
    // or a multiplier per 5% missing health (BludgeonCompany). The others do not scale.
    private static readonly Dictionary<Formation, float[]> Scaling = new Dictionary<Formation, float[]>
    {
        { Formation.Bannerlords, new[] { 1f, 0f } },
        { Formation.BloodHunters, new[] { 1f, 0f } },
        { Formation.BludgeonCompany, new[] { 0.01f, 0.005f } },
        { Formation.DarkPact, new[] { 1f, 0.5f } },
        { Formation.HolyAlliance, new[] { 0.1f, 0.05f } },
        { Formation.Icebreakers, new[] { 0.25f, 0.1f } },
        { Formation.OrderOfFrost, new[] { 1f, 0f } },
        { Formation.Rangers, new[] { 1f, 0f } },
        { Formation.RidersOnTheStorm, new[] { 0.5f, 0.25f } },
        { Formation.SoldiersOfHeaven, new[] { 1f, 0f } },
        { Formation.SquiresOfFires, new[] { 0.2f, 0.1f } },
        { Formation.Wizardry, new[] { 0.1f, 0.05f } }
    };

    public static float GetScalingNumberForFormation(Formation formation, int level)
    {
        float[] scaling = Scaling[formation];
        return scaling[0] + scaling[1] * Mathf.Max(0, level - 1);
    }
}
