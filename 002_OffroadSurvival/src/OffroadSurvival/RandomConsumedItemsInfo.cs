/*
 * Serializable prefab, chance and max count entry, field for field like ItemRandomInfo.
 */
using UnityEngine;

namespace OffroadSurvival
{
    [System.Serializable]
    public struct RandomConsumedItemsInfo
    {
        public GameObject itemPrefab;
        public float chance;
        public int maxCount;
    }
}
