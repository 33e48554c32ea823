/*
 * Keeps one persistent instance that polls the EventSystem's current selection each frame and
 * raises OnSelectionChanged with the new object whenever it differs from the last one seen,
 * including null when nothing is selected. ReselectSelectedObject clears and restores the
 * selection and raises the event itself, because Update would see no change.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Platforms.Ui
{
    /// <summary>
    /// Watches the EventSystem's selection and tells listeners when it moves to another object.
    /// </summary>
    public class SelectableChangeManager : MonoBehaviour
    {
        public static SelectableChangeManager Singleton { get; private set; }

        public static bool Exists => Singleton != null;

        public static event Action<GameObject> OnSelectionChanged;

        private GameObject _lastSelected;

        private void Awake()
        {
            // Any later copy destroys its own GameObject and returns, so Singleton keeps the first
            // instance.
            if (Singleton != null)
            {
                Destroy(gameObject);
                return;
            }

            Singleton = this;
            DontDestroyOnLoad(gameObject);
        }

        private void Update()
        {
            GameObject selected = EventSystem.current == null ? null : EventSystem.current.currentSelectedGameObject;
            // A missing EventSystem counts as null, so losing it fires the event once with null.
            if (selected != _lastSelected)
            {
                _lastSelected = selected;
                OnSelectionChanged?.Invoke(selected);
            }
        }

        /// <summary>
        /// Selects the selected object anew, so it refreshes what it shows when selected.
        /// </summary>
        public void ReselectSelectedObject()
        {
            if (EventSystem.current == null || EventSystem.current.currentSelectedGameObject == null)
            {
                return;
            }

            GameObject selected = EventSystem.current.currentSelectedGameObject;
            EventSystem.current.SetSelectedGameObject(null);
            EventSystem.current.SetSelectedGameObject(selected);
            OnSelectionChanged?.Invoke(selected);
        }
    }
}
