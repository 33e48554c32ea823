/*
 * Plays a short heal burst attached to a target: Start parents the object to target, plays the
 * explosion animation, moves it to a non-colliding layer and destroys it after one second.
 */
using UnityEngine;

public class HealProjectileBehaviour : Projectile
{
    private Animator _animator;
    private SpriteRenderer _renderer;

    public Transform target;

    private void Awake()
    {
        _animator = GetComponent<Animator>();
        _renderer = GetComponent<SpriteRenderer>();
        
        projectileType = ProjectileType.HealOrb;
    }

    private void Start()
    {
        // target must be assigned between instantiation and the first frame, because Start reads
        // it only once.
        transform.parent = target;
        _animator.Play("heal_explosion", 0);
        
        gameObject.layer = LayerMask.NameToLayer("IgnoreCollision");
        Destroy(gameObject, 1f);
    }

    void Update()
    {
        
    }
}
