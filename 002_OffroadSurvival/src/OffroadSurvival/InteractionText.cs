/*
 * Serializable pairing of an InteractionType with a name string.
 */
using UnityEngine;

namespace OffroadSurvival
{
    [System.Serializable]
    public struct InteractionText
    {
        public InteractionType interactionType;
        public string interactionName;
    }
}
