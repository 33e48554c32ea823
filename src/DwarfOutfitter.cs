using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The look of a battle unit: it dresses the unit from its data (the sprite of each drawn part,
/// their colour and sorting layer), keeps the effect animators drawn over it, and shows the
/// flash, frozen and fallen looks that BodyAnimation asks for. Each drawn part is a child
/// renderer named after the part, as in Dwarf.GetSpriteFromName.
/// </summary>
public class DwarfOutfitter : MonoBehaviour
{
    // The animators of the unit with their renderers: every effect role and the body.
    [SerializeField] protected List<AnimatorPair> animatorPairs = new List<AnimatorPair>();
    [SerializeField] protected Material ultimateOutlineMaterial;
    [SerializeField] protected ParticleSystem poisonEffectPS;

    protected Dictionary<AnimatorRole, AnimatorPair> animatorLookup;

    protected Dwarf _dwarfData;
    protected MaterialPropertyBlock _mpb;
    protected Material originalMaterial;
    protected int _drawingLayer;

    protected Animator _hitAnimator;
    protected Animator _healEffectAnimator;
    protected Animator _chargeAnimator;
    protected Animator _burnAnimator;
    protected Animator _freezeAnimator;
    protected Animator _shockAnimator;
    protected Animator _bodyAnimator;

    protected SpriteRenderer _rendererBody;
    protected SpriteRenderer _rendererMainHand;
    // The renderers that flash and take the unit's colour: its drawn parts.
    protected List<SpriteRenderer> _flashRenderers = new List<SpriteRenderer>();

    protected Coroutine _flashRoutine;

    // The parts a dwarf is drawn from, in the names Dwarf.GetSpriteFromName knows; its portrait
    // shows them too.
    public static readonly string[] PARTS = { "Body", "Face", "Hair", "Helmet", "Shoulders", "Mainhand", "WeaponMainhand", "Offhand", "WeaponOffhand", "Shield" };
    protected static float FLASH_DURATION = 0.15f;
    protected static Color FROZEN_COLOR = new Color(0.55f, 0.8f, 1f);
    protected static Color FALLEN_COLOR = new Color(0.45f, 0.45f, 0.45f);

    /// <summary>
    /// Everything the unit draws goes on the sorting layer "Char N"; BodyAnimation and the
    /// projectiles aimed at the unit read N back from the body.
    /// </summary>
    public void SetDrawingLayer(int drawingLayer)
    {
        _drawingLayer = drawingLayer;
    }

    public void CreateDwarfFromData(Dwarf dwarfData)
    {
        _dwarfData = dwarfData;
        _mpb = new MaterialPropertyBlock();
        InitAnimators();

        int sortingLayerID = SortingLayer.NameToID("Char " + _drawingLayer);
        foreach (SpriteRenderer rend in GetComponentsInChildren<SpriteRenderer>())
        {
            if (Array.IndexOf(PARTS, rend.name) < 0)
            {
                continue;
            }
            rend.sprite = GetPartSprite(rend);
            // An empty gear slot draws nothing.
            rend.enabled = rend.sprite != null;
            rend.color = Color.white;
            rend.sortingLayerID = sortingLayerID;
            _flashRenderers.Add(rend);
            if (rend.name == "Body")
            {
                _rendererBody = rend;
            }
            else if (rend.name == "Mainhand")
            {
                _rendererMainHand = rend;
            }
        }
        originalMaterial = _rendererBody.material;

        poisonEffectPS.GetComponent<ParticleSystemRenderer>().sortingLayerID = sortingLayerID;
    }

    /// <summary>
    /// The sprite a drawn part shows; null leaves the part empty.
    /// </summary>
    protected virtual Sprite GetPartSprite(SpriteRenderer part)
    {
        return _dwarfData.GetSpriteFromName(part.name);
    }

    /// <summary>
    /// Builds the animator lookup from the listed pairs and takes the effect and body animators
    /// from it, so the prefab must list every effect role and the body. Only the hit and heal
    /// effects run from the start; each renderer is shown while its animator runs.
    /// </summary>
    protected void InitAnimators()
    {
        animatorLookup = new Dictionary<AnimatorRole, AnimatorPair>();
        foreach (AnimatorPair pair in animatorPairs)
        {
            if (!animatorLookup.ContainsKey(pair.role))
            {
                animatorLookup.Add(pair.role, pair);
            }
        }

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

        foreach (AnimatorPair pair in animatorPairs)
        {
            pair.spriteRenderer.sortingLayerID = SortingLayer.NameToID("Char " + _drawingLayer);
            pair.spriteRenderer.enabled = pair.animator.enabled;
        }
    }

    /// <summary>
    /// The animator listed for the role, or null when the prefab lists none.
    /// </summary>
    protected Animator GetAnimator(AnimatorRole role)
    {
        return animatorLookup.TryGetValue(role, out AnimatorPair pair) ? pair.animator : null;
    }

    protected SpriteRenderer GetRenderer(AnimatorRole role)
    {
        return animatorLookup.TryGetValue(role, out AnimatorPair pair) ? pair.spriteRenderer : null;
    }

    public virtual void SetRendererColor(Color color)
    {
        foreach (SpriteRenderer rend in _flashRenderers)
        {
            rend.color = color;
        }
    }

    /// <summary>
    /// The unit lights up in the colour and fades back; a new flash replaces a running one.
    /// </summary>
    public virtual void Flash(Color color)
    {
        if (_flashRoutine != null)
        {
            StopCoroutine(_flashRoutine);
        }
        _flashRoutine = StartCoroutine(FlashRoutine(color));
    }

    /// <summary>
    /// The flash is drawn by the sprite material from the property block: _FlashColor, and
    /// _FlashAmount from 1 (all flash colour) down to 0.
    /// </summary>
    protected IEnumerator FlashRoutine(Color color)
    {
        float timer = 0f;
        while (timer < FLASH_DURATION)
        {
            SetFlashAmount(color, 1f - timer / FLASH_DURATION);
            timer += Time.deltaTime;
            yield return null;
        }
        SetFlashAmount(color, 0f);
        _flashRoutine = null;
    }

    private void SetFlashAmount(Color color, float amount)
    {
        _mpb.SetColor("_FlashColor", color);
        _mpb.SetFloat("_FlashAmount", amount);
        foreach (SpriteRenderer rend in _flashRenderers)
        {
            rend.SetPropertyBlock(_mpb);
        }
    }

    /// <summary>
    /// The fallen unit stops flashing, its effects go out and it turns grey; the body keeps
    /// lying where BodyAnimation dropped it.
    /// </summary>
    public virtual void Death()
    {
        if (_flashRoutine != null)
        {
            StopCoroutine(_flashRoutine);
            SetFlashAmount(Color.white, 0f);
            _flashRoutine = null;
        }
        foreach (AnimatorPair pair in animatorPairs)
        {
            if (pair.role != AnimatorRole.Body && pair.role != AnimatorRole.Hand)
            {
                pair.animator.enabled = false;
                pair.spriteRenderer.enabled = false;
            }
        }
        SetRendererColor(FALLEN_COLOR);
    }

    /// <summary>
    /// A frozen unit shows the ice effect over an icy tint.
    /// </summary>
    public virtual void Freeze(bool isFrozen)
    {
        _freezeAnimator.enabled = isFrozen;
        GetRenderer(AnimatorRole.FreezeEffect).enabled = isFrozen;
        SetRendererColor(isFrozen ? FROZEN_COLOR : Color.white);
    }
}
