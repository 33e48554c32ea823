/*
 * Replaces a NavigationLayer's own choice of focus with the first usable entry from a list, one
 * frame after Start and one frame after every selection of the layer. The layer raises
 * OnLayerSelected after its own SelectObject, so this helper's pick wins.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Platforms.Ui
{
    public class NavigationLayerSelectionHelper : MonoBehaviour
    {
        [SerializeField]
        private bool _selectOnStart = true;

        [SerializeField]
        private List<Selectable> _chooseSelectableOnStart;

        private NavigationLayer _navigationLayer;

        private void Awake()
        {
            if (!TryGetComponent(out _navigationLayer))
            {
                // Without a NavigationLayer, the component disables itself, so Unity never calls
                // its Start.
                enabled = false;
            }
            else
            {
                _navigationLayer.OnLayerSelected += OnLayerSelected;
            }
        }

        private void Start()
        {
            if (_selectOnStart)
            {
                StartCoroutine(SelectFirstOfList());
            }
        }

        /// <summary>
        /// OnDestroy still runs on a component disabled for want of a NavigationLayer, which has
        /// nothing to unsubscribe from.
        /// </summary>
        private void OnDestroy()
        {
            if (_navigationLayer != null)
            {
                _navigationLayer.OnLayerSelected -= OnLayerSelected;
            }
        }

        private void OnLayerSelected()
        {
            StartCoroutine(SelectFirstOfList());
        }

        private IEnumerator SelectFirstOfList()
        {
            yield return null;
            foreach (Selectable selectable in _chooseSelectableOnStart)
            {
                // Entries are tried in list order, and one counts only if it is active in the
                // hierarchy, interactable and navigable; if none qualifies, the current selection
                // is left as it is.
                if (selectable.gameObject.activeInHierarchy && selectable.IsInteractable() && selectable.navigation.mode != Navigation.Mode.None)
                {
                    selectable.Select();
                    break;
                }
            }
        }
    }
}
