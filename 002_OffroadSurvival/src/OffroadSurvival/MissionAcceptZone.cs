/*
 * Holds the action run when the player accepts at this spot. IsActiveInteraction reports whether
 * one is set, and ActivateInteract does nothing without one.
 */
using System;
using UnityEngine;

namespace OffroadSurvival
{
    public class MissionAcceptZone : MonoBehaviour
    {
        private Action onInteract;

        public bool IsActiveInteraction => onInteract != null;

        public void InitInteraction(Action onInteract)
        {
            this.onInteract = onInteract;
        }

        public void ClearInteraction()
        {
            onInteract = null;
        }

        public void ActivateInteract()
        {
            onInteract?.Invoke();
        }
    }
}
