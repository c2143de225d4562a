/*
 * Binds a mission-accept interaction to one MissionAcceptZone and matches colliders carrying that
 * zone. It asks for removal once the zone no longer reports an active interaction.
 */
using UnityEngine;

namespace OffroadSurvival
{
    public class InteractionMissionAccept : Interaction
    {
        public MissionAcceptZone npcZone;
        
        public InteractionMissionAccept(MissionAcceptZone npcZone)
            : base()
        {
            InteractionType = InteractionType.MissionAcceptZone;
            this.npcZone = npcZone;
        }

        public override bool Compare( Collider other )
        {
            MissionAcceptZone npcZone = other.gameObject.GetComponent<MissionAcceptZone>();
            return npcZone == this.npcZone;
        }

        public override bool IsNeedRemove()
        {
            return !npcZone.IsActiveInteraction;
        }
    }
}
