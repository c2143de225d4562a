/*
 * Four product kinds, Pack through NoAds, numbered 0 to 3 by declaration order.
 */
using UnityEngine;

namespace OffroadSurvival.Config
{
    public enum ProductType
    {
        Pack,
        Item,
        Respawn,
        NoAds
    }
}
