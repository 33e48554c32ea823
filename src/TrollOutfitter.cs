using System;
using UnityEngine;

/// <summary>
/// Outfitter for trolls: the troll's own body is drawn in its prefab, and only its gear is dressed
/// from the data.
/// </summary>
public class TrollOutfitter : DwarfOutfitter
{
    private static readonly string[] GEAR = { "Helmet", "Shoulders", "WeaponMainhand", "WeaponOffhand", "Shield" };

    public void CreateTrollFromData(Dwarf trollData)
    {
        CreateDwarfFromData(trollData);
    }

    protected override Sprite GetPartSprite(SpriteRenderer part)
    {
        return Array.IndexOf(GEAR, part.name) >= 0 ? base.GetPartSprite(part) : part.sprite;
    }
}
