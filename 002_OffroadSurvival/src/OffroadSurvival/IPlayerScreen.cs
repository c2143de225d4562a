/*
 * GUI listener extension for activating an interaction with an additive flag, opening the
 * inventory, switching the attack button and sleeping.
 */
using UnityEngine;
using UnityEngine.UI;

namespace OffroadSurvival
{
    public interface IPlayerScreen : IGuiListener
    {
        void ActivateInteraction(Interaction interaction, bool additive);
        void OpenInventory();
        void ChangeAttackButton(bool isAttack);
        void Sleep();
    }
}
