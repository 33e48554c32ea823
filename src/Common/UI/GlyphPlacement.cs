/*
 * Where a glyph sits; None is 0, the default, and Down is 5.
 */
namespace Common.UI
{
    public enum GlyphPlacement
    {
        None,
        Inside,
        Left,
        Right,
        Up,
        Down
    }
}
