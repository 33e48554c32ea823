using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Battle HUD: a portrait for each of the player's dwarves, with its look, its name and its
/// health and mana. The first child is the inactive portrait the others are copied from, so the
/// first dwarf's portrait is child 1, the one DeployDwarfs selects. A portrait is a Selectable
/// with images named after the drawn parts, a text, and the filled Images "Health" and "Mana".
/// </summary>
public class DwarfPortraitCreator : MonoBehaviour
{
    private class Portrait
    {
        public DwarfStats dwarfStats;
        public Image health;
        public Image mana;
    }

    private List<Portrait> _portraits = new List<Portrait>();

    public void CreateDwarfPortrait(DwarfStats dwarfStats, Dwarf dwarfData, DwarfCombat dwarfCombat)
    {
        GameObject portrait = Instantiate(transform.GetChild(0).gameObject, transform);
        portrait.name = "Portrait " + dwarfData.name;
        portrait.SetActive(true);

        foreach (Image image in portrait.GetComponentsInChildren<Image>())
        {
            if (Array.IndexOf(DwarfOutfitter.PARTS, image.name) >= 0)
            {
                image.sprite = dwarfData.GetSpriteFromName(image.name);
                // An empty gear slot shows nothing.
                image.enabled = image.sprite != null;
            }
        }
        portrait.GetComponentInChildren<TMP_Text>().text = dwarfData.name;

        _portraits.Add(new Portrait
        {
            dwarfStats = dwarfStats,
            health = portrait.transform.Find("Health").GetComponent<Image>(),
            mana = portrait.transform.Find("Mana").GetComponent<Image>()
        });
    }

    private void Update()
    {
        foreach (Portrait portrait in _portraits)
        {
            portrait.health.fillAmount = Mathf.Clamp01(portrait.dwarfStats.getCurrentHealth() / portrait.dwarfStats.getBaseHealth());
            portrait.mana.fillAmount = portrait.dwarfStats.getManaPerc();
        }
    }
}
