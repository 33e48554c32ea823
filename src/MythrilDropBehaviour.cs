using UnityEngine;

/// <summary>
/// Shows the mythril an enemy dropped where it fell, tinted in the colour of its rarity: it rises for
/// a while, fades out and is removed. The mythril is already counted in the battle's loot.
/// </summary>
public class MythrilDropBehaviour : MonoBehaviour
{
    [HideInInspector] public string rarity;

    private SpriteRenderer _renderer;
    private float _showTimer = 2f;

    private static float RISE_SPEED = 0.3f;
    private static float FADE_SPEED = 1f;

    private void Start()
    {
        _renderer = GetComponent<SpriteRenderer>();
        _renderer.color = ItemHelpers.Instance.GetRarityColor(rarity);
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
