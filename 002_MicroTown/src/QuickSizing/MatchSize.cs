/*
 * Holds a target RectTransform and has no behavior of its own.
 */
using UnityEngine;

namespace QuickSizing
{
    [ExecuteAlways]
    public class MatchSize : MonoBehaviour
    {
        public RectTransform target;
    }
}
