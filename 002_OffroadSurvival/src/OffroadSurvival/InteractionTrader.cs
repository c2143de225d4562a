/*
 * Binds a trade interaction to one TradeZone. When created, it raises the trader remark aimed at
 * the head of the zone's current trader.
 */
using UnityEngine;

namespace OffroadSurvival
{
    public class InteractionTrader : Interaction
    {
        public TradeZone tradeZone;
        
        public InteractionTrader(TradeZone tradeZone)
            : base()
        {
            InteractionType = InteractionType.Trader;
            this.tradeZone = tradeZone;

            GUIController.Instance.FoundScreen<OverlayScreen>()
                .RaiseEvent(RemarkEvents.Trader,
                    target: tradeZone.CurrentTrader.headTransform,value: -1);
        }

        public override bool Compare( Collider other )
        {
            TradeZone tradeZone = other.gameObject.GetComponent<TradeZone>();
            return tradeZone == this.tradeZone;
        }

        /// <summary>
        /// Never asks for removal, so the interaction lasts until other code drops it.
        /// </summary>
        public override bool IsNeedRemove()
        {
            return false;
        }
    }
}
