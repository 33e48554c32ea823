/*
 * Rebuilds explicit controller navigation among the active, interactable direct children of this
 * object. A relink gathers the children in sibling order, chains them in the configured direction
 * through NavigationHelper, can link the two ends to each other, and finally points chosen
 * directions of every gathered child at fixed targets. Fixed entries are applied last, so they win
 * over both the chain and the wrap-around links. The first relink runs one frame after Start;
 * RelinkNavigationWithActiveObjects must be called again whenever children are shown, hidden or
 * change interactability.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Utility;
using UnityEngine;
using UnityEngine.UI;

namespace Platforms.Ui
{
    public class FixButtonNavigation : MonoBehaviour
    {
        /// <summary>
        /// Direction may combine flags; each set flag points that side of every gathered child at
        /// Selectable.
        /// </summary>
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

        private IEnumerator Start()
        {
            // Waits one frame before the first relink, so the relink sees child activity and
            // interactability as set during the first frame.
            yield return null;
            RelinkNavigationWithActiveObjects();
        }

        public void RelinkNavigationWithActiveObjects()
        {
            List<Selectable> selectables = GatherActiveSelectablesInChildren();
            NavigationHelper.SetDirectionalNavigation(selectables, _direction);
            ApplyWrapAround(selectables);
            ApplyFixedEntries(selectables);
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

            // Fewer than two items have no distinct ends to link.
            if (targetList.Count < 2)
            {
                return;
            }

            bool isHorizontal = _direction.HasFlag(EDirection.Right) || _direction.HasFlag(EDirection.Left);
            bool isVertical = _direction.HasFlag(EDirection.Up) || _direction.HasFlag(EDirection.Down);
            // A direction may hold flags for both axes, in which case both wrap blocks below run;
            // with no axis flag, nothing is wrapped.
            if (!isHorizontal && !isVertical)
            {
                return;
            }

            bool isDownward = _direction.HasFlag(EDirection.Down);
            bool isRightward = _direction.HasFlag(EDirection.Right);
            // NavigationHelper.SetNavigation takes its targets by position as up, down, left,
            // right, matching the flag-to-argument mapping in SetFixedNavigation.
            Selectable first = targetList[0];
            Selectable last = targetList[targetList.Count - 1];
            if (isVertical)
            {
                if (isDownward)
                {
                    // In a downward chain, first's up goes to last and last's down goes to first,
                    // so moving past either end cycles; with children A, B and C, A's up leads to
                    // C and C's down leads to A.
                    NavigationHelper.SetNavigation(first, last, null, null, null);
                    NavigationHelper.SetNavigation(last, null, first);
                }
                else
                {
                    // An upward chain mirrors this: first's down goes to last and last's up goes
                    // to first.
                    NavigationHelper.SetNavigation(first, null, last);
                    NavigationHelper.SetNavigation(last, first);
                }
            }

            if (isHorizontal)
            {
                if (isRightward)
                {
                    // In a rightward chain, first's left goes to last and last's right goes to
                    // first; the leftward case below swaps these.
                    NavigationHelper.SetNavigation(first, null, null, last, null);
                    NavigationHelper.SetNavigation(last, null, null, null, first);
                }
                else
                {
                    NavigationHelper.SetNavigation(first, null, null, null, last);
                    NavigationHelper.SetNavigation(last, null, null, first);
                }
            }
        }

        private void SetFixedNavigation(List<Selectable> targetList, EDirection direction, Selectable target)
        {
            foreach (Selectable selectable in targetList)
            {
                // Flags are checked independently, so a combined Direction sets each matching side
                // to the same target.
                if (direction.HasFlag(EDirection.Up))
                {
                    NavigationHelper.SetNavigation(selectable, target);
                }

                if (direction.HasFlag(EDirection.Down))
                {
                    NavigationHelper.SetNavigation(selectable, null, target);
                }

                if (direction.HasFlag(EDirection.Right))
                {
                    NavigationHelper.SetNavigation(selectable, null, null, null, target);
                }

                if (direction.HasFlag(EDirection.Left))
                {
                    NavigationHelper.SetNavigation(selectable, null, null, target);
                }
            }
        }

        private List<Selectable> GatherActiveSelectablesInChildren()
        {
            List<Selectable> selectables = new List<Selectable>();
            // Only direct children are considered, in sibling order, and activeSelf is checked
            // rather than activeInHierarchy; a Selectable on a grandchild is never gathered.
            foreach (Transform child in transform)
            {
                if (child.gameObject.activeSelf)
                {
                    Selectable selectable = child.gameObject.GetComponent<Selectable>();
                    if (selectable != null && selectable.IsInteractable())
                    {
                        selectables.Add(selectable);
                    }
                }
            }

            return selectables;
        }
    }
}
