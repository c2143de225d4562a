/*
 * Serializable pair of a car mod type and the item currently in it.
 */
using System;

namespace OffroadSurvival
{
    [Serializable]
public struct CarModSocket
{
    public CarModType  carModType;
    public CarModItem  CurrentItem;
}
}
