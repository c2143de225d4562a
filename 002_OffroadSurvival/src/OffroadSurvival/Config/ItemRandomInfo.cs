/*
 * Serializable entry pairing an item prefab with a chance value and count cap.
 */
using UnityEngine;
using System;

namespace OffroadSurvival.Config
{
    [Serializable]
    public struct ItemRandomInfo
    {
        public GameObject itemPrefab;
        public float chance;
        public int maxCount;
    }
}
