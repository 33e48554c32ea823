/*
 * Flashes a sprite with a per-instance copy of a glow material, tweening its color from an
 * over-bright white (white times 16) down to black over half a second. The object is then
 * destroyed after 1.3 seconds, and OnDestroy frees the copied material.
 */
using DG.Tweening;
using UnityEngine;

public class InfernoBehaviour : MonoBehaviour
{
    [SerializeField]
    public Material glowMaterialBase;
    private Material _glowMaterial;
    private SpriteRenderer _spriteRenderer;

    
    private void Awake()
    {
        _glowMaterial = Instantiate(glowMaterialBase);
        _glowMaterial.color = Color.white;
        _spriteRenderer = GetComponent<SpriteRenderer>();
    }

    private void Start()
    {
        _spriteRenderer.material = _glowMaterial;
        
        _spriteRenderer.material.DOColor(Color.black, "_Color", 0.5f).From(Color.white * Mathf.Pow(2, 4), true);
        Destroy(gameObject, 1.3f);
    }

    private void OnDestroy()
    {
        Destroy(_glowMaterial);
    }
    
}
