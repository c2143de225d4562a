/*
 * Tracks whether the player stands in a home or heat zone and reports both states to the parent's
 * PlayerControl every frame. FixedUpdate clears the current zone references. OnTriggerStay, which
 * Unity runs after FixedUpdate within the same physics step, sets them again while contact lasts.
 * A flag therefore survives only while its zone keeps being reported, and leaving the trigger
 * clears it on the next physics step.
 */
using UnityEngine;

namespace OffroadSurvival
{
    public class PlayerZoneDetector : MonoBehaviour
    {
        private HomeZone currentHomeZone;
        private bool homeZoneWasFound = false;
        private HeatZone currentHeatZone;
        private bool heatZoneWasFound = false;
        PlayerControl playerControl;

        public bool IsHomeZone => homeZoneWasFound && currentHomeZone != null;
        /// <summary>
        /// Heat counts as present inside a heat zone, while in a car, or inside a home zone.
        /// </summary>
        public bool IsHeatZone => heatZoneWasFound && currentHeatZone != null || playerControl.Car != null || IsHomeZone;

        private void Awake()
        {
            // PlayerControl must sit on the parent object, since this detector is a child.
            playerControl = transform.parent.gameObject.GetComponent<PlayerControl>();
        }

        private void OnTriggerStay(Collider collider)
        {
            if (collider.CompareTag("PlayerZone"))
            {
                var home = collider.gameObject.GetComponent<HomeZone>();
                if (home != null)
                {
                    currentHomeZone = home;
                    homeZoneWasFound = true;
                }
                var heat = collider.gameObject.GetComponent<HeatZone>();
                if (heat != null)
                {
                    currentHeatZone = heat;
                    heatZoneWasFound = true;
                }
            }
        }
        private void FixedUpdate()
        {
            if (homeZoneWasFound && currentHomeZone == null)
            {
                homeZoneWasFound = false;
            }
            currentHomeZone = null;

            if (heatZoneWasFound && currentHeatZone == null)
            {
                heatZoneWasFound = false;
            }
            currentHeatZone = null;
        }

        private void Update()
        {
            if(playerControl != null)
            {
                playerControl.UpdateZoneStatus(IsHomeZone, IsHeatZone);
            }
        }

    }
}
