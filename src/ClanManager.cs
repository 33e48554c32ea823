using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the clan's battle formations and the walking speeds its dwarves share in a phalanx.
/// </summary>
public class ClanManager : MonoBehaviour
{
    public static ClanManager Instance;

    public Dictionary<int, float> phalanxSpeeds = new Dictionary<int, float>();
    public Dictionary<ClanHelpers.Formation, List<int>> formations = new Dictionary<ClanHelpers.Formation, List<int>>();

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

    public void ClearPhalanxSpeeds()
    {
        phalanxSpeeds.Clear();
    }

    public void ClearAllFormations()
    {
        formations.Clear();
    }
}
