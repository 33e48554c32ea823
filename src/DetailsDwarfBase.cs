using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The dwarf's figure in the details window: each part image is named after the part it shows
/// (Body, Face, Hair, Helmet, Shoulders, WeaponMainhand, WeaponOffhand, Shield).
/// </summary>
public class DetailsDwarfBase : MonoBehaviour
{
    public List<Image> parts = new List<Image>();

    public void UpdateDwarf(Dwarf dwarf)
    {
        foreach (Image part in parts)
        {
            part.sprite = dwarf.GetSpriteFromName(part.gameObject.name);
            // An empty slot shows nothing.
            part.enabled = part.sprite != null;
        }
    }
}
