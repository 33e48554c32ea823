/*
 * Holds two static lists of hint strings that carry inline color and size rich-text tags, one list
 * for beginners and one for intermediate players. No selection logic lives in this class, so
 * whoever shows a hint must index or sample these lists directly.
 */
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// A static holder with no instance state; both lists are built once, when the type is first used.
/// </summary>
public static class Hints
{
    /// <summary>
    /// Each intermediate entry ends with a smaller yellow credit tag after the hint text. The list
    /// is public and not readonly, so any code can add, remove or replace entries at runtime.
    /// </summary>
    public static List<string> intermediate_hints = new List<string>()
    {
        "<color=#40c4ffff>HINT:</color> Dwarves won't do much with recruit spears, get weapons before more dwarves. <size=75%><color=yellow>stonebeard7</size></color>",
        "<color=#40c4ffff>HINT:</color> If you want to add a hint to the game, join the Discord! <size=75%><color=yellow>runesmith42</size></color>",
        "<color=#40c4ffff>HINT:</color> Most weapons are available to buy, but some only drop from specific enemies. <size=75%><color=yellow>runesmith42</size></color>",
        "<color=#40c4ffff>HINT:</color> Retire an unneeded dwarf, he'll distribute his exp to the rest of the clan. <size=75%><color=yellow>GreyAnvil</size></color>",
        "<color=#40c4ffff>HINT:</color> All classes use Wisdom to charge their Ultimate abilities, not just casters. <size=75%><color=yellow>Tunnelfox</size></color>",
        "<color=#40c4ffff>HINT:</color> Switching the class of a Dwarf can be helpful in getting the desired stats you want for another class. <size=75%><color=yellow>Tunnelfox</size></color>",
        "<color=#40c4ffff>HINT:</color> If an artifact is UNIQUE then its effect doesn't stack. <size=75%><color=yellow>ironpebble</size></color>",
        "<color=#40c4ffff>HINT:</color> Elite orcs are strong and sly - to defeat them, weight in the front line is key. <size=75%><color=yellow>Cave Warden</size></color>",
        "<color=#40c4ffff>HINT:</color> Attack stats on staves are only for melee hits, not healing or spells. <size=75%><color=yellow>MugBearer</size></color>",
        "<color=#40c4ffff>HINT:</color> By default, your dwarf's class is Knight. Knights can wear a 1H weapon and a Shield! <size=75%><color=yellow>MugBearer</size></color>",
    };

    /// <summary>
    /// Beginner entries carry only the colored HINT prefix and no credit tag. Several texts quote
    /// gameplay numbers, such as 5% per arrow up to 30%, +1 stat per level and 3 minutes before
    /// healing stops. Nothing ties these strings to the rules they describe, so they must be edited
    /// by hand whenever those rules change.
    /// </summary>
    public static List<string> beginner_hints = new List<string>()
    {
        "<color=#40c4ffff>HINT:</color> The game autosaves after every battle.",
        "<color=#40c4ffff>HINT:</color> Press 'ESC' to access the Guide for more information.",
        "<color=#40c4ffff>HINT:</color> You can use 'R' to reroll and 'D' to open the inventory.",
        "<color=#40c4ffff>HINT:</color> You can rename your dwarves by clicking on their name in the character sheet (click the EXP button in the inventory).",
        "<color=#40c4ffff>HINT:</color> The profession/class of a dwarf is determined by his weapon.",
        "<color=#40c4ffff>HINT:</color> Every battle yields bounty (gold) and EXP (experience to gain levels).",
        "<color=#40c4ffff>HINT:</color> Dwarves gain +1 stat according to their profession on level up.",
        "<color=#40c4ffff>HINT:</color> The base stats of new recruit dwarves vary - choose them carefully.",
        "<color=#40c4ffff>HINT:</color> The number behind an ultimate reflects the amount of mana it requires to activate it.",
        "<color=#40c4ffff>HINT:</color> Arrows stuck in a character lower his movement speed by 5% (up to 30%).",
        "<color=#40c4ffff>HINT:</color> Melee knockback is influenced by STR, Magic knockback by INT and Arrow knockback by DEX.",
        "<color=#40c4ffff>HINT:</color> Thieves can wear two weapons - a (main-hand) and an (off-hand) dagger.",
        "<color=#40c4ffff>HINT:</color> All healing will stop after 3 minutes to prevent eternal stalemates.",
    };
}
