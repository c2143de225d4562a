/*
 * Binds a mission-giver interaction to one MissionGiverZone. It raises the quest-giver remark when
 * created and asks for removal when the zone has no current mission.
 */
using UnityEngine;

namespace OffroadSurvival
{
    public class InteractionMissionGiver : Interaction
    {
        public MissionGiverZone npcZone;
        
        public InteractionMissionGiver(MissionGiverZone npcZone)
            : base()
        {
            InteractionType = InteractionType.MissionGiverZone;
            this.npcZone = npcZone;

            // The zone's parent must carry a MissionGiver, whose head transform is passed as the
            // remark's target.
            GUIController.Instance.FoundScreen<OverlayScreen>()
                .RaiseEvent(RemarkEvents.QuestGiver,
                    target: npcZone.transform.parent.GetComponent<MissionGiver>().headTransform,value: -1);
        }

        public override bool Compare( Collider other )
        {
            MissionGiverZone giverZone = other.gameObject.GetComponent<MissionGiverZone>();
            return giverZone == this.npcZone;
        }

        public override bool IsNeedRemove()
        {
            return npcZone.CurrentMissionInfo == null;
        }
    }
}
