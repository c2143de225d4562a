/*
 * Three surface kinds, Ice, Snow and Wood, numbered 0 to 2.
 */
using UnityEngine;

namespace OffroadSurvival
{
    public enum LandscapeSurface
    {
        Ice,
        Snow,
        Wood
    }
}
