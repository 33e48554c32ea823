/*
 * Keeps a stack of UI navigation layers so that controller focus stays inside the topmost panel.
 * Enabling a regular layer pushes it onto the static Layers list and makes it current; disabling
 * it removes it, and the last remaining layer becomes current again. The single static sub-layer
 * slot joins the stack only through SelectSubLayer and leaves it through EscapeSubLayer. Switching
 * layers clears the selection, schedules a delayed selection on the new layer, then deselects the
 * old one, which makes its CanvasGroup non-interactable while a gamepad is in use. While current,
 * a layer records the last selected object so that it can restore it on return.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Common.Display;
using Rewired;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Platforms.Ui
{
    public class NavigationLayer : MonoBehaviour
    {
        /// <summary>
        /// Stack of enabled regular layers, with the most recently added one last; EscapeLayer
        /// falls back to its last element.
        /// </summary>
        public static readonly List<NavigationLayer> Layers = new List<NavigationLayer>();

        public Selectable FirstSelected;

        [SerializeField]
        private bool _rememberLastSelection;

        [SerializeField]
        private bool _isSubLayer;

        [SerializeField]
        private bool _blockQuickNavigation;

        [SerializeField]
        private bool _gatherSelectables;

        [SerializeField]
        private GlyphSelection _glyphSelection;

        [SerializeField]
        private TooltipVisibleState _tooltipVisibleOnSelect;

        [SerializeField]
        private TooltipFollowMouse.TooltipPositionPriority[] _tooltipPositionPriorityOverride;

        [SerializeField]
        private CanvasGroup _canvasGroup;

        /// <summary>
        /// Set on each enable and cleared by the first delayed selection; under Keyboard it
        /// suppresses that first automatic selection.
        /// </summary>
        private bool _justBecameActive;

        private GameObject _lastSelectedGameObject;

        private Selectable[] _selectablesUnderLayer;

        private bool _tooltipStateBeforeEnable;

        /// <summary>
        /// Public static field; assigning it directly skips the events, selection and deselection
        /// that SetCurrentLayer performs.
        /// </summary>
        public static NavigationLayer CurrentLayer;

        /// <summary>
        /// Only one sub-layer is tracked; enabling another sub-layer replaces it.
        /// </summary>
        private static NavigationLayer _subLayer;

        public event Action OnLayerSelected;

        public event Action OnLayerDeselected;

        public static event Action OnCurrentLayerChanged;

        public static event Action OnPreLayerChange;

        public bool JustBecameActive
        {
            get
            {
                return _justBecameActive;
            }
        }

        public bool GatherSelectables
        {
            get
            {
                return _gatherSelectables;
            }
        }

        public bool RememberLastSelection
        {
            get
            {
                return _rememberLastSelection;
            }
        }

        public bool BlockQuickNavigation
        {
            get
            {
                return _blockQuickNavigation;
            }
        }

        public Selectable[] SelectablesUnderLayer
        {
            get
            {
                return _selectablesUnderLayer;
            }
        }

        public GameObject LastSelectedGameObject
        {
            get
            {
                return _lastSelectedGameObject;
            }
            set
            {
                _lastSelectedGameObject = value;
            }
        }

        public GlyphSelection GlyphSelection
        {
            get
            {
                return _glyphSelection;
            }
        }

        public static NavigationLayer SubLayer
        {
            get
            {
                return _subLayer;
            }
            set
            {
                _subLayer = value;
            }
        }

        public bool Interactable
        {
            get
            {
                return _canvasGroup.interactable;
            }
            set
            {
                _canvasGroup.interactable = value;
            }
        }

        public TooltipFollowMouse.TooltipPositionPriority[] TooltipPositionPriorityOverride
        {
            get
            {
                return _tooltipPositionPriorityOverride;
            }
        }

        private void Awake()
        {
            // Awake runs before the first OnEnable, so SelectLayer and DeselectLayer always find a
            // CanvasGroup.
            if (_canvasGroup == null)
            {
                if (!TryGetComponent(out _canvasGroup))
                {
                    _canvasGroup = gameObject.AddComponent<CanvasGroup>();
                    // A created group ignores parent groups, so a non-interactable parent group
                    // does not block this layer.
                    _canvasGroup.ignoreParentGroups = true;
                }
            }
        }

        public void OnEnable()
        {
            _justBecameActive = true;
            if (_isSubLayer)
            {
                // Sub-layers return here without joining Layers or subscribing to control-scheme
                // changes; they become current only through SelectSubLayer.
                SubLayer = this;
                return;
            }
            else
            {
                Layers.Add(this);
                SetCurrentLayer(this);
            }

            MainManager.OnControlSchemeChanged += OnControlSchemeChanged;
        }

        public void OnDisable()
        {
            MainManager.OnControlSchemeChanged -= OnControlSchemeChanged;
            // Outside play mode, the stack and the current layer are left as they are.
            if (!Application.isPlaying)
            {
                return;
            }

            EscapeLayer();
            // Stops a pending SelectLayerDelayed so that a disabled layer cannot select anything
            // afterwards.
            StopAllCoroutines();
        }

        public void Update()
        {
            // Recovers lost focus: when the current layer has nothing selected and Rewired player
            // 0 presses any button, the layer runs its selection again, once per frame while this
            // holds.
            if (this == CurrentLayer && Rewired.ReInput.players.GetPlayer(0).GetAnyButton() && EventSystem.current.currentSelectedGameObject == null)
            {
                SelectLayer();
            }
        }

        public static bool IsCurrentLayer(GameObject gameObject)
        {
            return CurrentLayer != null && CurrentLayer.gameObject == gameObject;
        }

        /// <summary>
        /// Does nothing if the layer is already current. Selection is cleared first, the new
        /// layer's selection is only scheduled after a 0.02 second delay, and the old layer is
        /// deselected right after that. The old layer's tooltip reset therefore happens before the
        /// new layer sets its own tooltip state. Passing null clears the selection and deselects
        /// the previous layer.
        /// </summary>
        public static void SetCurrentLayer(NavigationLayer layer)
        {
            NavigationLayer previousLayer = CurrentLayer;
            if (previousLayer != layer)
            {
                NavigationLayer.OnPreLayerChange?.Invoke();
                CurrentLayer = layer;
                if (EventSystem.current != null)
                {
                    EventSystem.current.SetSelectedGameObject(null);
                }

                if (CurrentLayer != null)
                {
                    CurrentLayer.SelectLayer();
                }

                if (previousLayer != null)
                {
                    previousLayer.DeselectLayer();
                }

                NavigationLayer.OnCurrentLayerChanged?.Invoke();
            }
        }

        public static void SelectSubLayer()
        {
            if (_subLayer == null)
            {
                return;
            }

            // An inactive sub-layer is never pushed, since SelectLayer would not start its delayed
            // selection.
            if (!_subLayer.gameObject.activeInHierarchy)
            {
                return;
            }

            // A sub-layer selected again moves to the top of Layers instead of being added twice,
            // so escaping it returns to the layer below.
            Layers.Remove(_subLayer);
            Layers.Add(_subLayer);
            SetCurrentLayer(_subLayer);
        }

        public static void EscapeSubLayer()
        {
            if (CurrentLayer == null)
            {
                return;
            }

            // Escapes only when the sub-layer is the current layer; if another layer is on top,
            // the sub-layer stays in Layers and only a log entry is written.
            if (CurrentLayer == _subLayer)
            {
                CurrentLayer.EscapeLayer();
            }
            else if (_subLayer != null)
            {
                Debug.Log(string.Format("EscapingSubLayer does Not work - sublayer {0} is not current active Layer: Active Layer {1}", _subLayer, CurrentLayer.gameObject.name), CurrentLayer);
            }
        }

        public void RegatherSelectables()
        {
            StartCoroutine(GetSelectablesOfLayer());
        }

        public void SelectLayer()
        {
            // Interactability is restored immediately; the actual selection waits for
            // SelectLayerDelayed, which starts only while the object is active in the hierarchy.
            _canvasGroup.interactable = true;
            if (gameObject.activeInHierarchy)
            {
                StartCoroutine(SelectLayerDelayed());
            }
        }

        public void DeselectLayer()
        {
            // A deselected layer stays clickable with mouse and keyboard, but its selectables are
            // not interactable while a gamepad is the scheme.
            _canvasGroup.interactable = !(MainManager.CurrentControlScheme == Common.EControlScheme.Gamepad);
            // Clears the forced tooltip state only if it still holds this layer's value, so a
            // state set by another layer is kept.
            if (MainManager.ShowTooltipForControllerForcedState == _tooltipVisibleOnSelect)
            {
                MainManager.ShowTooltipForControllerForcedState = TooltipVisibleState.Ignore;
            }

            // SendMessage reaches any component on this GameObject that has an OnLayerDeselected
            // method, in addition to the C# event below.
            gameObject.SendMessage("OnLayerDeselected", SendMessageOptions.DontRequireReceiver);
            // Stops recording selections, so the remembered object is the last one chosen while
            // this layer was current.
            SelectableChangeManager.OnSelectionChanged -= OnSelectionChanged;
            if (OnLayerDeselected != null)
            {
                OnLayerDeselected();
            }
        }

        public void EscapeLayer()
        {
            // Removing a layer that is not current leaves the current layer unchanged. When it is
            // current, the new top of Layers takes over; LastOrDefault gives null on an empty
            // stack, which leaves no current layer.
            if (Layers.Contains(this))
            {
                Layers.Remove(this);
            }

            if (CurrentLayer == this && Application.isPlaying)
            {
                SetCurrentLayer(Layers.LastOrDefault());
            }
        }

        public IEnumerator GetSelectablesOfLayer()
        {
            // Waits a frame so that children enabled in the same frame are included; only active
            // Selectables are collected, including one on this object.
            yield return null;
            _selectablesUnderLayer = GetComponentsInChildren<Selectable>(false);
        }

        private void SelectObject()
        {
            // Tries, in order: the remembered selection, then FirstSelected, then the first
            // active, interactable direct child when FirstSelected itself is inactive.
            if (_rememberLastSelection && _lastSelectedGameObject != null && EventSystem.current != null)
            {
                EventSystem.current.SetSelectedGameObject(_lastSelectedGameObject);
            }
            else if (FirstSelected != null)
            {
                // Checks activeSelf only, so a FirstSelected under an inactive parent still counts
                // as active here.
                if (!FirstSelected.gameObject.activeSelf)
                {
                    Selectable selectable = FindNextSelectableInHierarchy();
                    if (selectable != null)
                    {
                        selectable.Select();
                    }
                    else
                    {
                        Debug.Log("No Fallback Selectable found");
                    }
                }
                else
                {
                    FirstSelected.Select();
                }
            }
        }

        private Selectable FindNextSelectableInHierarchy()
        {
            // Direct children are checked in sibling order, and the first one that is activeSelf
            // and interactable wins.
            foreach (Transform child in transform)
            {
                if (child.gameObject.activeSelf)
                {
                    Selectable selectable = child.gameObject.GetComponent<Selectable>();
                    if (selectable != null && selectable.IsInteractable())
                    {
                        return selectable;
                    }
                }
            }

            return null;
        }

        private void OnControlSchemeChanged(Common.EControlScheme scheme)
        {
            // Only the current layer reacts: switching to Gamepad reselects it, and any other
            // scheme deselects it, which also leaves its CanvasGroup interactable.
            if (CurrentLayer == this)
            {
                if (scheme == Common.EControlScheme.Gamepad)
                {
                    SelectLayer();
                }
                else
                {
                    DeselectLayer();
                }
            }
        }

        private void OnSelectionChanged(GameObject selected)
        {
            if (CurrentLayer != this)
            {
                return;
            }

            _lastSelectedGameObject = selected;
        }

        private IEnumerator SelectLayerDelayed()
        {
            yield return new WaitForSeconds(0.02f);
            // If another layer became current during the 0.02 second wait, this layer's selection
            // is abandoned.
            if (CurrentLayer != this)
            {
                yield break;
            }

            MainManager.ShowTooltipForControllerForcedState = _tooltipVisibleOnSelect;
            if (FirstSelected != null || _rememberLastSelection)
            {
                if (MainManager.CurrentControlScheme != Common.EControlScheme.None)
                {
                    // Gamepad always selects; Keyboard selects only when the layer did not just
                    // become active; any other scheme never does. For example, with FirstSelected
                    // set, a layer enabled under Keyboard does not take focus, but it does when it
                    // becomes current again after a layer above it escapes.
                    bool shouldSelect = MainManager.CurrentControlScheme == Common.EControlScheme.Gamepad || (MainManager.CurrentControlScheme == Common.EControlScheme.Keyboard && !_justBecameActive);
                    _justBecameActive = false;
                    if (shouldSelect)
                    {
                        SelectObject();
                    }
                }
            }

            gameObject.SendMessage("OnLayerSelected", SendMessageOptions.DontRequireReceiver);
            // Removing before adding keeps exactly one subscription even though Update and scheme
            // changes can run this coroutine repeatedly.
            SelectableChangeManager.OnSelectionChanged -= OnSelectionChanged;
            SelectableChangeManager.OnSelectionChanged += OnSelectionChanged;
            // When _gatherSelectables is set, the selectables are gathered again on every
            // selection, one frame later.
            if (_gatherSelectables)
            {
                StartCoroutine(GetSelectablesOfLayer());
            }

            if (OnLayerSelected != null)
            {
                OnLayerSelected();
            }
        }
    }
}
