using UnityEngine;

namespace Common.Display
{
    /// <summary>
    /// The glyph set a navigation layer shows for its controller hints.
    /// </summary>
    public class GlyphSelection : MonoBehaviour
    {
    }
}
