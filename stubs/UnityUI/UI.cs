// Stand-in for UnityEngine.UI: Selectable with its navigation (explicit links or the nearest
// selectable in a direction), Button.onClick, Slider, Graphic/Image, CanvasScaler and
// LayoutRebuilder. Nothing is drawn.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public struct Navigation
    {
        public enum Mode
        {
            None = 0,
            Horizontal = 1,
            Vertical = 2,
            Automatic = 3,
            Explicit = 4
        }

        public Mode mode { get; set; }
        public Selectable selectOnUp { get; set; }
        public Selectable selectOnDown { get; set; }
        public Selectable selectOnLeft { get; set; }
        public Selectable selectOnRight { get; set; }

        public static Navigation defaultNavigation => new Navigation { mode = Mode.Automatic };
    }

    public class Graphic : UIBehaviour
    {
        public Color color = Color.white;
        private Material _material;

        public virtual Material material
        {
            // Unity falls back to a shared default material when none is set; this stub creates a
            // new Material for each Graphic on first read.
            get => _material ??= new Material();
            set => _material = value;
        }

        public RectTransform rectTransform => transform as RectTransform;

    }

    public class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite;
        public float fillAmount = 1f;

    }

    public class Selectable : UIBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler, ISelectHandler, IDeselectHandler, IMoveHandler
    {
        protected enum SelectionState
        {
            Normal,
            Highlighted,
            Pressed,
            Selected,
            Disabled
        }

        private static readonly List<Selectable> s_selectables = new List<Selectable>();

        [SerializeField] private bool m_Interactable = true;
        [SerializeField] private Navigation m_Navigation = Navigation.defaultNavigation;
        public Graphic targetGraphic;
        private bool _pointerInside;
        private bool _pointerDown;
        private bool _hasSelection;

        internal static void ForgetAll() => s_selectables.Clear();

        public bool interactable
        {
            get => m_Interactable;
            set => m_Interactable = value;
        }

        public Navigation navigation
        {
            get => m_Navigation;
            set => m_Navigation = value;
        }

        /// <summary>
        /// The state is only worked out when asked for; unlike Unity, no colour or sprite change is
        /// applied to targetGraphic.
        /// </summary>
        protected SelectionState currentSelectionState
        {
            get
            {
                if (!IsInteractable())
                {
                    return SelectionState.Disabled;
                }
                if (_pointerDown)
                {
                    return SelectionState.Pressed;
                }
                if (_hasSelection)
                {
                    return SelectionState.Selected;
                }
                return _pointerInside ? SelectionState.Highlighted : SelectionState.Normal;
            }
        }

        protected override void OnEnable()
        {
            s_selectables.Add(this);
        }

        protected override void OnDisable()
        {
            s_selectables.Remove(this);
            _pointerInside = false;
            _pointerDown = false;
            _hasSelection = false;
        }

        public virtual bool IsInteractable()
        {
            if (!m_Interactable)
            {
                return false;
            }
            for (Transform t = transform; t != null; t = t.parent)
            {
                CanvasGroup group = t.GetComponent<CanvasGroup>();
                if (group != null && group.enabled)
                {
                    if (!group.interactable)
                    {
                        return false;
                    }
                    if (group.ignoreParentGroups)
                    {
                        break;
                    }
                }
            }
            return true;
        }

        public virtual void Select()
        {
            if (EventSystem.current == null || EventSystem.current.alreadySelecting)
            {
                return;
            }
            EventSystem.current.SetSelectedGameObject(gameObject);
        }

        /// <summary>
        /// Distances here run between the objects' positions, using only x and y, whereas Unity
        /// measures from the edge of this object's rect in its local direction.
        /// </summary>
        public Selectable FindSelectable(Vector3 dir)
        {
            dir = dir.normalized;
            Vector3 origin = transform.position;
            Selectable best = null;
            float bestScore = float.NegativeInfinity;
            foreach (Selectable candidate in s_selectables)
            {
                if (candidate == this || !candidate.IsInteractable() || candidate.navigation.mode == Navigation.Mode.None)
                {
                    continue;
                }
                Vector3 toCandidate = candidate.transform.position - origin;
                float dot = toCandidate.x * dir.x + toCandidate.y * dir.y;
                if (dot <= 0f)
                {
                    continue;
                }
                float score = dot / toCandidate.sqrMagnitude;
                if (score > bestScore)
                {
                    bestScore = score;
                    best = candidate;
                }
            }
            return best;
        }

        private Selectable Find(Vector3 dir, Selectable explicitTarget, bool horizontal)
        {
            switch (m_Navigation.mode)
            {
                case Navigation.Mode.Explicit:
                    return explicitTarget;
                case Navigation.Mode.None:
                    return null;
                case Navigation.Mode.Horizontal when !horizontal:
                case Navigation.Mode.Vertical when horizontal:
                    return null;
                default:
                    return FindSelectable(dir);
            }
        }

        public virtual Selectable FindSelectableOnLeft() => Find(Vector3.left, m_Navigation.selectOnLeft, true);

        public virtual Selectable FindSelectableOnRight() => Find(Vector3.right, m_Navigation.selectOnRight, true);

        public virtual Selectable FindSelectableOnUp() => Find(Vector3.up, m_Navigation.selectOnUp, false);

        public virtual Selectable FindSelectableOnDown() => Find(Vector3.down, m_Navigation.selectOnDown, false);

        public virtual void OnMove(AxisEventData eventData)
        {
            Selectable next = null;
            switch (eventData.moveDir)
            {
                case MoveDirection.Left:
                    next = FindSelectableOnLeft();
                    break;
                case MoveDirection.Right:
                    next = FindSelectableOnRight();
                    break;
                case MoveDirection.Up:
                    next = FindSelectableOnUp();
                    break;
                case MoveDirection.Down:
                    next = FindSelectableOnDown();
                    break;
            }
            if (next != null && next.IsActive())
            {
                next.Select();
            }
        }

        public virtual void OnPointerEnter(PointerEventData eventData) => _pointerInside = true;

        public virtual void OnPointerExit(PointerEventData eventData) => _pointerInside = false;

        /// <summary>
        /// Unity acts only on the left button and also selects the object on press when its
        /// navigation is not None; this stub marks it pressed for any button and selects nothing.
        /// </summary>
        public virtual void OnPointerDown(PointerEventData eventData) => _pointerDown = true;

        /// <summary>
        /// Unity ignores buttons other than the left one here; this stub clears the pressed flag
        /// for any button.
        /// </summary>
        public virtual void OnPointerUp(PointerEventData eventData) => _pointerDown = false;

        public virtual void OnSelect(BaseEventData eventData) => _hasSelection = true;

        public virtual void OnDeselect(BaseEventData eventData) => _hasSelection = false;
    }

    public class Button : Selectable, IPointerClickHandler, ISubmitHandler
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        private ButtonClickedEvent _onClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get => _onClick;
            set => _onClick = value;
        }

        private void Press()
        {
            if (!IsActive() || !IsInteractable())
            {
                return;
            }
            _onClick.Invoke();
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left)
            {
                Press();
            }
        }

        public virtual void OnSubmit(BaseEventData eventData) => Press();
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float>
        {
        }

        [SerializeField] private float m_Value;
        /// <summary>
        /// Unlike Unity, where setting minValue or maxValue clamps the current value again, these
        /// plain fields leave value as it is.
        /// </summary>
        public float minValue;
        public float maxValue = 1f;
        public bool wholeNumbers;
        public SliderEvent onValueChanged = new SliderEvent();

        public float value
        {
            get => m_Value;
            set
            {
                float clamped = Mathf.Clamp(value, minValue, maxValue);
                if (wholeNumbers)
                {
                    clamped = Mathf.Round(clamped);
                }
                if (m_Value == clamped)
                {
                    return;
                }
                m_Value = clamped;
                onValueChanged.Invoke(clamped);
            }
        }

    }

    public class CanvasScaler : UIBehaviour
    {
        /// <summary>
        /// The reference resolution is stored only; unlike Unity, nothing is scaled by it.
        /// </summary>
        public Vector2 referenceResolution = new Vector2(800f, 600f);
    }

    public static class LayoutRebuilder
    {
        /// <summary>
        /// An empty body here, whereas Unity recomputes the layout under the given root at once.
        /// </summary>
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
        }

    }
}
