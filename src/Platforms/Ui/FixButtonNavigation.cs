using System;
using System.Collections;
using System.Collections.Generic;
using Utility;
using UnityEngine;
using UnityEngine.UI;

namespace Platforms.Ui
{
    /// <summary>
    /// Links the explicit navigation of the direct, active, interactable child Selectables in
    /// sibling order, then optionally adds wrap-around and fixed exits.
    /// </summary>
    public class FixButtonNavigation : MonoBehaviour
    {
        [Serializable]
        private class FixedDirectionEntry
        {
            public EDirection Direction;

            public Selectable Selectable;
        }

        [SerializeField]
        private EDirection _direction = EDirection.Down;

        [SerializeField]
        private bool _wrapAround;

        [SerializeField]
        private List<FixedDirectionEntry> _fixedDirectionEntries;

        /// <summary>
        /// Waits one frame so that children enabled or disabled during their own Start are counted.
        /// </summary>
        private IEnumerator Start()
        {
            yield return null;
            RelinkNavigationWithActiveObjects();
        }

        /// <summary>
        /// Call this again whenever children are shown, hidden or made non-interactable, since the
        /// links are built once from the current state.
        /// </summary>
        public void RelinkNavigationWithActiveObjects()
        {
            List<Selectable> list = GatherActiveSelectablesInChildren();
            NavigationHelper.SetDirectionalNavigation(list, _direction);
            // Order matters: wrap-around and fixed entries overwrite single directions of the
            // chain built first, and fixed entries win over wrap-around.
            ApplyWrapAround(list);
            ApplyFixedEntries(list);
        }

        private void ApplyFixedEntries(List<Selectable> targetList)
        {
            if (_fixedDirectionEntries == null)
            {
                return;
            }

            if (_fixedDirectionEntries.Count <= 0)
            {
                return;
            }

            foreach (FixedDirectionEntry fixedDirectionEntry in _fixedDirectionEntries)
            {
                SetFixedNavigation(targetList, fixedDirectionEntry.Direction, fixedDirectionEntry.Selectable);
            }
        }

        private void ApplyWrapAround(List<Selectable> targetList)
        {
            if (!_wrapAround)
            {
                return;
            }

            // With zero or one element the first and last are the same object, so no wrap link is
            // made.
            if (targetList.Count < 2)
            {
                return;
            }

            bool flag = _direction.HasFlag(EDirection.Right) || _direction.HasFlag(EDirection.Left);
            bool flag2 = _direction.HasFlag(EDirection.Up) || _direction.HasFlag(EDirection.Down);
            if (!flag && !flag2)
            {
                return;
            }

            // The direction flag picks which end jumps to the other. With Down, the first
            // element's Up goes to the last and the last element's Down goes to the first.
            bool flag3 = _direction.HasFlag(EDirection.Down);
            bool flag4 = _direction.HasFlag(EDirection.Right);
            Selectable selectable = targetList[0];
            Selectable selectable2 = targetList[targetList.Count - 1];
            if (flag2)
            {
                if (flag3)
                {
                    // Nulls are passed for the directions that must stay as the chain set them.
                    NavigationHelper.SetNavigation(selectable, selectable2, null, null, null);
                    NavigationHelper.SetNavigation(selectable2, null, selectable);
                }
                else
                {
                    NavigationHelper.SetNavigation(selectable, null, selectable2);
                    NavigationHelper.SetNavigation(selectable2, selectable);
                }
            }

            if (flag)
            {
                if (flag4)
                {
                    NavigationHelper.SetNavigation(selectable, null, null, selectable2, null);
                    NavigationHelper.SetNavigation(selectable2, null, null, null, selectable);
                }
                else
                {
                    NavigationHelper.SetNavigation(selectable, null, null, null, selectable2);
                    NavigationHelper.SetNavigation(selectable2, null, null, selectable);
                }
            }
        }

        /// <summary>
        /// Every element in the list gets the same target for each flagged direction, e.g. Down
        /// pointing at a shared "Back" button.
        /// </summary>
        private void SetFixedNavigation(List<Selectable> targetList, EDirection direction, Selectable target)
        {
            foreach (Selectable target2 in targetList)
            {
                if (direction.HasFlag(EDirection.Up))
                {
                    NavigationHelper.SetNavigation(target2, target);
                }

                if (direction.HasFlag(EDirection.Down))
                {
                    NavigationHelper.SetNavigation(target2, null, target);
                }

                if (direction.HasFlag(EDirection.Right))
                {
                    NavigationHelper.SetNavigation(target2, null, null, null, target);
                }

                if (direction.HasFlag(EDirection.Left))
                {
                    NavigationHelper.SetNavigation(target2, null, null, target);
                }
            }
        }

        private List<Selectable> GatherActiveSelectablesInChildren()
        {
            List<Selectable> list = new List<Selectable>();
            // Only direct children are gathered, not deeper descendants, and activeSelf ignores
            // whether a parent is inactive.
            foreach (Transform transform in base.transform)
            {
                if (transform.gameObject.activeSelf)
                {
                    Selectable component = transform.gameObject.GetComponent<Selectable>();
                    if (!(component == null) && component.IsInteractable())
                    {
                        list.Add(component);
                    }
                }
            }

            return list;
        }
    }
}
