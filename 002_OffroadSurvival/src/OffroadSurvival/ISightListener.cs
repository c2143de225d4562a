/*
 * Callbacks for the player being noticed and for the player being lost.
 */
using UnityEngine;

namespace OffroadSurvival
{
    public interface ISightListener
    {
        void OnPlayerNotice();
        void OnPlayerLost();
    }
}
