// Stand-in for UnityEngine.Transform and RectTransform: the object hierarchy with local and world
// position, rotation and scale. A child's world position is its parent's plus its local position
// (parent rotation and scale are not applied to positions).
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform _parent;
        internal readonly List<Transform> _children = new List<Transform>();
        private Vector3 _localPosition;
        private Quaternion _localRotation = Quaternion.identity;
        private Vector3 _localScale = Vector3.one;

        public Vector3 localPosition
        {
            get => _localPosition;
            set => _localPosition = value;
        }

        public Vector3 position
        {
            get => _parent == null ? _localPosition : _parent.position + _localPosition;
            set => _localPosition = _parent == null ? value : value - _parent.position;
        }

        public Quaternion localRotation
        {
            get => _localRotation;
            set => _localRotation = value;
        }

        public Quaternion rotation
        {
            get => _parent == null ? _localRotation : _parent.rotation * _localRotation;
            set => _localRotation = _parent == null ? value : Inverse(_parent.rotation) * value;
        }

        public Vector3 localScale
        {
            get => _localScale;
            set => _localScale = value;
        }

        public Transform parent
        {
            get => _parent;
            set => SetParent(value, true);
        }

        public Transform root
        {
            get
            {
                Transform t = this;
                while (t._parent != null)
                {
                    t = t._parent;
                }
                return t;
            }
        }

        public void SetParent(Transform newParent) => SetParent(newParent, true);

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            if (newParent == _parent)
            {
                return;
            }
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            GameObject go = _gameObject;
            if (_parent == null)
            {
                go._scene?.roots.Remove(go);
            }
            else
            {
                _parent._children.Remove(this);
            }
            _parent = IsNull(newParent) ? null : newParent;
            if (_parent == null)
            {
                go._scene = SceneManagement.SceneManager.SceneForNewObjects();
                go._scene?.roots.Add(go);
            }
            else
            {
                go._scene = null;
                _parent._children.Add(this);
            }
            // Unity also adjusts localScale so that the world scale stays the same; here only
            // position and rotation are kept, and localScale is left as it was.
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
            }
            Life.Refresh(go);
        }

        public Transform GetChild(int index) => _children[index];

        public Transform Find(string n)
        {
            Transform current = this;
            foreach (string part in n.Split('/'))
            {
                current = current._children.FirstOrDefault(c => c.name == part);
                if (current == null)
                {
                    return null;
                }
            }
            return current;
        }

        public void SetSiblingIndex(int index)
        {
            // Unlike Unity, which reorders root objects within their scene, a root transform is
            // left unmoved here.
            if (_parent == null)
            {
                return;
            }
            _parent._children.Remove(this);
            _parent._children.Insert(Mathf.Clamp(index, 0, _parent._children.Count), this);
        }

        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        /// <summary>
        /// Unity's Translate with one argument moves along the object's own rotated axes
        /// (Space.Self); this stub adds the vector in world space.
        /// </summary>
        public void Translate(Vector3 translation) => position += translation;

        public void Rotate(Vector3 eulers) => _localRotation = _localRotation * Quaternion.Euler(eulers);

        public IEnumerator GetEnumerator() => _children.ToList().GetEnumerator();

        internal string GetPath() => _parent == null ? name : _parent.GetPath() + "/" + name;

        internal virtual void CopyFrom(Transform other)
        {
            _localPosition = other._localPosition;
            _localRotation = other._localRotation;
            _localScale = other._localScale;
            _parent = other._parent;
            _children.AddRange(other._children);
        }

        private static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);
    }

    public class RectTransform : Transform
    {
        // With its anchors at the parent's centre, as the scenes here set none, the anchored
        // position is where the object stands in its parent.
        public Vector2 anchoredPosition
        {
            get => localPosition;
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }

        public Vector2 sizeDelta = new Vector2(100f, 100f);
        public Vector2 pivot = new Vector2(0.5f, 0.5f);

        public Rect rect => new Rect(-sizeDelta.x * pivot.x, -sizeDelta.y * pivot.y, sizeDelta.x, sizeDelta.y);

        internal override void CopyFrom(Transform other)
        {
            base.CopyFrom(other);
            if (other is RectTransform r)
            {
                sizeDelta = r.sizeDelta;
                pivot = r.pivot;
            }
        }
    }
}
