/*
 * Builds and drives the sprites of a demon combatant. CreateDemonFromData stores the data and
 * indexes the inherited animator pairs by role. It then caches the effect, body and hand animators
 * and renderers, and puts every pair on the sorting layer named from _drawingLayer. Because of
 * that, SetDrawingLayer has to run before it. The outline methods swap the body and hand materials
 * and set a flag that Flash reads. Death hides every child animator and sprite renderer.
 */
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class DemonOutfitter : DwarfOutfitter
{
    /// <summary>
    /// True between ActivateOutline and DeactivateOutline. While it is set, Flash returns early, so
    /// no flash runs over the outline material.
    /// </summary>
    protected bool demonOutlineActive;

    public void CreateDemonFromData(Dwarf dwarfData)
    {
        _dwarfData = dwarfData;

        _mpb = new MaterialPropertyBlock();
        GetComponentsInChildren<Animator>();
        originalMaterial = GetComponentInChildren<SpriteRenderer>().material;

        poisonEffectPS.GetComponent<ParticleSystemRenderer>().sortingLayerID = SortingLayer.NameToID("Char " + _drawingLayer);

        float rngSkinVariation = Random.Range(0f, 1f);

        int raidInd = (int)MainManager.Instance.GetCurrentRaidTitle();

        animatorLookup = new Dictionary<AnimatorRole, AnimatorPair>();
        // Only the first pair listed for each role is kept. The ContainsKey check makes later
        // duplicates get skipped instead of making Add throw.
        foreach (var pair in animatorPairs)
        {
            if (!animatorLookup.ContainsKey(pair.role))
                animatorLookup.Add(pair.role, pair);
        }

        // The hit and heal animators start enabled, while the charge, burn, freeze and shock
        // animators start disabled. This has to happen before the final loop, which copies each
        // animator's enabled flag onto its renderer.
        _hitAnimator = GetAnimator(AnimatorRole.HitEffect);
        _hitAnimator.enabled = true;

        _healEffectAnimator = GetAnimator(AnimatorRole.HealEffect);
        _healEffectAnimator.enabled = true;

        _chargeAnimator = GetAnimator(AnimatorRole.ChargeEffect);
        _chargeAnimator.enabled = false;
        _burnAnimator = GetAnimator(AnimatorRole.BurnEffect);
        _burnAnimator.enabled = false;
        _freezeAnimator = GetAnimator(AnimatorRole.FreezeEffect);
        _freezeAnimator.enabled = false;
        _shockAnimator = GetAnimator(AnimatorRole.ShockEffect);
        _shockAnimator.enabled = false;

        _bodyAnimator = GetAnimator(AnimatorRole.Body);

        _rendererBody = GetRenderer(AnimatorRole.Body);
        _rendererMainHand = GetRenderer(AnimatorRole.Hand);

        _flashRenderers.Add(_rendererBody);
        _flashRenderers.Add(_rendererMainHand);

        // Each sprite renderer's visibility mirrors its animator. With the flags set above, the
        // hit and heal sprites show and the four status-effect sprites start hidden.
        foreach (var pair in animatorPairs)
        {
            pair.spriteRenderer.sortingLayerID = SortingLayer.NameToID("Char " + _drawingLayer);
            pair.spriteRenderer.enabled = pair.animator.enabled;
        }
    }


    /// <summary>
    /// Only the body and hand are tinted. The effect renderers keep their own colors.
    /// </summary>
    public override void SetRendererColor(UnityEngine.Color color)
    {
        _rendererBody.color = color;
        _rendererMainHand.color = color;
    }

    public void ActivateOutline()
    {
        demonOutlineActive = true;
        _rendererBody.material = ultimateOutlineMaterial;
        _rendererMainHand.material = ultimateOutlineMaterial;
    }

    public void DeactivateOutline()
    {
        demonOutlineActive = false;
        _rendererBody.material = originalMaterial;
        _rendererMainHand.material = originalMaterial;
    }

    public override void Flash(Color color)
    {
        if (demonOutlineActive) return;

        // Stopping a running flash before starting the new one keeps a single flash coroutine
        // alive, so a repeated hit restarts the flash instead of overlapping it.
        if (_flashRoutine != null)
            StopCoroutine(_flashRoutine);
        _flashRoutine = StartCoroutine(FlashRoutine(color));
    }

    public override void Death()
    {
        // The components are looked up fresh instead of through the cached role lookup, so effect
        // animators and renderers go dark too. GetComponentsInChildren without includeInactive
        // skips components on inactive GameObjects.
        var animators = GetComponentsInChildren<Animator>();
        foreach (Animator anim in animators)
        {
            anim.enabled = false;
        }

        var rends = GetComponentsInChildren<SpriteRenderer>();
        foreach (SpriteRenderer rend in rends)
        {
            rend.enabled = false;
        }
    }

    public override void Freeze(bool isFrozen)
    {
    }
}
