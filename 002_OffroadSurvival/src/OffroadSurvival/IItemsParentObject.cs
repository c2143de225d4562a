/*
 * Exposes one read-only Sprite through the AvatarImage property.
 */
using UnityEngine;

namespace OffroadSurvival
{
    public interface IItemsParentObject
    {
        Sprite AvatarImage { get; }
    }
}
