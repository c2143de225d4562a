/*
 * Internal bundle of a modifier amount, its Absolute or Relative kind and an IModifierObject
 * reference.
 */
using UnityEngine;

namespace OffroadSurvival
{
    internal struct ModifierPair
    {
        //------------Public Fields------------
        public float modValue;
        public ParamModifierType modifierType;
        public IModifierObject modifierObject;
    }
}
