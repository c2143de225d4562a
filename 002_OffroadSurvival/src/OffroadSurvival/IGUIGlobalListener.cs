/*
 * Two callbacks, one for the game being paused and one for it resuming.
 */
using UnityEngine;

namespace OffroadSurvival
{
    public interface IGUIGlobalListener
    {
        void OnPausedGame();
        void OnResumeGame();
    }
}
