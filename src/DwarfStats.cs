using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The battle values of one unit, filled once from its Dwarf data by SetFromData: identity, total
/// and secondary stats, artifact values, health and mana.
/// </summary>
public class DwarfStats : MonoBehaviour
{
    [HideInInspector] public int id;
    [HideInInspector] public int position;
    [HideInInspector] public string dwarfName = "";
    [HideInInspector] public Race race;
    [HideInInspector] public Profession profession;
    [HideInInspector] public string ultimate = "None";
    [HideInInspector] public string itemSet = "";
    [HideInInspector] public string weaponType = "";
    [HideInInspector] public DamageType damageType;

    [HideInInspector] public bool isDead;
    [HideInInspector] public bool isUnarmed;
    [HideInInspector] public bool isUltimateSingleTarget;
    [HideInInspector] public int numTargets;
    [HideInInspector] public float currentHealth;

    // Passives, artifact titles and the artifact tokens ("<name> Consumable", "<name> Use",
    // "<name> <i> Use") that ArtifactController consumes.
    [HideInInspector] public List<string> specialItems = new List<string>();
    [HideInInspector] public Dictionary<string, int> specialItemsUsed = new Dictionary<string, int>();
    [HideInInspector] public Dictionary<ClanHelpers.Formation, int> formations = new Dictionary<ClanHelpers.Formation, int>();
    [HideInInspector] public Dictionary<DamageType, float> resistances = new Dictionary<DamageType, float>();
    [HideInInspector] public List<float> baseAttackNumbers = new List<float>();
    [HideInInspector] public List<float> ultimateAttackNumbers = new List<float>();

    [HideInInspector] public float strength;
    [HideInInspector] public float dexterity;
    [HideInInspector] public float intelligence;
    [HideInInspector] public float wisdom;

    // Seconds an ultimate takes to cast, before modifiers.
    [HideInInspector] public float castSpeedModifier = 1f;
    // Seconds between two lifeRegen heals.
    [HideInInspector] public float lifeRegenInterval = 1f;
    [HideInInspector] public float ankhPower;
    [HideInInspector] public int bounty;

    // Artifact values. Chances and shares are fractions (0.4 = 40%); the crystals and Heart of Iron
    // stay percentages, because combat code divides them by 100 itself.
    [HideInInspector] public float chanceToWeb;
    [HideInInspector] public float chanceToWard;
    [HideInInspector] public float chanceToBleedOnReflect;
    [HideInInspector] public float chanceToDisintegrate;
    [HideInInspector] public float bockBeerHealPerc;
    [HideInInspector] public float bootsOfSpeed;
    [HideInInspector] public float orbOfMana;
    [HideInInspector] public float teslaCoilDamageIncrease;
    [HideInInspector] public float darkCrystal;
    [HideInInspector] public float holyCrystal;
    [HideInInspector] public float heartOfIron;
    [HideInInspector] public float manaRestoreOnThunder;
    [HideInInspector] public float dragonBacon;
    [HideInInspector] public float poisonBurst;
    [HideInInspector] public float scarabBrooch;
    [HideInInspector] public float hamHockAmount;
    [HideInInspector] public int blueberryAmountMax;
    [HideInInspector] public float rageThreshold;
    [HideInInspector] public float rageMultiplier = 1f;

    // Ultimates that strike a single foe (Poison Vial adds its poison only to these).
    private static readonly List<string> SINGLE_TARGET_ULTIMATES = new List<string>() { "Execute", "Harvest", "Bloodseeker", "Meteor Strike", "Void Slash", "Staggering Shot", "Kugelblitz", "Axe Throw" };

    // specialStats flags of artifacts that combat code looks for by name in specialItems.
    private static readonly Dictionary<string, string> ARTIFACT_FLAGS = new Dictionary<string, string>() { { "lightningRod", "Lightning Rod" }, { "immuneBurn", "Burn Immunity" }, { "immuneShock", "Shock Immunity" } };

    private Dictionary<SecondaryStat, float> _secondaryStats = new Dictionary<SecondaryStat, float>();
    private float _ground;
    private float _baseHealth;
    private float _currentMana;
    private float _maxMana;
    private float _movementSpeed;
    private float _mass;
    private float _minRange;
    private float _maxRange;
    private int _direction = 1;

    public void SetFromData(Dwarf dwarf, bool isPlayer)
    {
        _direction = isPlayer ? 1 : -1;
        id = dwarf.id;
        position = dwarf.Position;
        dwarfName = dwarf.name;
        race = dwarf.race;
        profession = dwarf.GetProfession();
        ultimate = dwarf.getUltimate();
        bounty = dwarf.bounty;
        damageType = DwarfHelpers.Instance.GetDamageType(dwarf);

        Item weapon = dwarf.GetWeapon();
        weaponType = weapon == null ? "" : weapon.type;
        isUnarmed = weapon == null;
        itemSet = FindItemSet(dwarf);
        isUltimateSingleTarget = SINGLE_TARGET_ULTIMATES.Contains(ultimate);
        // Multi-target ultimates grow by one target every 20 levels: 3 at level 1, 8 at level 100.
        numTargets = 3 + dwarf.level / 20;

        // The enemy tooltip reads enemy totals the same way.
        Dictionary<MainStat, int> totalStats = isPlayer ? DwarfHelpers.Instance.GetTotalStats(dwarf) : DwarfHelpers.Instance.GetTotalStats(dwarf, false, true);
        _secondaryStats = DwarfHelpers.Instance.GetSecondaryStats(dwarf, totalStats);
        strength = StatOrZero(totalStats, MainStat.Strength);
        dexterity = StatOrZero(totalStats, MainStat.Dexterity);
        intelligence = StatOrZero(totalStats, MainStat.Intelligence);
        wisdom = StatOrZero(totalStats, MainStat.Wisdom);
        // Speed 20 walks one unit a second; weight 100 is a mass of 1.
        _movementSpeed = StatOrZero(totalStats, MainStat.Speed) / 20f;
        _mass = Mathf.Max(StatOrZero(totalStats, MainStat.Weight), 1f) / 100f;

        float[] range = DwarfHelpers.Instance.GetRange(dwarf, totalStats);
        _minRange = range[0];
        _maxRange = range[1];

        baseAttackNumbers.Clear();
        foreach (int value in DwarfHelpers.Instance.GetBaseAttack(dwarf, totalStats, _secondaryStats))
        {
            baseAttackNumbers.Add(value);
        }
        ultimateAttackNumbers.Clear();

        _baseHealth = DwarfHelpers.Instance.GetMaxHP(dwarf, totalStats);
        currentHealth = _baseHealth;
        isDead = false;
        _maxMana = dwarf.getMaxMana();
        _currentMana = 0;

        resistances.Clear();
        resistances[DamageType.All] = 0;
        resistances[DamageType.Physical] = GetSecondaryStatValue(SecondaryStat.resistNormal);
        resistances[DamageType.Poison] = GetSecondaryStatValue(SecondaryStat.resistPoison);
        resistances[DamageType.Thunder] = GetSecondaryStatValue(SecondaryStat.resistThunder);
        resistances[DamageType.Fire] = GetSecondaryStatValue(SecondaryStat.resistFire);
        resistances[DamageType.Ice] = GetSecondaryStatValue(SecondaryStat.resistIce);
        resistances[DamageType.Holy] = 0;
        resistances[DamageType.Dark] = 0;

        specialItems.Clear();
        specialItemsUsed.Clear();
        Dictionary<string, int> passives = DwarfHelpers.Instance.GetPassives(dwarf);
        foreach (KeyValuePair<string, int> passive in passives)
        {
            specialItems.Add(passive.Key);
        }
        if (passives.ContainsKey("Rage"))
        {
            // Rage 50: below half health the unit deals x1.5 damage.
            rageThreshold = passives["Rage"] / 100f;
            rageMultiplier = 1f + passives["Rage"] / 100f;
        }

        formations.Clear();
        if (isPlayer && ClanManager.Instance != null)
        {
            // A formation's level is the number of dwarves serving in it.
            foreach (KeyValuePair<ClanHelpers.Formation, List<int>> formation in ClanManager.Instance.formations)
            {
                if (formation.Value.Contains(id))
                {
                    formations[formation.Key] = formation.Value.Count;
                }
            }
        }

        chanceToWeb = chanceToWard = chanceToBleedOnReflect = chanceToDisintegrate = 0;
        bockBeerHealPerc = bootsOfSpeed = orbOfMana = teslaCoilDamageIncrease = scarabBrooch = hamHockAmount = 0;
        darkCrystal = holyCrystal = heartOfIron = manaRestoreOnThunder = dragonBacon = poisonBurst = ankhPower = 0;
        blueberryAmountMax = 0;
        ArtifactController artifactController = GetComponentInChildren<ArtifactController>();
        artifactController.SetArtifact1(dwarf.items["Artifact1"]);
        artifactController.SetArtifact2(dwarf.items["Artifact2"]);
        ReadArtifact(dwarf.items["Artifact1"]);
        ReadArtifact(dwarf.items["Artifact2"]);
    }

    private static float StatOrZero(Dictionary<MainStat, int> stats, MainStat stat)
    {
        return stats.TryGetValue(stat, out int value) ? value : 0;
    }

    /// <summary>
    /// The set that at least two worn pieces belong to; with two candidates the one with more pieces.
    /// </summary>
    private static string FindItemSet(Dwarf dwarf)
    {
        Dictionary<string, int> pieces = new Dictionary<string, int>();
        foreach (KeyValuePair<string, Item> slot in dwarf.items)
        {
            if (slot.Value == null || string.IsNullOrEmpty(slot.Value.itemSet))
            {
                continue;
            }
            pieces[slot.Value.itemSet] = pieces.TryGetValue(slot.Value.itemSet, out int count) ? count + 1 : 1;
        }
        string itemSet = "";
        int maxPieces = 1;
        foreach (KeyValuePair<string, int> set in pieces)
        {
            if (set.Value > maxPieces)
            {
                maxPieces = set.Value;
                itemSet = set.Key;
            }
        }
        return itemSet;
    }

    private void ReadArtifact(Item artifact)
    {
        if (artifact == null)
        {
            return;
        }
        string title = artifact.title;
        specialItems.Add(title);
        Dictionary<string, int> special = artifact.specialStats;
        foreach (KeyValuePair<string, string> flag in ARTIFACT_FLAGS)
        {
            if (special.ContainsKey(flag.Key) && !specialItems.Contains(flag.Value))
            {
                specialItems.Add(flag.Value);
            }
        }

        // Limited artifacts get their use tokens, in the form ArtifactController consumes them.
        int battleUses = special.TryGetValue("battleUses", out int uses) ? uses : 0;
        if (battleUses > 0)
        {
            specialItems.Add(title + " Consumable");
            if (battleUses == 1)
            {
                specialItems.Add(title + " Use");
            }
            else
            {
                for (int i = 1; i < battleUses + 1; i++)
                {
                    specialItems.Add(title + " " + i.ToString() + " Use");
                }
            }
        }

        chanceToWeb += SpecialOrZero(special, "chanceToWeb") / 100f;
        chanceToWard += SpecialOrZero(special, "chanceToWard") / 100f;
        chanceToBleedOnReflect += SpecialOrZero(special, "chanceToBleedOnReflect") / 100f;
        chanceToDisintegrate += SpecialOrZero(special, "chanceToDisintegrate") / 100f;
        bockBeerHealPerc += SpecialOrZero(special, "bockBeerHealPerc") / 100f;
        bootsOfSpeed += SpecialOrZero(special, "bootsOfSpeed") / 100f;
        orbOfMana += SpecialOrZero(special, "orbOfMana") / 100f;
        teslaCoilDamageIncrease += SpecialOrZero(special, "teslaCoil") / 100f;
        scarabBrooch += SpecialOrZero(special, "scarabBrooch") / 100f;
        hamHockAmount += SpecialOrZero(special, "hamHockAmount") / 100f;
        darkCrystal += SpecialOrZero(special, "darkCrystal");
        holyCrystal += SpecialOrZero(special, "holyCrystal");
        heartOfIron += SpecialOrZero(special, "heartOfIron");
        manaRestoreOnThunder += SpecialOrZero(special, "manaRestoreOnThunder");
        dragonBacon += SpecialOrZero(special, "dragonBacon");
        poisonBurst += SpecialOrZero(special, "poisonBurst");
        ankhPower += SpecialOrZero(special, "ankh");
        blueberryAmountMax += (int)SpecialOrZero(special, "blueberryAmount");
    }

    private static float SpecialOrZero(Dictionary<string, int> values, string key)
    {
        return values.TryGetValue(key, out int value) ? value : 0;
    }

    public void setGround(float ground)
    {
        _ground = ground;
    }

    public float GetGround()
    {
        return _ground;
    }

    public float getCurrentHealth()
    {
        return currentHealth;
    }

    public float getBaseHealth()
    {
        return _baseHealth;
    }

    public bool wouldKill(float damage)
    {
        return currentHealth - damage <= 0;
    }

    /// <summary>
    /// Damage beyond the remaining health is not counted as dealt.
    /// </summary>
    public (bool isDead, float damageDealt) reduceHealth(float damage)
    {
        float damageDealt = Mathf.Min(damage, Mathf.Max(currentHealth, 0));
        currentHealth -= damage;
        if (currentHealth <= 0)
        {
            isDead = true;
        }
        return (isDead, damageDealt);
    }

    public void SetCurrentMana(float mana)
    {
        _currentMana = Mathf.Clamp(mana, 0, _maxMana);
    }

    public float GetCurrentMana()
    {
        return _currentMana;
    }

    public float getManaPerc()
    {
        return _currentMana / _maxMana;
    }

    public bool isManaFull()
    {
        return _currentMana >= _maxMana;
    }

    public float getMaxMana()
    {
        return _maxMana;
    }

    public void restoreMana(float amount)
    {
        _currentMana = Mathf.Min(_currentMana + amount, _maxMana);
    }

    public float removeMana(float amount)
    {
        float removed = Mathf.Min(amount, _currentMana);
        _currentMana -= removed;
        return removed;
    }

    public float GetSecondaryStatValue(SecondaryStat stat)
    {
        return _secondaryStats.TryGetValue(stat, out float value) ? value : 0;
    }

    /// <summary>
    /// Seconds a Supporter's ultimate buff lasts: 5, and one more for every 50 wisdom.
    /// </summary>
    public float GetSupporterUltimateDuration()
    {
        return 5f + wisdom / 50f;
    }

    // Percent stats read as fractions: 35 block chance is 0.35, 150 crit damage is x1.5.
    public float getBlockChance()
    {
        return GetSecondaryStatValue(SecondaryStat.blockChance) / 100f;
    }

    public float getCritChance()
    {
        return GetSecondaryStatValue(SecondaryStat.critChance) / 100f;
    }

    public float getCritDamage()
    {
        return GetSecondaryStatValue(SecondaryStat.critDamage) / 100f;
    }

    public float getMovementSpeed()
    {
        return _movementSpeed;
    }

    public float getMass()
    {
        return _mass;
    }

    /// <summary>
    /// The walking force, applied each physics step below the movement speed: it brings the body
    /// to that speed in a tenth of a second, so a knocked back unit walks forward again within
    /// half a second. Leap of Faith lands with this force × mass × 10 for one step, a dash of
    /// 2 × mass × speed: 1.6 units/s for a recruit that walks 0.5.
    /// </summary>
    public Vector2 getAcceleration()
    {
        return new Vector2(_mass * _movementSpeed * 10f, 0f);
    }

    public float getMaxRange()
    {
        return _maxRange;
    }

    public float getMinRange()
    {
        return _minRange;
    }

    // Knockback dealt by this unit's hits, pointing toward the foe; the attribute behind each kind
    // of hit adds to the push. A blow is as big as the pushes the combat code gives itself (the
    // death pop (0, 100), Terrify's 100 + wisdom, the Gauntlet's (-150, 150), a thief's leap from
    // (-30, 50) at full health to over (-200, 200)): a recruit of mass 1.6 hops a quarter second,
    // lands about 0.35 units back and stops within 0.2 more.
    public Vector2 getImpactForce()
    {
        switch (profession)
        {
            case Profession.Archer:
            case Profession.Cannoneer:
                return getImpactForceProjectile();
            case Profession.Mage:
            case Profession.Priest:
            case Profession.Warlock:
            case Profession.Supporter:
                return getImpactForceMagic();
            default:
                return getImpactForceMelee();
        }
    }

    public Vector2 getImpactForceMagic()
    {
        return new Vector2(_direction * (100f + intelligence), 100f);
    }

    public Vector2 getImpactForceProjectile()
    {
        return new Vector2(_direction * (50f + dexterity), 50f);
    }

    public Vector2 getImpactForceMelee()
    {
        return new Vector2(_direction * (100f + strength), 100f);
    }
}
