/*
 * On Android and iOS, picks the CanvasScaler reference resolution from the current aspect ratio
 * and picks again whenever CanvasHelper reports a resolution or orientation change; on other
 * platforms the scaler is left untouched.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Platforms.Ui
{
    public class MobileReferenceResolutionChanger : MonoBehaviour
    {
        [SerializeField]
        private Vector2 _defaultReferenceResolution = new Vector2(960f, 540f);

        [SerializeField]
        private Vector2 _mobileReferenceResolution = new Vector2(960f, 440f);

        [SerializeField]
        private Vector2 _mobileReferenceResolutionLargerThanTwo = new Vector2(960f, 440f);

        private CanvasScaler _canvasScaler;


        private void Awake()
        {
            _canvasScaler = GetComponent<CanvasScaler>();
        }

        private void OnEnable()
        {
            EPlatform currentPlatform = MainManager.CurrentPlatform;
            if (currentPlatform != EPlatform.Android && currentPlatform != EPlatform.Ios)
            {
                return;
            }
            CanvasHelper.OnResolutionOrOrientationChanged += OnScreenSizeChanged;
            OnScreenSizeChanged();
        }

        private void OnDisable()
        {
            EPlatform currentPlatform = MainManager.CurrentPlatform;
            // Uses the same platform check as OnEnable, so it unsubscribes only where OnEnable
            // subscribed.
            if (currentPlatform != EPlatform.Android && currentPlatform != EPlatform.Ios)
            {
                return;
            }

            CanvasHelper.OnResolutionOrOrientationChanged -= OnScreenSizeChanged;
        }

        private void OnScreenSizeChanged()
        {
            float aspectRatio = CanvasHelper.AspectRatio;
            bool isWide = aspectRatio >= 1.7f;
            bool isWiderThanTwo = aspectRatio >= 2f;
            // Ratios below 1.7 use the default, ratios from 1.7 up to 2 use the mobile value, and
            // ratios of 2 and above use the larger-than-two value; for example, 1.8 gives
            // _mobileReferenceResolution and 2.1 gives _mobileReferenceResolutionLargerThanTwo.
            _canvasScaler.referenceResolution = isWide ? isWiderThanTwo ? _mobileReferenceResolutionLargerThanTwo : _mobileReferenceResolution : _defaultReferenceResolution;
        }
    }
}
