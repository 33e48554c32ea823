using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Static tables about dwarves: names (which are also their localisation keys), battle
/// announcement formats, short attribute names, the basic attacks and the forge recipes.
/// </summary>
public static class DwarfDatabase
{
    public const int BEGINNER_HINT_MAX = 10;
    public const int INTERMEDIATE_HINT_MAX = 10;

    public static List<string> DwarfNames = new List<string>
    {
        "Balin", "Bofur", "Bombur", "Borin", "Dain", "Dori", "Durin", "Dwalin", "Farin", "Fundin",
        "Gloin", "Groin", "Kili", "Fili", "Nain", "Nori", "Oin", "Ori", "Thrain", "Thror"
    };

    public static List<string> DwarfVeteranFirstNames = new List<string>
    {
        "Brokk", "Eitri", "Grimgar", "Harbard", "Ivaldi", "Modsognir", "Nordri", "Thorgrim", "Ulfgar", "Vestri"
    };

    public static List<string> DwarfVeteranFirstNamesFemale = new List<string>
    {
        "Brunhild", "Dagny", "Frida", "Gudrun", "Hilda", "Ingrid", "Sigrun", "Thora"
    };

    public static List<string> DwarfVeteranLastNames = new List<string>
    {
        "Anvilbreaker", "Axebeard", "Bronzefist", "Deepdelver", "Forgeheart", "Goldvein",
        "Ironfoot", "Oakenshield", "Stonehelm", "Thunderbrew"
    };

    // Indexed by the champion number: 0 wears the Umbra set, 1 the Dragon set, 2 the Sky set.
    public static List<string> DwarfChampionNames = new List<string>
    {
        "Umbra Champion",
        "Dragon Champion",
        "Sky Champion"
    };

    // {0} healer, {1} target, {2} health restored.
    public static List<string> HealingMessages = new List<string>
    {
        "{0} patches up {1} for {2} health!",
        "{0} pours a healing draught for {1}: +{2}!",
        "{1} feels better thanks to {0} (+{2})."
    };

    // {0} the dwarf saved by the prayer.
    public static List<string> LastPrayerMessages = new List<string>
    {
        "A last prayer keeps {0} standing!",
        "The ancestors answer for {0}!"
    };

    // {0} the sacrificing dwarf, {1} the one saved.
    public static List<string> SacrificeMessages = new List<string>
    {
        "{0} takes the blow for {1}!",
        "{0} sacrifices themselves to save {1}!"
    };

    // {0} the fallen dwarf.
    public static List<string> DwarfHasFallenMessages = new List<string>
    {
        "{0} has fallen!",
        "{0} will be remembered!",
        "{0} drinks in the halls of the ancestors now."
    };

    // {0} the killer, {1} the kill count.
    public static List<string> KillingSpreeMessages = new List<string>
    {
        "{0} is on a killing spree: {1} kills!",
        "{0} cannot be stopped: {1} kills!",
        "{1} kills for {0}!"
    };

    // The short names are localisation keys of "Classes and Stats". Every main attribute is listed,
    // so callers can enumerate the attributes through this table.
    public static Dictionary<MainStat, string> AttributesToShort = new Dictionary<MainStat, string>
    {
        { MainStat.Stamina, "STA" },
        { MainStat.Wisdom, "WIS" },
        { MainStat.Strength, "STR" },
        { MainStat.Intelligence, "INT" },
        { MainStat.Dexterity, "DEX" }
    };

    // Index into the icons_ui/debuff_symbols sheet; debuffs without an entry show no icon.
    public static Dictionary<StatusHandler.Debuff, int> DEBUFF_SPRITE_NUM = new Dictionary<StatusHandler.Debuff, int>
    {
        { StatusHandler.Debuff.Bleeding, 0 },
        { StatusHandler.Debuff.Burning, 1 },
        { StatusHandler.Debuff.Chilled, 2 },
        { StatusHandler.Debuff.Frozen, 3 },
        { StatusHandler.Debuff.Shocked, 4 },
        { StatusHandler.Debuff.Poisoned, 5 },
        { StatusHandler.Debuff.Feared, 6 },
        { StatusHandler.Debuff.Silenced, 7 },
        { StatusHandler.Debuff.Slowed, 8 },
        { StatusHandler.Debuff.Blinded, 9 },
        { StatusHandler.Debuff.Fractured, 10 },
        { StatusHandler.Debuff.Doom, 11 },
        { StatusHandler.Debuff.Pinned, 12 }
    };

    // Keyed by Dwarf.GetWeaponType(): [0] the attack's name, [1] the weapon kind whose auto attack
    // DwarfHelpers.CreateAutoAttackDetails describes. Both are localisation keys.
    public static Dictionary<BasicAttack, string[]> BasicAttackInfo = new Dictionary<BasicAttack, string[]>
    {
        { BasicAttack.Strike, new[] { "Strike", "Melee Weapon" } },
        { BasicAttack.Slash, new[] { "Slash", "Dagger" } },
        { BasicAttack.Cull, new[] { "Cull", "Scythe" } },
        { BasicAttack.Redemption, new[] { "Redemption", "Holy Weapon" } },
        { BasicAttack.Judge, new[] { "Judge", "Warhammer" } },
        { BasicAttack.Punch, new[] { "Punch", "Fists" } },
        { BasicAttack.Arrow, new[] { "Arrow", "Bow" } },
        { BasicAttack.Bolt, new[] { "Bolt", "Crossbow" } },
        { BasicAttack.Blast, new[] { "Blast", "Cannon" } },
        { BasicAttack.Rally, new[] { "Rally", "Banner" } },
        { BasicAttack.Fireball, new[] { "Fireball", "Fire Staff" } },
        { BasicAttack.Scorch, new[] { "Scorch", "Ember Staff" } },
        { BasicAttack.Thunder, new[] { "Thunder", "Thunder Staff" } },
        { BasicAttack.Frost, new[] { "Frost", "Ice Staff" } },
        { BasicAttack.Mend, new[] { "Mend", "Holy Staff" } },
        { BasicAttack.Corvus, new[] { "Corvus", "Dark Staff" } }
    };

    // A forged item and the (up to three) ingredients it needs: items or artifacts by title.
    public static Dictionary<string, List<string>> ForgeRecipeItems = new Dictionary<string, List<string>>
    {
        { "Dwarven Dual Axe", new List<string> { "Iron Axe", "Steel Axe", "Ring of Blood" } },
        { "Dwarven Helmet", new List<string> { "Iron Helmet", "Heart of Iron" } },
        { "Dwarven Cloak", new List<string> { "Leather Shoulders", "Trolltooth Necklace" } },
        { "Arkenstone", new List<string> { "Pickaxe", "Gold Ore", "Dice of Fate" } },
        { "Mythril Lode", new List<string> { "Pickaxe", "Tungsten Ore" } }
    };

    public static Dictionary<MainManager.Biome, Color> BiomeColors = new Dictionary<MainManager.Biome, Color>
    {
        { MainManager.Biome.Forest, new Color(0.36f, 0.70f, 0.29f) },
        { MainManager.Biome.MountainPass, new Color(0.62f, 0.58f, 0.52f) },
        { MainManager.Biome.Cave, new Color(0.55f, 0.40f, 0.75f) },
        { MainManager.Biome.Ruins, new Color(0.85f, 0.70f, 0.35f) },
        { MainManager.Biome.Glacier, new Color(0.55f, 0.85f, 0.95f) },
        { MainManager.Biome.Basic, new Color(0.85f, 0.85f, 0.85f) }
    };

    // TMP <mark=…> colours; the random entry stands for "any of the others".
    public static Dictionary<WyvernHatchlingColor, string> WyvernHatchlingColors = new Dictionary<WyvernHatchlingColor, string>
    {
        { WyvernHatchlingColor.random, "#ffffff80" },
        { WyvernHatchlingColor.green, "#4caf5080" },
        { WyvernHatchlingColor.blue, "#2196f380" },
        { WyvernHatchlingColor.red, "#f4433680" },
        { WyvernHatchlingColor.black, "#21212180" },
        { WyvernHatchlingColor.orange, "#ff980080" },
        { WyvernHatchlingColor.violet, "#9c27b080" }
    };
}
