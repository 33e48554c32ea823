using UnityEngine;

/// <summary>
/// The body of a dwarf on the results screen, a child of its DwarfItem: it breathes in its idle
/// pose, and a fallen dwarf lies still.
/// </summary>
public class DwarfItemBodyAnimation : MonoBehaviour
{
    private Animator _animator;
    private bool _breathing = true;

    private void Awake()
    {
        _animator = GetComponent<Animator>();
    }

    /// <summary>
    /// Stops or restarts the breathing; the pose stays where it is.
    /// </summary>
    public void SetBreathing(bool breathing)
    {
        _breathing = breathing;
        _animator.speed = breathing ? 1f : 0f;
    }

    public void UpdateDwarfBody(Dwarf dwarf)
    {
        _animator.Play(dwarf.hasFallen ? "fallen" : "idle");
        _animator.speed = _breathing ? 1f : 0f;
    }
}
