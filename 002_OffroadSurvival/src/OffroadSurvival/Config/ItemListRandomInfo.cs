/*
 * Serializable pair of minimum and maximum counts for a randomized item list.
 */
using UnityEngine;

namespace OffroadSurvival.Config
{
    [System.Serializable]
    public struct ItemListRandomInfo
    {
        public int minCount;
        public int maxCount;
    }
}
