using UnityEngine;

/// <summary>
/// Marks a hit collider of a battle unit and leads hits on it to the unit's DwarfCombat.
/// </summary>
public class CombatDummy : MonoBehaviour
{
    /// <summary>
    /// The part of the body the collider covers; every hit collider covers the body.
    /// </summary>
    public enum DummyPosition
    {
        Body
    }

    public DummyPosition dummyPosition = DummyPosition.Body;

    private DwarfCombat _dwarfCombat;

    private void Awake()
    {
        _dwarfCombat = GetComponentInParent<DwarfCombat>();
    }

    public DwarfCombat GetCombatHandler()
    {
        return _dwarfCombat;
    }

    /// <summary>
    /// The unit, once it has finished setting up for combat; null before that or when it is gone.
    /// </summary>
    public DwarfCombat GetAvailableDwarfCombat()
    {
        if (_dwarfCombat == null || !_dwarfCombat.readyForCombat)
        {
            return null;
        }
        return _dwarfCombat;
    }
}
