/*
 * Receives the end of a drag, together with whether it succeeded.
 */
using UnityEngine;

namespace OffroadSurvival
{
    public interface IDragItem
    {
        void OnFinishDrag(bool success);
    }
}
