/*
 * Moves chosen UI transforms into a gamepad layout and back, and toggles groups of objects per
 * control scheme. Awake records each layout entry's starting parent, position or rect values,
 * rotation and scale before OnEnable first applies anything, so the recorded values are the
 * scene's own layout. On each enable and each control-scheme change, the layout entries run with
 * "is gamepad", then the device entries run with the current and previous scheme read from
 * MainManager. The snapshot is taken once, in Awake, so a revert always returns to that first
 * state.
 */
using System;
using UnityEngine;

namespace Platforms.Ui
{
    public class ControllerUiLayoutOverrider : MonoBehaviour
    {
        /// <summary>
        /// Holds one target's override and the snapshot used to put it back; StoreValues must run
        /// before Apply, or Apply(false) restores default zero values and a null parent.
        /// </summary>
        [System.Serializable]
        public class UiLayoutOverrideEntry
        {
            public Transform Target;

            public Transform NewParent;

            /// <summary>
            /// Added to the stored start position, in local or world space according to localSpace;
            /// it has no effect when StoreRectTransform is set.
            /// </summary>
            public Vector3 Offset = Vector3.zero;

            public bool localSpace;

            /// <summary>
            /// Takes precedence over localSpace: when set, only anchoredPosition and pivot (plus
            /// parent and scale) are recorded and restored, and no rotation is stored.
            /// </summary>
            public bool StoreRectTransform;

            private Vector3 _startPosition;

            private Vector3 _startScale;

            private Vector2 _startAnchoredPosition;

            private Vector2 _startPivot;

            private Quaternion _startRotation;

            private Transform _startParent;

            public void StoreValues()
            {
                if (StoreRectTransform)
                {
                    RectTransform rectTransform = Target.GetComponent<RectTransform>();
                    // A target without a RectTransform records nothing here, and Apply skips the
                    // same branch for it.
                    if (rectTransform != null)
                    {
                        _startAnchoredPosition = rectTransform.anchoredPosition;
                        _startPivot = rectTransform.pivot;
                    }
                }
                else if (localSpace)
                {
                    _startPosition = Target.localPosition;
                    _startRotation = Target.localRotation;
                }
                else
                {
                    _startPosition = Target.position;
                    _startRotation = Target.rotation;
                }

                _startScale = Target.localScale;
                // The parent is recorded in every mode so that Apply(false) can always reparent
                // back.
                _startParent = Target.parent;
            }

            /// <summary>
            /// Reparents and positions the target for the override (true) or restores the snapshot
            /// (false). Example: with localSpace, a start local position of (10, 0, 0) and an
            /// Offset of (0, -20, 0), the override gives local (10, -20, 0) under NewParent, and
            /// the revert gives (10, 0, 0) under the original parent.
            /// </summary>
            public void Apply(bool overrideActive)
            {
                if (overrideActive)
                {
                    if (NewParent != null)
                    {
                        // World position is kept during the reparent, so the local-space branch
                        // below sets localPosition relative to the new parent.
                        Target.SetParent(NewParent, true);
                    }

                    if (StoreRectTransform)
                    {
                        RectTransform rectTransform = Target.GetComponent<RectTransform>();
                        if (rectTransform != null)
                        {
                            // The override writes the same anchored position and pivot as a
                            // revert, without Offset, so in this mode only NewParent changes the
                            // layout.
                            rectTransform.anchoredPosition = _startAnchoredPosition;
                            rectTransform.pivot = _startPivot;
                        }
                    }
                    else if (localSpace)
                    {
                        Target.localPosition = _startPosition + Offset;
                    }
                    else
                    {
                        Target.position = _startPosition + Offset;
                    }

                    // Returns before the scale line at the end, so scale and rotation are written
                    // only on the revert path.
                    return;
                }
                else
                {
                    Target.SetParent(_startParent, true);
                    if (StoreRectTransform)
                    {
                        RectTransform rectTransform = Target.GetComponent<RectTransform>();
                        if (rectTransform != null)
                        {
                            rectTransform.anchoredPosition = _startAnchoredPosition;
                            rectTransform.pivot = _startPivot;
                        }
                    }
                    else if (localSpace)
                    {
                        Target.localPosition = _startPosition;
                        Target.localRotation = _startRotation;
                    }
                    else
                    {
                        Target.position = _startPosition;
                        Target.rotation = _startRotation;
                    }
                }

                Target.localScale = _startScale;
            }
        }

        /// <summary>
        /// Swaps two object groups around one control scheme: entering the scheme disables
        /// objectsToDisable and enables objectsToEnable, and leaving it does the reverse.
        /// </summary>
        [System.Serializable]
        public class InputDeviceChangeEntry
        {
            [SerializeField]
            private Common.EControlScheme _controlScheme;

            [SerializeField]
            private GameObject[] objectsToDisable;

            [SerializeField]
            private GameObject[] objectsToEnable;

            public void Apply(Common.EControlScheme currentScheme, Common.EControlScheme previousScheme)
            {
                // Acts only on transitions into or out of this entry's scheme; a switch between
                // two other schemes leaves its objects untouched.
                if (previousScheme != _controlScheme && currentScheme != _controlScheme)
                {
                    return;
                }

                // Example: with an entry scheme of Gamepad, a previous scheme of Gamepad and a
                // current scheme of Keyboard, this is false, so the disable list turns back on and
                // the enable list turns off.
                bool isSchemeActive = _controlScheme == currentScheme;
                foreach (GameObject objectToDisable in objectsToDisable)
                {
                    objectToDisable.SetActive(!isSchemeActive);
                }

                foreach (GameObject objectToEnable in objectsToEnable)
                {
                    objectToEnable.SetActive(isSchemeActive);
                }
            }
        }

        [SerializeField]
        private UiLayoutOverrideEntry[] _sceneOverrides;

        [Space(20f)]
        [SerializeField]
        [Tooltip("Entries for specific InputDevices (if Certain Buttons should just be visible for Controller for example")]
        private InputDeviceChangeEntry[] _inputDeviceOverrides;


        private void Awake()
        {
            StoreDefaultValues();
        }

        private void OnEnable()
        {
            MainManager.OnControlSchemeChanged += OnControlSchemeChanged;
            // Applied once right away so the layout matches the scheme already active when this
            // component is enabled, without waiting for the next change event.
            OnControlSchemeChanged(MainManager.CurrentControlScheme);
        }

        private void OnDisable()
        {
            MainManager.OnControlSchemeChanged -= OnControlSchemeChanged;
        }

        private void StoreDefaultValues()
        {
            foreach (UiLayoutOverrideEntry uiLayoutOverrideEntry in _sceneOverrides)
            {
                uiLayoutOverrideEntry.StoreValues();
            }
        }

        private void ApplyLayoutOverrides()
        {
            Common.EControlScheme currentControlScheme = MainManager.CurrentControlScheme;
            foreach (UiLayoutOverrideEntry uiLayoutOverrideEntry in _sceneOverrides)
            {
                // Only Gamepad counts as the override; every other scheme restores the stored
                // layout.
                uiLayoutOverrideEntry.Apply(currentControlScheme == Common.EControlScheme.Gamepad);
            }
        }

        private void ApplyInputDeviceOverrides()
        {
            foreach (InputDeviceChangeEntry inputDeviceChangeEntry in _inputDeviceOverrides)
            {
                // Both schemes come from MainManager, including on the direct call from OnEnable,
                // where the previous scheme belongs to the last switch.
                inputDeviceChangeEntry.Apply(MainManager.CurrentControlScheme, MainManager.PreviousControlScheme);
            }
        }

        private void OnControlSchemeChanged(Common.EControlScheme scheme)
        {
            // Layout entries run before device entries on every change.
            ApplyLayoutOverrides();
            ApplyInputDeviceOverrides();
        }
    }
}
