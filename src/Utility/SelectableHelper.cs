using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Utility
{
    /// <summary>
    /// Navigation lookups that Unity's automatic navigation does not cover.
    /// </summary>
    public static class SelectableHelper
    {
        /// <summary>
        /// Like Selectable.FindSelectable, but only among the given list: the interactable, active
        /// element that lies most in the direction and nearest to the start, or null.
        /// </summary>
        public static Selectable FindSelectableOfList<T>(Selectable from, Vector3 dir, List<T> list) where T : Selectable
        {
            dir = dir.normalized;
            Vector3 origin = from.transform.position;
            Selectable best = null;
            float bestScore = float.NegativeInfinity;
            foreach (T candidate in list)
            {
                if (candidate == from || !candidate.IsActive() || !candidate.IsInteractable())
                {
                    continue;
                }
                Vector3 toCandidate = candidate.transform.position - origin;
                float dot = dir.x * toCandidate.x + dir.y * toCandidate.y + dir.z * toCandidate.z;
                if (dot <= 0f)
                {
                    continue;
                }
                // As in Unity: the further off the direction or the further away, the lower.
                float score = dot / toCandidate.sqrMagnitude;
                if (score > bestScore)
                {
                    bestScore = score;
                    best = candidate;
                }
            }
            return best;
        }
    }
}
