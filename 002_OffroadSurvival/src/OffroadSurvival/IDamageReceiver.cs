/*
 * Contract for anything that takes damage: its team, active flag and target transform, a damage
 * amount, a PrepareHardBlow step, a HardBlow with direction, power and Unity ForceMode, and a
 * settable OnDeactivated callback that receives an IDamageReceiver.
 */
using UnityEngine;

namespace OffroadSurvival {
    public interface IDamageReceiver
    {
        DamageReceiverTeam Team { get; }
        bool IsActived { get; }
        Transform TargetTransform { get; }
        void ReceiveDamage(float damageValue);
        void PrepareHardBlow();
        void HardBlow(Vector3 direction, float power, ForceMode forceMode);
        System.Action<IDamageReceiver> OnDeactivated { get; set; }
    }

}
