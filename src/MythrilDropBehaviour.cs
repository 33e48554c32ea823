using UnityEngine;

/// <summary>
/// Shows the mythril an enemy dropped where it fell, tinted in the colour of its rarity, the way an
/// item drop is shown. The mythril is already counted in the battle's loot.
/// </summary>
public class MythrilDropBehaviour : ItemDropBehaviour
{
    [HideInInspector] public string rarity;

    protected override void Start()
    {
        _renderer = GetComponent<SpriteRenderer>();
        _renderer.color = ItemHelpers.Instance.GetRarityColor(rarity);
    }
}
