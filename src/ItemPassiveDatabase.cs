using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Scene-persistent singleton holding the passive traits: the veteran passives a veteran recruit
/// rolls, and the three champion hearts. A passive sits in the dwarf's "Passive" slot; combat
/// recognises it by its title.
/// </summary>
public class ItemPassiveDatabase : MonoBehaviour
{
    public static ItemPassiveDatabase Instance;

    public List<Item> passives = new List<Item>();

    public List<Item> championPassives = new List<Item>();

    private void Awake()
    {
        if (Instance != null)
        {
            Destroy(gameObject);
        }
        else
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
            BuildDatabase();
        }
    }

    public Item GetRandomPassiveItem()
    {
        return new Item(passives[Random.Range(0, passives.Count)]);
    }

    /// <summary>
    /// A copy of the champion heart with that title ("Heart of Darkness", "Heart of Fire", "Heart
    /// of Thunder"), or null.
    /// </summary>
    public Item GetChampionPassive(string title)
    {
        Item passive = championPassives.Find(item => item.title == title);
        return passive == null ? null : new Item(passive);
    }

    private static Item Passive(int id, string sprite, string title)
    {
        return new Item(id, sprite, title, "Passive", 0);
    }

    private void BuildDatabase()
    {
        passives = new List<Item>
        {
            Passive(3000, "passive_agile", "Agile"),
            Passive(3001, "passive_alcoholic", "Alcoholic"),
            Passive(3002, "passive_berserker", "Berserker"),
            Passive(3003, "passive_fast_reflexes", "Fast Reflexes"),
            Passive(3004, "passive_quick_learner", "Quick Learner"),
            Passive(3005, "passive_rage", "Rage"),
            Passive(3006, "passive_retaliation", "Retaliation"),
            Passive(3007, "passive_sharp", "Sharp"),
            Passive(3008, "passive_lightning_rod", "Lightning Rod")
        };
        // A passive's strength, where it has one, is the special stat named after it. Rage 50:
        // below half health the damage is x1.5.
        passives[5].specialStats.Add("Rage", 50);
        passives[5].InitChecksum();

        championPassives = new List<Item>
        {
            Passive(3100, "heart_of_darkness", "Heart of Darkness"),
            Passive(3101, "heart_of_fire", "Heart of Fire"),
            Passive(3102, "heart_of_thunder", "Heart of Thunder")
        };
    }
}
