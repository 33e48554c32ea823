using System;
using UnityEngine;

namespace Platforms.Ui
{
    /// <summary>
    /// The screen as the canvases see it: its aspect ratio, and an event when the resolution or
    /// the orientation changes (checked each frame before the canvases are drawn).
    /// </summary>
    public static class CanvasHelper
    {
        private static int _width;
        private static int _height;

        public static event Action OnResolutionOrOrientationChanged;

        public static float AspectRatio => (float)Screen.width / Screen.height;

        [RuntimeInitializeOnLoadMethod]
        private static void Init()
        {
            _width = Screen.width;
            _height = Screen.height;
            Canvas.willRenderCanvases += CheckScreen;
        }

        private static void CheckScreen()
        {
            if (Screen.width == _width && Screen.height == _height)
            {
                return;
            }

            _width = Screen.width;
            _height = Screen.height;
            OnResolutionOrOrientationChanged?.Invoke();
        }
    }
}
