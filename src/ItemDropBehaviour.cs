using UnityEngine;

/// <summary>
/// Shows the item an enemy dropped where it fell: the icon rises for a while, fades out and is
/// removed. The item itself is already in the battle's loot.
/// </summary>
public class ItemDropBehaviour : MonoBehaviour
{
    [HideInInspector] public Item item;

    protected SpriteRenderer _renderer;
    private float _showTimer = 2f;

    private static float RISE_SPEED = 0.3f;
    private static float FADE_SPEED = 1f;

    protected virtual void Start()
    {
        _renderer = GetComponent<SpriteRenderer>();
        _renderer.sprite = item.icon;
    }

    private void Update()
    {
        transform.position += new Vector3(0f, RISE_SPEED * Time.deltaTime, 0f);
        _showTimer -= Time.deltaTime;
        if (_showTimer < 0f)
        {
            Color color = _renderer.color;
            color.a -= FADE_SPEED * Time.deltaTime;
            _renderer.color = color;
            if (color.a <= 0f)
            {
                Destroy(gameObject);
            }
        }
    }
}
