/*
 * Explicit numbers make Low 0 and High 2, despite the descending order of declaration.
 */
using UnityEngine;

namespace UnityStandardAssets.Water
{
    public enum WaterQuality
    {
        High = 2,
        Medium = 1,
        Low = 0,
    }
}
