using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Looks up the game's text in its tables: plain files in Localization/, one per table, each line
/// "key&lt;TAB&gt;text" with \n for a line break. A key with no entry shows as the key itself.
/// </summary>
public class LocalizationManager : MonoBehaviour
{
    public static LocalizationManager Instance;

    // Languages whose names come from fixed tables: dwarves cannot be renamed freely there and
    // veterans take a name from the "Dwarf Veterans" table.
    private static readonly List<string> LimitedNamingLanguages = new List<string> { "zh", "ja", "ko" };

    public string language = "en";

    private readonly Dictionary<string, Dictionary<string, string>> _tables = new Dictionary<string, Dictionary<string, string>>();

    private void Awake()
    {
        if (Instance != null)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    private Dictionary<string, string> GetTable(string table)
    {
        if (_tables.TryGetValue(table, out Dictionary<string, string> entries))
        {
            return entries;
        }

        entries = new Dictionary<string, string>();
        string path = Path.Combine(System.AppContext.BaseDirectory, "Localization", table + ".txt");
        if (File.Exists(path))
        {
            foreach (string line in File.ReadAllLines(path))
            {
                int tab = line.IndexOf('\t');
                if (tab > 0)
                {
                    entries[line.Substring(0, tab)] = line.Substring(tab + 1).Replace("\\n", "\n");
                }
            }
        }

        _tables[table] = entries;
        return entries;
    }

    public string GetLocalizedString(string table, string key, bool logMissing = false)
    {
        if (GetTable(table).TryGetValue(key, out string text))
        {
            return text;
        }

        if (logMissing)
        {
            Debug.LogWarning("No entry for \"" + key + "\" in table " + table);
        }

        return key;
    }

    public bool LocalizationEntryExists(string table, string key)
    {
        return GetTable(table).ContainsKey(key);
    }

    public string SearchLocalizedString(string key, List<string> tables)
    {
        foreach (string table in tables)
        {
            if (LocalizationEntryExists(table, key))
            {
                return GetLocalizedString(table, key);
            }
        }

        return "other";
    }

    public bool IsNamingLimited()
    {
        return LimitedNamingLanguages.Contains(language);
    }

    public bool IsVeteranNameStatic()
    {
        return LimitedNamingLanguages.Contains(language);
    }
}
