/*
 * Tracks what the player can currently interact with: trigger enter and exit add and remove
 * Interaction entries for each collider, and every change is pushed to the player screen as the
 * current list. The kind of entry built depends on the first matching component found by
 * CheckInteractionType. The base Interaction matches every collider and never asks to be removed,
 * and UpdateInteraction drops entries whose IsNeedRemove returns true.
 */
using UnityEngine;
using System.Collections.Generic;

namespace OffroadSurvival
{
    public class Interaction
    {
        public InteractionType InteractionType;
        /// <summary>
        /// A secondary action offered alongside the main type, and None when there isn't one.
        /// </summary>
        public InteractionType AdditiveInteractionType = InteractionType.None;

        public virtual bool Compare(Collider other)
        {
            return true;
        }

        public virtual bool IsNeedRemove()
        {
            return false;
        }
    }

    public class PlayerInteraction : MonoBehaviour
    {
        private PlayerControl playerControl;
        private PlayerScreen playerScreen;

        /// <summary>
        /// Holds at most one entry per collider, because OnTriggerEnter skips colliders that an
        /// existing entry's Compare already matches.
        /// </summary>
        private List<Interaction> curInteractions = new List<Interaction>();

        private void Awake()
        {
            playerControl = GetComponent<PlayerControl>();
        }

        private void Start()
        {
            playerScreen = GUIController.Instance.FoundScreen<PlayerScreen>();
        }

        private void OnTriggerEnter(Collider collider)
        {
            InteractionType interactType = CheckInteractionType(collider);
            if ((interactType != InteractionType.None) && 
                ContainInteraction(collider) == -1)
            {
                if (interactType == InteractionType.Pickup)
                {
                    curInteractions.Add(new InteractionContainer(collider.GetComponent<ItemContainer>()));
                }
                else if (interactType == InteractionType.GetIntoCar)
                {
                    Interaction interaction = new InteractionGetIntoCar(collider.GetComponent<PlayerCarControl>());
                    Level level = LevelManager.Instance.CurrentLevel;
                    // A car outside the garage, with no battle running, also offers evacuation
                    // back to base.
                    if (!level.Garage.IsCarInGarage && !level.BattleManager.IsBattleNow)
                    {
                        interaction.AdditiveInteractionType = InteractionType.Evacuate;
                    }
                    curInteractions.Add(interaction);
                }
                else if (interactType == InteractionType.Garage)
                {
                    curInteractions.Add(new InteractionGarage(collider.GetComponent<Garage>()));
                }
                else if (interactType == InteractionType.MissionGiverZone)
                {
                    curInteractions.Add(new InteractionMissionGiver(collider.GetComponent<MissionGiverZone>()));
                }
                else if (interactType == InteractionType.MissionAcceptZone)
                {
                    curInteractions.Add(new InteractionMissionAccept(collider.GetComponent<MissionAcceptZone>()));
                }
                else if (interactType == InteractionType.Trader)
                {
                    curInteractions.Add(new InteractionTrader(collider.GetComponent<TradeZone>()));
                }

                OnChangeInteractions();
            }
        }

        private void OnTriggerExit(Collider collider)
        {
            // Only the first entry that matches the collider is removed.
            int id = ContainInteraction(collider);
            if (id != -1)
            {
                curInteractions.RemoveAt(id);
                OnChangeInteractions();
            }
        }

        private int ContainInteraction(Collider collider)
        {
            return curInteractions.FindIndex((Interaction interaction) =>
            {
                return interaction.Compare(collider);
            });
        }

        private void OnChangeInteractions()
        {
            if (playerScreen != null)
            {
                playerScreen.UpdateInteractions(curInteractions);
            }
        }

        /// <summary>
        /// Checks run in order and the first match wins. A collider carrying both an item container
        /// and a car is offered as Pickup when the line-of-sight check passes, and as GetIntoCar
        /// otherwise. A garage counts only while a car is inside it.
        /// </summary>
        private InteractionType CheckInteractionType(Collider collider)
        {
            if (collider.gameObject.GetComponent<ItemContainer>() && AdditiveCheckInteraction(collider))
            {
                return InteractionType.Pickup;
            }
            else if (collider.gameObject.GetComponent<PlayerCarControl>())
            {
                return InteractionType.GetIntoCar;
            }
            else if (collider.gameObject.GetComponent<Garage>() && collider.gameObject.GetComponent<Garage>().IsCarInGarage)
            {
                return InteractionType.Garage;
            }
            else if (collider.gameObject.GetComponent<MissionGiverZone>())
            {
                return InteractionType.MissionGiverZone;
            }
            else if (collider.gameObject.GetComponent<MissionAcceptZone>())
            {
                return InteractionType.MissionAcceptZone;
            }
            else if (collider.gameObject.GetComponent<TradeZone>())
            {
                return InteractionType.Trader;
            }

            return InteractionType.None;
        }

        /// <summary>
        /// After each removal the index is set to -1, so the loop restarts at 0 on the shortened
        /// list; the screen is refreshed even when nothing was removed.
        /// </summary>
        public void UpdateInteraction()
        {
            for (int i = 0; i < curInteractions.Count; i++)
            {
                if (curInteractions[i].IsNeedRemove())
                {
                    curInteractions.RemoveAt(i);
                    i = -1;
                }
            }
            OnChangeInteractions();
        }

        /// <summary>
        /// Line-of-sight check for containers: it casts a ray from half a unit above the player
        /// toward the container, no farther than the distance between them, ignoring the Helpers
        /// layer. The first thing hit must be the container or a direct child of it, so a wall in
        /// between gives false, and a ray that hits nothing gives true.
        /// </summary>
        private bool AdditiveCheckInteraction(Collider other)
        {
            RaycastHit hit;
            int layerMask = ~(1 << LayerMask.NameToLayer("Helpers"));
            Vector3 offset = Vector3.zero;
            offset.y += 0.5f;
            Vector3 pointTarget = other.transform.position - transform.position;
            pointTarget.Normalize();
            float maxDistance = Vector3.Distance(transform.position, other.transform.position);
            bool isHit = Physics.Raycast(transform.position + offset, pointTarget, out hit, maxDistance, layerMask);
            if (isHit)
            {
                GameObject objectHit = hit.collider.gameObject;
                return objectHit == other.gameObject || (objectHit.transform.parent != null && objectHit.transform.parent.gameObject == other.gameObject);
            }

            return true;
        }
    }
}
