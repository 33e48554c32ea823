/*
 * Holds a fixed, in-code catalogue of 41 Item entries and answers lookups by title from one
 * component that lasts across scene loads. When the first ItemOrcDatabase wakes, Awake stores it
 * in the static Instance field, keeps its GameObject alive through later scene loads and fills
 * items by calling BuildDatabase; any later copy destroys its own GameObject instead. Callers
 * reach the catalogue through Instance and GetItemBase, so lookups find entries only after that
 * first Awake has finished. The static Instance and the public items list are the state the
 * members share.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Because this is a MonoBehaviour, Unity creates it when a scene holding it loads and then calls
/// Awake. The whole catalogue is built at that point, not on demand. Copies placed in several
/// scenes are tolerated: each duplicate removes itself, and the copy that woke first keeps serving
/// lookups in the scenes loaded after it. GetItemBase is an instance method, so callers go through
/// ItemOrcDatabase.Instance, and calling it while Instance is null throws a NullReferenceException
/// at the call site.
/// </summary>
public class ItemOrcDatabase : MonoBehaviour
{
    /// <summary>
    /// Static handle to the surviving component, set only in Awake. It stays null until the first
    /// copy wakes. Unity does not fix the Awake order between different objects in one scene, so
    /// another script that reads Instance in its own Awake may still see null. Reading it in Start
    /// or later, after the objects in the scene have woken, avoids that. The field is public and
    /// writable, so assigning it elsewhere changes which object later copies compare against in
    /// Awake.
    /// </summary>
    public static ItemOrcDatabase Instance;

    /// <summary>
    /// The catalogue that GetItemBase searches. Because of the initializer, a duplicate that
    /// destroys itself, or any copy before its Awake runs, holds an empty list rather than null, so
    /// Find on it returns the default value without throwing. On the surviving copy, BuildDatabase
    /// replaces this list as a whole, so anything placed in it before Awake is discarded. Later
    /// changes made through this public field are seen by every later lookup.
    /// </summary>
    public List<Item> items = new List<Item>();

    /// <summary>
    /// Runs once per component when Unity initializes it, and this is where the single surviving
    /// copy is chosen. The check comes before BuildDatabase so that a duplicate never builds a
    /// second 41-entry catalogue. Example: scene A loads with one copy, Instance is null, and that
    /// copy registers, is kept alive and builds the list. Scene B then loads and also contains a
    /// copy. Its Awake sees Instance already set and destroys its own GameObject, so lookups still
    /// go to the object from scene A.
    /// </summary>
    private void Awake()
    {
        // ItemOrcDatabase derives from UnityEngine.Object, so this != uses Unity's overloaded
        // equality. If the stored instance has been destroyed, the field compares equal to null
        // even though it still holds a reference, and the next copy to wake takes its place and
        // builds a fresh list. While the first copy is alive, every later copy lands in the other
        // branch.
        if (Instance != null)
        {
            // Destroys the whole GameObject, not only this component, so any other components on
            // the duplicate's object are removed with it. Unity defers the actual destruction
            // until after the current frame's update loop, so the object still exists for the rest
            // of this frame. The else branch is what keeps this copy from also registering,
            // persisting and building the catalogue.
            Destroy(gameObject);
        }
        else
        {
            // Set before DontDestroyOnLoad and BuildDatabase, so any copy that wakes later in the
            // same frame already sees a non-null Instance and removes itself.
            Instance = this;
            // Keeps this GameObject alive when later scenes load, so the catalogue is built once
            // rather than on each scene change. Without it, the object would be destroyed with its
            // scene, Instance would then compare equal to null, and the next scene's copy would
            // take over and rebuild the list.
            DontDestroyOnLoad(gameObject);
            // Built last and only on the surviving copy, so duplicates keep their empty list. If
            // building throws, Instance is already set and the object is already persistent, but
            // items keeps whatever it held before, normally the empty list from its initializer.
            BuildDatabase();
        }
    }

    /// <summary>
    /// Returns the first catalogue entry whose title equals itemName, using List.Find. Find scans
    /// in list order and tests each entry with the lambda, and == between strings is an ordinal,
    /// case-sensitive comparison, so a name that differs only in capital letters does not match.
    /// When no entry matches, Find returns default(Item), which is null if Item is a class, so
    /// callers need to check the result. A null itemName does not throw here; it matches only an
    /// entry whose title is null.
    /// </summary>
    public Item GetItemBase(string itemName)
    {
        // Find starts at index 0 and stops at the first match, so the cost grows with the
        // catalogue: a name that matches nothing costs 41 comparisons, while the entry at index 0
        // costs one. If two entries ever shared a title, the one earlier in BuildDatabase would
        // always be returned and the later one could never be found this way.
        return items.Find(item => item.title == itemName);
    }

    /// <summary>
    /// Replaces items with a new list of 41 hard-coded entries. Every Item call passes an integer,
    /// four strings, a Profession, a second integer and a Dictionary&lt;MainStat, int&gt;. After
    /// those come optionally a Dictionary&lt;string, int&gt;, a DamageType, or both; only entry 34
    /// passes both. The leading integer runs from 0 to 40 and matches each entry's list index, so
    /// appending the next entry as 41 keeps that pattern. The second string repeats across entries
    /// (six calls share the same staff string), while the third string differs in every call.
    /// </summary>
    void BuildDatabase()
    {
        // Each dictionary is filled by a collection initializer, which calls Add for each pair.
        // Listing the same MainStat twice in one entry therefore throws ArgumentException during
        // Awake, and because the whole list expression must finish before the assignment, items is
        // left as it was before. Entries differ in which keys they carry. Entries such as 1, 16
        // and 28 list only Stamina through Weight. Entries with attack values add AttackMin,
        // AttackMax and AttackSpeed, and some of them, such as 3, 6 and 30, leave out AttackMana.
        // A key written with value 0 is still present, but an omitted key is not, so reading an
        // omitted key with the dictionary indexer throws KeyNotFoundException, while TryGetValue
        // or ContainsKey reports it as absent.
        items = new List<Item>
        {
            new Item(0, "bow_dark", "Dark Piercing Bow", "Bow (2H)", "Piercing Arrow", Profession.Archer, 100,
            new Dictionary<MainStat, int>()
                {
                    { MainStat.Stamina, 10 },
                    { MainStat.Wisdom, 0 },
                    { MainStat.Intelligence, 0 },
                    { MainStat.Strength, 0 },
                    { MainStat.Dexterity, 6 },
                    { MainStat.Speed, 4 },
                    { MainStat.Weight, 20 },
                    { MainStat.AttackMin, 4 },
                    { MainStat.AttackMax, 8 },
                    { MainStat.AttackSpeed, 90 },
                    { MainStat.AttackMana, 80 }
                }),
            new Item(1, "shoulders_dark_quiver", "Dark Poison Quiver", "Shoulders", "None", Profession.Archer, 200,
                new Dictionary<MainStat, int>(){
                    { MainStat.Stamina, 5 },
                    { MainStat.Wisdom, 3 },
                    { MainStat.Intelligence, 0 },
                    { MainStat.Strength, 0 },
                    { MainStat.Dexterity, 6 },
                    { MainStat.Speed, 5 },
                    { MainStat.Weight, 10 }
                }, new Dictionary<string, int>(){{"Poison Arrows", 25}}),
            new Item(2, "shield_reinforced", "Reinforced Barrier Shield", "Shield", "Barrier", Profession.Knight, 120,
                new Dictionary<MainStat, int>(){
                    { MainStat.Stamina, 200 },
                    { MainStat.Wisdom, 10 },
                    { MainStat.Intelligence, 0 },
                    { MainStat.Strength, 0 },
                    { MainStat.Dexterity, 0 },
                    { MainStat.Speed, 4 },
                    { MainStat.Weight, 350 }
                }, 
                new Dictionary<string, int>(){
                    { "blockChance", 35 }
                }
            ),
            new Item(3, "weapon_offhand_pike", "Sharp Pike", "Spear (1H)", "None", Profession.Knight, 100,
                new Dictionary<MainStat, int>(){
                    { MainStat.Stamina, 100 },
                    { MainStat.Wisdom, 5 },
                    { MainStat.Intelligence, 0 },
                    { MainStat.Strength, 6 },
                    { MainStat.Dexterity, 6 },
                    { MainStat.Speed, 8 },
                    { MainStat.Weight, 150 },
                    { MainStat.AttackMin, 8 },
                    { MainStat.AttackMax, 10 },
                    { MainStat.AttackSpeed, 100 }
                }),
            new Item(4, "staff_fire_orc", "Orcish Pyro Staff", "Ember Staff (2H)", "Pyromaniac", Profession.Mage, 160,
                new Dictionary<MainStat, int>(){
                    { MainStat.Stamina, 8 },
                    { MainStat.Wisdom, 2 },
                    { MainStat.Intelligence, 10 },
                    { MainStat.Strength, 0 },
                    { MainStat.Dexterity, 6 },
                    { MainStat.Speed, 0 },
                    { MainStat.Weight, 50 },
                    { MainStat.AttackMin, 4 },
                    { MainStat.AttackMax, 8 },
                    { MainStat.AttackSpeed, 80 },
                    { MainStat.AttackMana, 80 }
                }, DamageType.Fire),
            new Item(5, "staff_shaman", "Shamanic Rain Staff", "Holy Staff (2H)", "Healing Rain", Profession.Priest, 110,
                new Dictionary<MainStat, int>(){
                    { MainStat.Stamina, 10 },
                    { MainStat.Wisdom, 10 },
                    { MainStat.Intelligence, 25 },
                    { MainStat.Strength, 5 },
                    { MainStat.Dexterity, 0 },
                    { MainStat.Speed, 6 },
                    { MainStat.Weight, 80 },
                    { MainStat.AttackMin, 10 },
                    { MainStat.AttackMax, 15 },
                    { MainStat.AttackSpeed, 85 }
                }, DamageType.Holy),
            new Item(6, "weapon_dagger_elite", "Elite Dancing Dagger", "Dagger (main-hand)", "Dancing Dagger", Profession.Thief, 250,
                new Dictionary<MainStat, int>(){
                    { MainStat.Stamina, 10 },
                    { MainStat.Wisdom, 0 },
                    { MainStat.Intelligence, 0 },
                    { MainStat.Strength, 5 },
                    { MainStat.Dexterity, 10 },
                    { MainStat.Speed, 6 },
                    { MainStat.Weight, 35 },
                    { MainStat.AttackMin, 8 },
                    { MainStat.AttackMax, 12 },
                    { MainStat.AttackSpeed, 250 }
                }),
            new Item(7, "weapon_offhand_dagger_elite", "Elite Poison Dirk", "Dagger (off-hand)", "None", Profession.Thief, 250,
                new Dictionary<MainStat, int>(){
                    { MainStat.Stamina, 10 },
                    { MainStat.Wisdom, 0 },
                    { MainStat.Intelligence, 0 },
                    { MainStat.Strength, 5 },
                    { MainStat.Dexterity, 10 },
                    { MainStat.Speed, 6 },
                    { MainStat.Weight, 35 },
                    { MainStat.AttackMin, 8 },
                    { MainStat.AttackMax, 12 },
                    { MainStat.AttackSpeed, 250 }
                },
                new Dictionary<string, int>(){{"Poison Blade", 25}}),
            new Item(8, "bow_dark", "Dark Staggering Bow", "Bow (2H)", "Staggering Shot", Profession.Archer, 100,
                new Dictionary<MainStat, int>()
                {
                    { MainStat.Stamina, 10 },
                    { MainStat.Wisdom, 0 },
                    { MainStat.Intelligence, 0 },
                    { MainStat.Strength, 0 },
                    { MainStat.Dexterity, 6 },
                    { MainStat.Speed, 4 },
                    { MainStat.Weight, 20 },
                    { MainStat.AttackMin, 10 },
                    { MainStat.AttackMax, 14 },
                    { MainStat.AttackSpeed, 100 },
                    { MainStat.AttackMana, 25 }
                }),
            new Item(9, "shoulders_dark_quiver", "Dark Ice Quiver", "Shoulders", "None", Profession.Archer, 200,
                new Dictionary<MainStat, int>(){
                    { MainStat.Stamina, 4 },
                    { MainStat.Wisdom, 8 },
                    { MainStat.Intelligence, 10 },
                    { MainStat.Strength, 0 },
                    { MainStat.Dexterity, 6 },
                    { MainStat.Speed, 4 },
                    { MainStat.Weight, 10 }
                }, new Dictionary<string, int>(){{"Ice Arrows", 25}}),
            new Item(10, "troll_sword_steel", "Trollish Warblade", "Sword (2H)", "Blade Dance", Profession.Warrior, 210,
                new Dictionary<MainStat, int>()
                {
                    { MainStat.Stamina, 0 },
                    { MainStat.Wisdom, 0 },
                    { MainStat.Intelligence, 0 },
                    { MainStat.Strength, 0 },
                    { MainStat.Dexterity, 0 },
                    { MainStat.Speed, 0 },
                    { MainStat.Weight, 0 },
                    { MainStat.AttackMin, 10 },
                    { MainStat.AttackMax, 50 },
                    { MainStat.AttackSpeed, 75 },
                    { MainStat.AttackMana, 80 },
                }),
            new Item(11, "staff_fire_orc", "Orcish Eruption Staff", "Fire Staff (2H)", "Eruption", Profession.Mage, 160,
                new Dictionary<MainStat, int>(){
                    { MainStat.Stamina, 8 },
                    { MainStat.Wisdom, 8 },
                    { MainStat.Intelligence, 8 },
                    { MainStat.Strength, 0 },
                    { MainStat.Dexterity, 6 },
                    { MainStat.Speed, 0 },
                    { MainStat.Weight, 50 },
                    { MainStat.AttackMin, 4 },
                    { MainStat.AttackMax, 8 },
                    { MainStat.AttackSpeed, 75 },
                    { MainStat.AttackMana, 200 }
                }, DamageType.Fire),
            new Item(12, "staff_thunder_orc", "Orcish Tornado Staff", "Thunder Staff (2H)", "Tornado", Profession.Mage, 160,
                new Dictionary<MainStat, int>(){
                    { MainStat.Stamina, 20 },
                    { MainStat.Wisdom, 15 },
                    { MainStat.Intelligence, 20 },
                    { MainStat.Strength, 0 },
                    { MainStat.Dexterity, 10 },
                    { MainStat.Speed, 0 },
                    { MainStat.Weight, 50 },
                    { MainStat.AttackMin, 1 },
                    { MainStat.AttackMax, 8 },
                    { MainStat.AttackSpeed, 80 },
                    { MainStat.AttackMana, 200 }
                }, DamageType.Thunder),
            new Item(13, "staff_fire_orc", "Heart of the Flame Wyvern", "Ember Staff (2H)", "Eruption", Profession.Mage, 160,
                new Dictionary<MainStat, int>(){
                    { MainStat.Stamina, 0 },
                    { MainStat.Wisdom, 0 },
                    { MainStat.Intelligence, 0 },
                    { MainStat.Strength, 0 },
                    { MainStat.Dexterity, 0 },
                    { MainStat.Speed, 0 },
                    { MainStat.Weight, 0 },
                    { MainStat.AttackMin, 1 },
                    { MainStat.AttackMax, 40 },
                    { MainStat.AttackSpeed, 100 },
                    { MainStat.AttackMana, 200 }
                }, DamageType.Fire),
            new Item(14, "staff_dark_orc", "Orcish Nightstaff", "Dark Staff (2H)", "Nightmare", Profession.Warlock, 1000,
                new Dictionary<MainStat, int>(){
                    { MainStat.Stamina, 6 },
                    { MainStat.Wisdom, 4 },
                    { MainStat.Intelligence, 6 },
                    { MainStat.Strength, 0 },
                    { MainStat.Dexterity, 4 },
                    { MainStat.Speed, 3 },
                    { MainStat.Weight, 100 },
                    { MainStat.AttackMin, 4 },
                    { MainStat.AttackMax, 8 },
                    { MainStat.AttackSpeed, 50 },
                    { MainStat.AttackMana, 200 }
                }, DamageType.Dark),
            new Item(15, "scythe_orc", "Orcish Crimson Scythe", "Scythe (2H)", "Harvest", Profession.Reaper, 1000,
                new Dictionary<MainStat, int>(){
                    { MainStat.Stamina, 10 },
                    { MainStat.Wisdom, 0 },
                    { MainStat.Intelligence, 4 },
                    { MainStat.Strength, 4 },
                    { MainStat.Dexterity, 0 },
                    { MainStat.Speed, 3 },
                    { MainStat.Weight, 75 },
                    { MainStat.AttackMin, 4 },
                    { MainStat.AttackMax, 10 },
                    { MainStat.AttackSpeed, 95 },
                    { MainStat.AttackMana, 120 }
                }, DamageType.Dark),
            new Item(16, "helmet_warlock_orc", "Orcish Night Hood", "Helmet", "None", Profession.Warlock, 280,
                new Dictionary<MainStat, int>(){
                    { MainStat.Stamina, 4 },
                    { MainStat.Wisdom, 4 },
                    { MainStat.Intelligence, 6 },
                    { MainStat.Strength, 0 },
                    { MainStat.Dexterity, 4 },
                    { MainStat.Speed, 3 },
                    { MainStat.Weight, 10 }
                }),
            new Item(17, "shoulders_warlock_orc", "Orcish Night Shoulders", "Shoulders", "None", Profession.Warlock, 240,
                new Dictionary<MainStat, int>(){
                    { MainStat.Stamina, 3 },
                    { MainStat.Wisdom, 3 },
                    { MainStat.Intelligence, 5 },
                    { MainStat.Strength, 0 },
                    { MainStat.Dexterity, 3 },
                    { MainStat.Speed, 2 },
                    { MainStat.Weight, 15 }
                }),
            new Item(18, "troll_shoulder_steel", "Trollish Steel Shoulders", "Shoulders", "None", Profession.All, 180,
                new Dictionary<MainStat, int>()
                {
                    { MainStat.Stamina, 0 },
                    { MainStat.Wisdom, 0 },
                    { MainStat.Intelligence, 0 },
                    { MainStat.Strength, 0 },
                    { MainStat.Dexterity, 0 },
                    { MainStat.Speed, 0 },
                    { MainStat.Weight, 0 },
                }),
            new Item(19, "troll_shoulder_chain", "Trollish Chain Shoulders", "Shoulders", "None", Profession.All, 180,
                new Dictionary<MainStat, int>()
                {
                    { MainStat.Stamina, 0 },
                    { MainStat.Wisdom, 0 },
                    { MainStat.Intelligence, 0 },
                    { MainStat.Strength, 0 },
                    { MainStat.Dexterity, 0 },
                    { MainStat.Speed, 0 },
                    { MainStat.Weight, 0 },
                }),
            new Item(20, "troll_spear_offhand", "Trollish Secondary Spear", "Spear (off-hand)", "None", Profession.Warrior, 0,
                new Dictionary<MainStat, int>()
                {
                    { MainStat.Stamina, 0 },
                    { MainStat.Wisdom, 0 },
                    { MainStat.Intelligence, 0 },
                    { MainStat.Strength, 0 },
                    { MainStat.Dexterity, 0 },
                    { MainStat.Speed, 0 },
                    { MainStat.Weight, 0 },
                    { MainStat.AttackMin, 10 },
                    { MainStat.AttackMax, 60 },
                    { MainStat.AttackSpeed, 100 }
                }),
            new Item(21, "troll_spear_mainhand", "Trollish Main Spear", "Spear (main-hand)", "Blade Dance", Profession.Warrior, 0,
                new Dictionary<MainStat, int>()
                {
                    { MainStat.Stamina, 0 },
                    { MainStat.Wisdom, 0 },
                    { MainStat.Intelligence, 0 },
                    { MainStat.Strength, 0 },
                    { MainStat.Dexterity, 0 },
                    { MainStat.Speed, 0 },
                    { MainStat.Weight, 0 },
                    { MainStat.AttackMin, 10 },
                    { MainStat.AttackMax, 60 },
                    { MainStat.AttackSpeed, 100 },
                }),
            new Item(22, "troll_axe", "Trollish Axe", "Axe (main-hand)", "Blade Dance", Profession.Warrior, 0,
                new Dictionary<MainStat, int>()
                {
                    { MainStat.Stamina, 0 },
                    { MainStat.Wisdom, 0 },
                    { MainStat.Intelligence, 0 },
                    { MainStat.Strength, 0 },
                    { MainStat.Dexterity, 0 },
                    { MainStat.Speed, 0 },
                    { MainStat.Weight, 0 },
                    { MainStat.AttackMin, 10 },
                    { MainStat.AttackMax, 60 },
                    { MainStat.AttackSpeed, 100 }
                }),
            new Item(23, "staff_fire_orc", "Heart of the Ice Wyvern", "Ice Staff (2H)", "Avalanche", Profession.Mage, 160,
                new Dictionary<MainStat, int>(){
                    { MainStat.Stamina, 0 },
                    { MainStat.Wisdom, 0 },
                    { MainStat.Intelligence, 0 },
                    { MainStat.Strength, 0 },
                    { MainStat.Dexterity, 0 },
                    { MainStat.Speed, 0 },
                    { MainStat.Weight, 0 },
                    { MainStat.AttackMin, 1 },
                    { MainStat.AttackMax, 40 },
                    { MainStat.AttackSpeed, 75 },
                    { MainStat.AttackMana, 200 }
                }, DamageType.Ice),
            new Item(24, "staff_fire_orc", "Heart of the Storm Wyvern", "Thunder Staff (2H)", "Thunderstorm", Profession.Mage, 160,
                new Dictionary<MainStat, int>(){
                    { MainStat.Stamina, 0 },
                    { MainStat.Wisdom, 0 },
                    { MainStat.Intelligence, 0 },
                    { MainStat.Strength, 0 },
                    { MainStat.Dexterity, 0 },
                    { MainStat.Speed, 0 },
                    { MainStat.Weight, 0 },
                    { MainStat.AttackMin, 1 },
                    { MainStat.AttackMax, 40 },
                    { MainStat.AttackSpeed, 150 },
                    { MainStat.AttackMana, 200 }
                }, DamageType.Thunder),
            new Item(25, "axe_orc", "Skullsplitter", "Axe (2H)", "Axe Throw", Profession.Warrior, 180,
                new Dictionary<MainStat, int>()
                {
                    { MainStat.Stamina, 16 },
                    { MainStat.Wisdom, 0 },
                    { MainStat.Intelligence, 0 },
                    { MainStat.Strength, 10 },
                    { MainStat.Dexterity, 2 },
                    { MainStat.Speed, 2 },
                    { MainStat.Weight, 120 },
                    { MainStat.AttackMin, 4 },
                    { MainStat.AttackMax, 8 },
                    { MainStat.AttackSpeed, 75 },
                    { MainStat.AttackMana, 50 }
                }),
            new Item(26, "staff_ice_orc", "Orcish Staff of Frost", "Ice Staff (2H)", "Avalanche", Profession.Mage, 160,
                new Dictionary<MainStat, int>(){
                    { MainStat.Stamina, 8 },
                    { MainStat.Wisdom, 2 },
                    { MainStat.Intelligence, 2 },
                    { MainStat.Strength, 0 },
                    { MainStat.Dexterity, 6 },
                    { MainStat.Speed, 0 },
                    { MainStat.Weight, 50 },
                    { MainStat.AttackMin, 2 },
                    { MainStat.AttackMax, 4 },
                    { MainStat.AttackSpeed, 35 },
                    { MainStat.AttackMana, 150 }
                }, DamageType.Ice),
            new Item(27, "staff_ice_orc_elite", "Orcish Staff of Winter", "Ice Staff (2H)", "Blizzard", Profession.Mage, 260,
                new Dictionary<MainStat, int>(){
                    { MainStat.Stamina, 40 },
                    { MainStat.Wisdom, 20 },
                    { MainStat.Intelligence, 20 },
                    { MainStat.Strength, 0 },
                    { MainStat.Dexterity, 10 },
                    { MainStat.Speed, 4 },
                    { MainStat.Weight, 50 },
                    { MainStat.AttackMin, 4 },
                    { MainStat.AttackMax, 8 },
                    { MainStat.AttackSpeed, 50 },
                    { MainStat.AttackMana, 300 }
                }, DamageType.Ice),
            new Item(28, "helmet_white", "White Orc Helmet", "Helmet", "None", Profession.All, 200,
                new Dictionary<MainStat, int>(){
                    { MainStat.Stamina, 12 },
                    { MainStat.Wisdom, 5 },
                    { MainStat.Intelligence, 10 },
                    { MainStat.Strength, 0 },
                    { MainStat.Dexterity, 4 },
                    { MainStat.Speed, 2 },
                    { MainStat.Weight, 40 }
                }),
            new Item(29, "shoulders_white", "White Orc Shoulders", "Shoulders", "None", Profession.All, 180,
                new Dictionary<MainStat, int>(){
                    { MainStat.Stamina, 10 },
                    { MainStat.Wisdom, 4 },
                    { MainStat.Intelligence, 8 },
                    { MainStat.Strength, 0 },
                    { MainStat.Dexterity, 3 },
                    { MainStat.Speed, 1 },
                    { MainStat.Weight, 30 }
                }),
            new Item(30, "staff_acolyte_orc", "Acolyte Staff", "Holy Staff (2H)", "Call of the Rimu", Profession.Priest, 210,
                new Dictionary<MainStat, int>(){
                    { MainStat.Stamina, 12 },
                    { MainStat.Wisdom, 6 },
                    { MainStat.Intelligence, 5 },
                    { MainStat.Strength, 4 },
                    { MainStat.Dexterity, 2 },
                    { MainStat.Speed, 4 },
                    { MainStat.Weight, 80 },
                    { MainStat.AttackMin, 2 },
                    { MainStat.AttackMax, 4 },
                    { MainStat.AttackSpeed, 60 }
                }, DamageType.Holy),
            new Item(31, "bow_bone", "Bone Bow", "Bow (2H)", "Staggering Shot", Profession.Archer, 200,
                new Dictionary<MainStat, int>()
                {
                    { MainStat.Stamina, 10 },
                    { MainStat.Wisdom, 4 },
                    { MainStat.Intelligence, 0 },
                    { MainStat.Strength, 0 },
                    { MainStat.Dexterity, 10 },
                    { MainStat.Speed, 6 },
                    { MainStat.Weight, 20 },
                    { MainStat.AttackMin, 10 },
                    { MainStat.AttackMax, 15 },
                    { MainStat.AttackSpeed, 75 },
                    { MainStat.AttackMana, 25 }
                }),
            new Item(32, "shoulders_dark_quiver", "Dark Fire Quiver", "Shoulders", "None", Profession.Archer, 200,
                new Dictionary<MainStat, int>(){
                    { MainStat.Stamina, 4 },
                    { MainStat.Wisdom, 8 },
                    { MainStat.Intelligence, 10 },
                    { MainStat.Strength, 0 },
                    { MainStat.Dexterity, 6 },
                    { MainStat.Speed, 4 },
                    { MainStat.Weight, 10 }
                }, new Dictionary<string, int>(){{"Fire Arrows", 25}}),
            new Item(33, "weapon_dagger_firefang", "Firefang", "Dagger (main-hand)", "Meteor Strike", Profession.Thief, 250,
                new Dictionary<MainStat, int>(){
                    { MainStat.Stamina, 10 },
                    { MainStat.Wisdom, 0 },
                    { MainStat.Intelligence, 8 },
                    { MainStat.Strength, 4 },
                    { MainStat.Dexterity, 6 },
                    { MainStat.Speed, 4 },
                    { MainStat.Weight, 35 },
                    { MainStat.AttackMin, 8 },
                    { MainStat.AttackMax, 12 },
                    { MainStat.AttackSpeed, 200 },
                    { MainStat.AttackMana, 80 }
                }, DamageType.Fire),
            new Item(34, "weapon_offhand_dagger_firefang", "Burning Blade Dagger", "Dagger (off-hand)", "None", Profession.Thief, 250,
                new Dictionary<MainStat, int>(){
                    { MainStat.Stamina, 10 },
                    { MainStat.Wisdom, 0 },
                    { MainStat.Intelligence, 8 },
                    { MainStat.Strength, 4 },
                    { MainStat.Dexterity, 6 },
                    { MainStat.Speed, 4 },
                    { MainStat.Weight, 35 },
                    { MainStat.AttackMin, 8 },
                    { MainStat.AttackMax, 12 },
                    { MainStat.AttackSpeed, 200 }},
                new Dictionary<string, int>(){{"Burning Blade", 25}}, DamageType.Fire),
            new Item(35, "helmet_white", "Strong White Orc Helmet", "Helmet", "None", Profession.All, 200,
                new Dictionary<MainStat, int>(){
                    { MainStat.Stamina, 12 },
                    { MainStat.Wisdom, 5 },
                    { MainStat.Intelligence, 0 },
                    { MainStat.Strength, 10 },
                    { MainStat.Dexterity, 4 },
                    { MainStat.Speed, 3 },
                    { MainStat.Weight, 50 }
                }),
            new Item(36, "shoulders_white", "Strong White Orc Shoulders", "Shoulders", "None", Profession.All, 180,
                new Dictionary<MainStat, int>(){
                    { MainStat.Stamina, 10 },
                    { MainStat.Wisdom, 4 },
                    { MainStat.Intelligence, 0 },
                    { MainStat.Strength, 8 },
                    { MainStat.Dexterity, 3 },
                    { MainStat.Speed, 2 },
                    { MainStat.Weight, 30 }
                }),
            new Item(37, "troll_helmet", "Trollish Helmet", "Helmet", "None", Profession.All, 180,
                new Dictionary<MainStat, int>()
                {
                    { MainStat.Stamina, 0 },
                    { MainStat.Wisdom, 0 },
                    { MainStat.Intelligence, 0 },
                    { MainStat.Strength, 0 },
                    { MainStat.Dexterity, 0 },
                    { MainStat.Speed, 0 },
                    { MainStat.Weight, 0 },
                }),
            new Item(38, "weapon_dagger", "Spider Fang", "Dagger (main-hand)", "Nightfall", Profession.Thief, 110,
                new Dictionary<MainStat, int>()
                {
                    { MainStat.Stamina, 0 },
                    { MainStat.Wisdom, 0 },
                    { MainStat.Intelligence, 0 },
                    { MainStat.Strength, 0 },
                    { MainStat.Dexterity, 0 },
                    { MainStat.Speed, 0 },
                    { MainStat.Weight, 0 },
                    { MainStat.AttackMin, 10 },
                    { MainStat.AttackMax, 30 },
                    { MainStat.AttackSpeed, 120 },
                    { MainStat.AttackMana, 180},
                }),
            new Item(39, "staff_fire_orc", "Heart of the Forge Demon", "Fire Staff (2H)", "Avatar of Fire", Profession.Mage, 160,
                new Dictionary<MainStat, int>(){
                    { MainStat.Stamina, 0 },
                    { MainStat.Wisdom, 0 },
                    { MainStat.Intelligence, 0 },
                    { MainStat.Strength, 0 },
                    { MainStat.Dexterity, 0 },
                    { MainStat.Speed, 0 },
                    { MainStat.Weight, 0 },
                    { MainStat.AttackMin, 1 },
                    { MainStat.AttackMax, 40 },
                    { MainStat.AttackSpeed, 100 },
                    { MainStat.AttackMana, 500 }
                }, DamageType.Fire),
            new Item(40, "hammer_orc", "Orcish Worldbreaker", "Hammer (2H)", "Earthquake", Profession.Warrior, 100,
                new Dictionary<MainStat, int>(){
                    { MainStat.Stamina, 40 },
                    { MainStat.Wisdom, 2 },
                    { MainStat.Intelligence, 0 },
                    { MainStat.Strength, 4 },
                    { MainStat.Dexterity, 0 },
                    { MainStat.Speed, 2 },
                    { MainStat.Weight, 200 },
                    { MainStat.AttackMin, 10 },
                    { MainStat.AttackMax, 20 },
                    { MainStat.AttackSpeed, 65 },
                    { MainStat.AttackMana, 150 }
                }),
        };
    }
}
