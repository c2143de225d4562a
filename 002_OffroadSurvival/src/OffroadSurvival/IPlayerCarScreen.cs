/*
 * GUI listener extension that adds get-out-of-car and open-inventory click actions.
 */
using UnityEngine;
using UnityEngine.UI;

namespace OffroadSurvival
{
    public interface IPlayerCarScreen : IGuiListener
    {
        void GetOutCarClick();
        void OpenInventory();
    }
}
