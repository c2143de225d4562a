/*
 * Serializable wrapper that holds a single BuffData value in one field.
 */
using UnityEngine;

namespace OffroadSurvival.Config
{
    [System.Serializable]
    public struct BuffDataProvider
    {
        public BuffData buffData;
    }
}
