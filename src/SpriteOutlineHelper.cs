using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Values the outline sprite material needs from the image it outlines.
/// </summary>
public static class SpriteOutlineHelper
{
    /// <summary>
    /// The image's sprite within its texture as (min x, min y, max x, max y), each from 0 to 1,
    /// so the outline stays on that sprite of a sheet.
    /// </summary>
    public static Vector4 GetSpriteBounds(Image image)
    {
        Sprite sprite = image.sprite;
        Rect rect = sprite.rect;
        float width = sprite.texture.width;
        float height = sprite.texture.height;
        return new Vector4(rect.x / width, rect.y / height, (rect.x + rect.width) / width, (rect.y + rect.height) / height);
    }
}
