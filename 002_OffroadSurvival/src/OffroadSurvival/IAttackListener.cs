/*
 * Callbacks for the player coming near and for the player moving far away.
 */
using UnityEngine;

namespace OffroadSurvival {
    public interface IAttackListener {
        void OnPlayerNear();
        void OnPlayerFar();
    }
}
