/*
 * Stores the Trader that initialized it, exposed as CurrentTrader for code that handles trading at
 * this spot.
 */
using System;
using UnityEngine;

namespace OffroadSurvival
{
    public class TradeZone : MonoBehaviour
    {
        private Action onInteract;
        private Trader trader;

        public Trader CurrentTrader => trader;

        public bool IsActiveInteraction => onInteract != null;

        public void InitInteraction(Trader trader)
        {
            this.trader = trader;
        }
    }
}
