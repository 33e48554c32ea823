using System.Collections.Generic;
using UnityEngine.UI;

namespace Utility
{
    /// <summary>
    /// Builds explicit Selectable navigation: single links, chains and grids.
    /// </summary>
    public static class NavigationHelper
    {
        /// <summary>
        /// Switches the target to explicit navigation and sets the given directions. With
        /// keepUnset (the default) a null leaves that direction as it was; without it a null
        /// clears the direction.
        /// </summary>
        public static void SetNavigation(this Selectable target, Selectable up = null, Selectable down = null, Selectable left = null, Selectable right = null, bool keepUnset = true)
        {
            Navigation navigation = target.navigation;
            navigation.mode = Navigation.Mode.Explicit;
            if (up != null || !keepUnset)
            {
                navigation.selectOnUp = up;
            }
            if (down != null || !keepUnset)
            {
                navigation.selectOnDown = down;
            }
            if (left != null || !keepUnset)
            {
                navigation.selectOnLeft = left;
            }
            if (right != null || !keepUnset)
            {
                navigation.selectOnRight = right;
            }
            target.navigation = navigation;
        }

        /// <summary>
        /// Chains the list in its order: moving in the given direction goes to the next element,
        /// the opposite direction to the previous one. The ends lead nowhere along the chain; the
        /// other axis is left as it was.
        /// </summary>
        public static void SetDirectionalNavigation(List<Selectable> selectables, EDirection direction)
        {
            for (int i = 0; i < selectables.Count; i++)
            {
                Selectable previous = i > 0 ? selectables[i - 1] : null;
                Selectable next = i < selectables.Count - 1 ? selectables[i + 1] : null;
                Navigation navigation = selectables[i].navigation;
                navigation.mode = Navigation.Mode.Explicit;
                switch (direction)
                {
                    case EDirection.Down:
                        navigation.selectOnDown = next;
                        navigation.selectOnUp = previous;
                        break;
                    case EDirection.Up:
                        navigation.selectOnUp = next;
                        navigation.selectOnDown = previous;
                        break;
                    case EDirection.Right:
                        navigation.selectOnRight = next;
                        navigation.selectOnLeft = previous;
                        break;
                    case EDirection.Left:
                        navigation.selectOnLeft = next;
                        navigation.selectOnRight = previous;
                        break;
                }
                selectables[i].navigation = navigation;
            }
        }

        /// <summary>
        /// Links the list as a grid filled row by row with the given number of columns. Edges have
        /// no neighbour; keepUnset as in SetNavigation decides whether they keep their old links.
        /// </summary>
        public static void SetGridNavigation<T>(this IList<T> selectables, int columns, bool keepUnset) where T : Selectable
        {
            for (int i = 0; i < selectables.Count; i++)
            {
                int column = i % columns;
                Selectable up = i - columns >= 0 ? selectables[i - columns] : null;
                Selectable down = i + columns < selectables.Count ? selectables[i + columns] : null;
                Selectable left = column > 0 ? selectables[i - 1] : null;
                Selectable right = column < columns - 1 && i + 1 < selectables.Count ? selectables[i + 1] : null;
                selectables[i].SetNavigation(up, down, left, right, keepUnset);
            }
        }
    }
}
