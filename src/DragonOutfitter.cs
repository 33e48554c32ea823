using UnityEngine;

/// <summary>
/// Outfitter for dragons: one animated body, drawn from the prefab's animator pairs, with no
/// gear to dress.
/// </summary>
public class DragonOutfitter : DwarfOutfitter
{
    public void CreateDragonFromData(Dwarf dragonData)
    {
        _dwarfData = dragonData;
        _mpb = new MaterialPropertyBlock();
        InitAnimators();

        _rendererBody = GetRenderer(AnimatorRole.Body);
        originalMaterial = _rendererBody.material;
        _flashRenderers.Add(_rendererBody);

        poisonEffectPS.GetComponent<ParticleSystemRenderer>().sortingLayerID = SortingLayer.NameToID("Char " + _drawingLayer);
    }
}
