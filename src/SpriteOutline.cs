using UnityEngine;

/// <summary>
/// The outline drawn around a sprite by the outline sprite material; ShaderProperties holds the
/// ids of the material's properties that the code sets.
/// </summary>
public class SpriteOutline
{
    public static class ShaderProperties
    {
        // How far the outline is drawn inside the sprite's edge; negative draws it outside.
        public static readonly int Shrink = Shader.PropertyToID("_Shrink");
        // The sprite's part of its texture (min x, min y, max x, max y, in texture coordinates).
        public static readonly int SpriteBounds = Shader.PropertyToID("_SpriteBounds");
        public static readonly int WorldPosition = Shader.PropertyToID("_WorldPosition");
    }
}
