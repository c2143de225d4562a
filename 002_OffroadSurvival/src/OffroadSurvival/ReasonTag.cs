/*
 * Serializable pairing of a ChangeReason with a text string.
 */
using UnityEngine;
using System;

namespace OffroadSurvival
{
    [System.Serializable]
    public struct ReasonTag
    {
        public ChangeReason reason;
        public string text;
    }
}
