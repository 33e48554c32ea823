using System;
using UnityEngine;

/// <summary>
/// An animator of a battle unit with the renderer it draws on, listed on the unit's outfitter.
/// </summary>
[Serializable]
public class AnimatorPair
{
    public AnimatorRole role;
    public Animator animator;
    public SpriteRenderer spriteRenderer;
}
