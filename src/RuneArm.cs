using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One arm (path) of the rune circle: a row of rune slots that grows one property. The points
/// invested in the path are the points invested in its slots.
/// </summary>
public class RuneArm : MonoBehaviour
{
    public RuneArmProperty property;
    public List<int> slotIds = new List<int>();

    public int GetInvestedPoints()
    {
        int points = 0;
        foreach (int slotId in slotIds)
        {
            RuneCircleManager.Instance.slotPoints.TryGetValue(slotId, out int slotPoints);
            points += slotPoints;
        }
        return points;
    }
}
