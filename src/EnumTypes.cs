/*
 * Gathers the game's shared enums, a table of constant id strings, a leaderboard row struct and
 * small interfaces in the global namespace, so any script can name them without a using directive.
 * None of these types holds behaviour: the enums fix names and numbers, GPGSIds fixes strings, and
 * the interfaces only declare the calls that implementing classes must provide. Most enums take
 * implicit values from 0 in declaration order, so inserting or reordering a member renumbers every
 * member after it; EDirection is the exception, with explicit powers of two.
 */
using UnityEngine;

/// <summary>
/// TouchType starts at None (0), and the trailing comma after Drag adds no member, so Drag is 8.
/// </summary>
public enum TouchType {None, Swipe, ShortPress, LongPress, DoubleTap, DoubleShortTap, Ui, Pinch, Drag, };
/// <summary>
/// TouchTarget has the single member Default, value 0, which is also what a zero-initialised field
/// of this type holds.
/// </summary>
public enum TouchTarget { Default }
/// <summary>
/// EDirection is a bit-flag set in which each direction owns one bit, so directions combine with
/// OR: Right | Up = 1 | 4 = 5, and HasFlag(EDirection.Up) on 5 is true. No member is 0, so an empty
/// set has no name and prints as 0.
/// </summary>
[System.Serializable]
[System.Flags]
public enum EDirection { Right=1, Left=2, Up=4, Down=8 };

/// <summary>
/// All sits at 0 ahead of the real professions, so a default Profession reads as All; Knight is 1
/// and Beastmaster is 13.
/// </summary>
public enum Profession { All, Knight, Priest, Warrior, Mage, Thief, Archer, Supporter, Paladin, Warpriest, Reaper, Warlock, Cannoneer, Beastmaster };

/// <summary>
/// Unknown is 0, so an unset EPlatform is Unknown rather than any real platform.
/// </summary>
public enum EPlatform { Unknown, Windows, Mac, Linux, Switch, Android, Ios }; //the Enum list of possible platforms.

/// <summary>
/// Values run without gaps from 0 (ACH_KILLS_ORCS_10) to 57 (ACH_ARKENSTONE), and each tiered
/// family occupies consecutive numbers: the five orc-kill tiers are 0 to 4, and ACH_FORGE_GOOD
/// starts the next group at 5. Appending a member keeps earlier numbers stable, while inserting one
/// mid-list shifts every later number.
/// </summary>
public enum Achievement : int
{
	ACH_KILLS_ORCS_10,
	ACH_KILLS_ORCS_100,
	ACH_KILLS_ORCS_500,
	ACH_KILLS_ORCS_1000,
	ACH_KILLS_ORCS_10000,
	ACH_FORGE_GOOD,
	ACH_FORGE_RARE,
	ACH_FORGE_EPIC,
	ACH_FORGE_LEGENDARY,
	ACH_FORGE_MYTHIC,
	ACH_SHOP_TIER_2,
	ACH_SHOP_TIER_5,
	ACH_SHOP_TIER_10,
	ACH_SHOP_TIER_15,
	ACH_SHOP_TIER_20,
	ACH_BATTLES_WON_10,
	ACH_BATTLES_WON_50,
	ACH_BATTLES_WON_100,
	ACH_BATTLES_WON_500,
	ACH_BATTLES_WON_1000,
	ACH_LOOT_5,
	ACH_LOOT_20,
	ACH_LOOT_100,
	ACH_LOOT_500,
	ACH_LOOT_1000,
	ACH_DEATHS_DWARVES_1,
	ACH_DEATHS_DWARVES_10,
	ACH_DEATHS_DWARVES_50,
	ACH_DEATHS_DWARVES_100,
	ACH_DEATHS_DWARVES_500,
	ACH_ELITE_DWARVES,
    /// <summary>
    /// The members from here on are not in five-step groups; ACH_BASIC_DRAGON_SLAYERS is 31.
    /// </summary>
    ACH_BASIC_DRAGON_SLAYERS,
    ACH_ROGUELIKE,
    ACH_WARRIORS_NOT_TRADERS,
    ACH_ONE_TRICK_PONY,
    /// <summary>
    /// ACH_VICTORIOUS_I to _V are 35 to 39, and ACH_HARD_TRAINING_I to _V below are 48 to 52.
    /// </summary>
    ACH_VICTORIOUS_I,
    ACH_VICTORIOUS_II,
    ACH_VICTORIOUS_III,
    ACH_VICTORIOUS_IV,
    ACH_VICTORIOUS_V,
    ACH_TROLLS_CLEAR,
    ACH_DRAGONS_CLEAR,
    ACH_NO_SHOPPING,
    ACH_RUNEMASTER,
    ACH_JACKPOT,
    ACH_PACIFIST,
    ACH_NURSING_HOME,
    ACH_GROWTH,
    ACH_HARD_TRAINING_I,
    ACH_HARD_TRAINING_II,
    ACH_HARD_TRAINING_III, 
    ACH_HARD_TRAINING_IV,
    ACH_HARD_TRAINING_V,
    ACH_TREASURE_HUNTER,
    ACH_CHAMPION,
    ACH_SPIDERS_CLEAR,
    ACH_FORGE_DEMON_CLEAR,
    ACH_ARKENSTONE
};

/// <summary>
/// Holds 65 const strings, 7 prefixed leaderboard_ and 58 prefixed achievement_, in no particular
/// order; each value is GPGS_ID_ followed by the constant's own name. Because they are const, the
/// compiler copies each value into every call site, so code in other assemblies keeps the old text
/// until it is rebuilt.
/// </summary>
public static class GPGSIds
{
	public const string achievement_grandmaster_trader = "GPGS_ID_achievement_grandmaster_trader";
	public const string achievement_grandmaster_orc_hunter = "GPGS_ID_achievement_grandmaster_orc_hunter";
	public const string achievement_i_hate_shopping = "GPGS_ID_achievement_i_hate_shopping";
	public const string leaderboard_glory = "GPGS_ID_leaderboard_glory";
	public const string achievement_champion_of_champions = "GPGS_ID_achievement_champion_of_champions";
	public const string achievement_we_are_warriors_not_traders = "GPGS_ID_achievement_we_are_warriors_not_traders";
	public const string achievement_for_the_forge = "GPGS_ID_achievement_for_the_forge";
	public const string achievement_treasure_hunter = "GPGS_ID_achievement_treasure_hunter";
	public const string achievement_pest_control = "GPGS_ID_achievement_pest_control";
	public const string achievement_runemaster = "GPGS_ID_achievement_runemaster";
	public const string achievement_victorious_iii = "GPGS_ID_achievement_victorious_iii";
	public const string achievement_who_are_you_calling_short = "GPGS_ID_achievement_who_are_you_calling_short";
	public const string achievement_hard_training_v = "GPGS_ID_achievement_hard_training_v";
	public const string achievement_decimated = "GPGS_ID_achievement_decimated";
	public const string leaderboard_challenge = "GPGS_ID_leaderboard_challenge";
	public const string achievement_expert_smith = "GPGS_ID_achievement_expert_smith";
	public const string achievement_novice_smith = "GPGS_ID_achievement_novice_smith";
	public const string achievement_nursing_home = "GPGS_ID_achievement_nursing_home";
	public const string achievement_master_trader = "GPGS_ID_achievement_master_trader";
	public const string achievement_apprentice_warlord = "GPGS_ID_achievement_apprentice_warlord";
	public const string achievement_hard_training_i = "GPGS_ID_achievement_hard_training_i";
	public const string achievement_victorious_i = "GPGS_ID_achievement_victorious_i";
	public const string achievement_victorious_v = "GPGS_ID_achievement_victorious_v";
	public const string achievement_apprentice_plunderer = "GPGS_ID_achievement_apprentice_plunderer";
	public const string leaderboard_death = "GPGS_ID_leaderboard_death";
	public const string achievement_roguelite_more_like_roguelike = "GPGS_ID_achievement_roguelite_more_like_roguelike";
	public const string achievement_dragon_slayers = "GPGS_ID_achievement_dragon_slayers";
	public const string achievement_apprentice_orc_hunter = "GPGS_ID_achievement_apprentice_orc_hunter";
	public const string achievement_hard_training_iv = "GPGS_ID_achievement_hard_training_iv";
	public const string achievement_expert_warlord = "GPGS_ID_achievement_expert_warlord";
	public const string achievement_desolation = "GPGS_ID_achievement_desolation";
	public const string achievement_apprentice_trader = "GPGS_ID_achievement_apprentice_trader";
	public const string achievement_master_smith = "GPGS_ID_achievement_master_smith";
	public const string achievement_basic_dragon_slayers = "GPGS_ID_achievement_basic_dragon_slayers";
	public const string leaderboard_eternal_glory = "GPGS_ID_leaderboard_eternal_glory";
	public const string achievement_apprentice_smith = "GPGS_ID_achievement_apprentice_smith";
	public const string achievement_hard_training_ii = "GPGS_ID_achievement_hard_training_ii";
	public const string leaderboard_loot = "GPGS_ID_leaderboard_loot";
	public const string achievement_onetrick_pony = "GPGS_ID_achievement_onetrick_pony";
	public const string achievement_jackpot = "GPGS_ID_achievement_jackpot";
	public const string achievement_welcome_to_dying = "GPGS_ID_achievement_welcome_to_dying";
	public const string achievement_master_plunderer = "GPGS_ID_achievement_master_plunderer";
	public const string achievement_pacifist = "GPGS_ID_achievement_pacifist";
	public const string achievement_hard_training_iii = "GPGS_ID_achievement_hard_training_iii";
	public const string achievement_grandmaster_smith = "GPGS_ID_achievement_grandmaster_smith";
	public const string achievement_elite_dwarves = "GPGS_ID_achievement_elite_dwarves";
	public const string achievement_novice_warlord = "GPGS_ID_achievement_novice_warlord";
	public const string achievement_a_dark_day = "GPGS_ID_achievement_a_dark_day";
	public const string achievement_a_darker_day = "GPGS_ID_achievement_a_darker_day";
	public const string achievement_novice_orc_hunter = "GPGS_ID_achievement_novice_orc_hunter";
	public const string achievement_grandmaster_plunderer = "GPGS_ID_achievement_grandmaster_plunderer";
	public const string achievement_expert_plunderer = "GPGS_ID_achievement_expert_plunderer";
	public const string achievement_growth = "GPGS_ID_achievement_growth";
	public const string achievement_master_orc_hunter = "GPGS_ID_achievement_master_orc_hunter";
	public const string achievement_grandmaster_warlord = "GPGS_ID_achievement_grandmaster_warlord";
	public const string achievement_novice_trader = "GPGS_ID_achievement_novice_trader";
	public const string achievement_victorious_iv = "GPGS_ID_achievement_victorious_iv";
	public const string achievement_victorious_ii = "GPGS_ID_achievement_victorious_ii";
	public const string leaderboard_eternal_death = "GPGS_ID_leaderboard_eternal_death";
	public const string achievement_expert_orc_hunter = "GPGS_ID_achievement_expert_orc_hunter";
	public const string achievement_novice_plunderer = "GPGS_ID_achievement_novice_plunderer";
	public const string achievement_expert_trader = "GPGS_ID_achievement_expert_trader";
	public const string achievement_master_warlord = "GPGS_ID_achievement_master_warlord";
	public const string achievement_the_final_quest = "GPGS_ID_achievement_the_final_quest";
	public const string leaderboard_eternal_loot = "GPGS_ID_leaderboard_eternal_loot";
}

/// <summary>
/// Dwarf is 0, so an unset Race reads as Dwarf; Demon is 6.
/// </summary>
public enum Race
{
    Dwarf,
    Orc,
    Troll,
    Dragon,
    Boar,
    Spider,
    Demon
}

/// <summary>
/// The first five names match RuneArmProperty's first five and share their values 0 to 4, so a cast
/// between the two enums keeps those names; from 5 on they differ (Weight here, Wealth there).
/// AttackMana is last at 10.
/// </summary>
public enum MainStat {Stamina, Wisdom, Strength, Intelligence, Dexterity, Weight, Speed, AttackMin, AttackMax, AttackSpeed, AttackMana};
/// <summary>
/// ToString returns a member name exactly as spelled here, so renaming one changes any text built
/// from it; chieftainChanceIncrease is last at 12.
/// </summary>
public enum OutOfCombatStat {battleGoldGained, battleExpGained, extraLootGained, extraStartGold, extraStartBattles, extraStartArtifact, veteranChanceIncrease, battleMythrilGained, forgeMythrilGained, tavernBeerGained, inheritanceTier, trasureChanceIncrease, chieftainChanceIncrease};
/// <summary>
/// OnUltimateStat has nine members, numbered 0 to 8 in order.
/// </summary>
public enum OnUltimateStat {maxHealthRestored, shieldGrantedToLowestHealth, attackSpeedIncrease, critChanceIncrease, damageIncrease, defenseIncrease, chanceToToxicFlask, chanceToSmite, chanceToCleanse};
/// <summary>
/// This is the key type that IPersistentEffects.GetRuneStat takes; its eleven members are numbered
/// 0 to 10.
/// </summary>
public enum GlobalRuneStat { martyrdomRestored, chilledResistShred, absoluteZeroBonus, shatteringIceBonus, overcritValue, criticalThinkingValue, wayOfTheFistValue, crownOfThornsValue, thornwardChance, ephemeralEchoValue, elementalistValue };

/// <summary>
/// The values are sequential rather than bit flags, so one AbilityTag holds a single tag and a set
/// of tags needs a collection; Immune is last at 21.
/// </summary>
public enum AbilityTag {None, Melee, Projectile, Channeling, Healing, Buff, Smite, Undodgeable, Unblockable, Bleeding, Frozen, Halting, Burning, Poisoned, Feared, Utility, TrueDamage, parryChance, dodgeChance, blockChance, Pinned, Immune}

/// <summary>
/// Twelve colours, brown 0 to white 11; green is 10 here.
/// </summary>
public enum DwarfColor { brown, blonde, red, grey, black, pink, crimson, violet, blue, rose, green, white }
/// <summary>
/// random is 0, so an unset value reads as random. Shared colour names carry different numbers than
/// in DwarfColor (green is 1 here), so a cast between the two does not keep the colour.
/// </summary>
public enum WyvernHatchlingColor { random, green, blue, red, black, orange, violet }
/// <summary>
/// None is 0 and the ten raids follow from TrollCave at 1 to DemonForge at 10.
/// </summary>
public enum RaidTitle { None, TrollCave, TrollMountain, TrollForest, SpiderBlack, SpiderShadow, SpiderTrinity, DragonFire, DragonIce, DragonStorm, DemonForge}
/// <summary>
/// Sixteen attacks, Strike 0 to Punch 15; Thunder is 4 here but 3 in DamageType, so only its name
/// links the two.
/// </summary>
public enum BasicAttack { Strike, Scorch, Arrow, Fireball, Thunder, Frost, Mend, Rally, Redemption, Judge, Cull, Corvus, Blast, Slash, Bolt, Punch };
/// <summary>
/// All is 0, so a default DamageType reads as All; Physical is 1 and Dark is 7.
/// </summary>
public enum DamageType { All, Physical, Poison, Thunder, Fire, Ice, Holy, Dark };
/// <summary>
/// The Profession and DamageType members are values of this enum, 2 and 3, not the types of the
/// same names.
/// </summary>
public enum RuneSubType { None, Specific, Profession, DamageType };
/// <summary>
/// There is no None member, so a default RuneType is Offensive.
/// </summary>
public enum RuneType { Offensive, Defensive, Support, Ultimate };
public enum RuneArmProperty {Stamina, Wisdom, Strength, Intelligence, Dexterity, Wealth, Fortune, Experience};
/// <summary>
/// Members run from critChance at 0 to chanceToFracture at 76. Names shared with AbilityTag carry
/// different numbers (dodgeChance is 21 here and 18 there), so the two can only be matched by name,
/// never by cast.
/// </summary>
public enum SecondaryStat { critChance, critDamage, attackSpeed, lifeRegen, manaRegen, damageAgainstBleeding, increasedBurnDuration, chanceToRemoveDebuff, chanceToDice, chanceToInspire, chanceToPoison, chanceToBleed, chanceToBurn, chanceToFreeze, chanceToShock, chanceToChill, chanceToFear, ailmentChance, chanceToStealMana, burnDamage, poisonDamage, dodgeChance, blockChance, parryChance, damageReduction, damageIncrease, healIncrease, healReceivedIncrease, healSelfIncrease, healAllyIncrease, manaRegenIncrease, armorPenetration, magicPenetration, poisonPotency, rangeIncrease, secondArrowDamage, secondArrowNumber, resistFire, resistIce, resistThunder, resistNormal, resistPoison, bleedDoT, shieldOnBurning, shieldOnFrozen, shieldOnShocked, fatalityOnBurn, fatalityOnFreeze, fatalityOnShock, fatalityOnBleed, fatalityOnPoison, damageAgainstPoison, poisonSpreadOnDeath, blessingOfProtection, lifeSteal, battleruneChanceIncrease, fearDoT, bleedOnShock, thunderDamageAgainstShocked, fireDamageAgainstFrozen, reflectBlockedDamage, autoAttackPenetrationChance, damageIncreasePerDebuff, thornDamage, chanceToRemoveArrow, darkDamageAgainstFear, chanceToHolyExplosion, chanceToFreezeMeleeAttacker, chanceToBurnMeleeAttacker, chanceToShockMeleeAttacker, buffDuration, debuffDuration, burnTickRate, poisonStacks, chilledStacks, damageAgainstChilled, chanceToFracture };

/// <summary>
/// Invalid is 0, so an unset option is Invalid; CardDecks is last at 12.
/// </summary>
public enum NavigationOption
{
    Invalid,
    BattleCards,
    ItemCards,
    RecruitCards,
    Menu,
    Formation,
    Forge,
    Tavern,
    Raid,
    Runes,
    Inventory,
    Storage,
    CardDecks
}


/// <summary>
/// Being a struct, each assignment copies it, and default(LeaderboardData) has a null username with
/// rank and score 0.
/// </summary>
public struct LeaderboardData
{
    public string username;
    public int rank;
    public int score;
}

/// <summary>
/// Registration and click reporting are separate calls, and a click passes only an int, so the
/// implementer must map that int back to a button itself.
/// </summary>
public interface INavigationPanel
{
    void RegisterNavigationButton(GenericNavigationButton navigationButton);
    void NavigationButtonClicked(int navigationButtonName);
}


/// <summary>
/// Implementers expose one int through SceneId and nothing else.
/// </summary>
public interface IFindable
{
    int SceneId();
}


/// <summary>
/// Two parameterless notifications that return nothing.
/// </summary>
public interface ISignalInventory
{
    void SignalDetailsClicked();
    void SignalDetailsClosed();
}


/// <summary>
/// Mixes three kinds of calls: Signal and ApplyDeathEffects notifications, Add methods that write
/// into a container the caller owns instead of returning one, and queries for a rune by string name
/// or a float stat by GlobalRuneStat.
/// </summary>
public interface IPersistentEffects
{
    void SignalCritHeal(DwarfCombat healer, DwarfCombat target);
    void SignalUltimateUse(DwarfCombat dwarfCombat);
    /// <summary>
    /// The melee variant also receives the attack type, which the ranged variant below does not.
    /// </summary>
    void AddMeleeAttackEffects(DamageAndEffectContainer attackEffects, BodyAnimation.AttackType attackType);

    void AddRangedAttackEffects(DamageAndEffectContainer attackEffects);

    void SignalDebuffApplied(DwarfCombat dwarfCombat, StatusHandler.Debuff debuff);
    void ApplyDeathEffects(DwarfCombat dwarfCombat);
    bool HasSpecialRune(string name);
    float GetRuneStat(GlobalRuneStat stat);
}
