/*
 * Base for enemy behaviour states: ActivateState enables the component before OnStart, and
 * DeactivateState runs OnFinish before disabling it, so a subclass's Update runs only while that
 * state is active.
 */
using UnityEngine;

namespace OffroadSurvival
{
    /// <summary> Common state of unit </summary>
    public class EnemyState : MonoBehaviour
    {
        protected EnemyStateType stateType;
        public EnemyStateType StateType { get { return stateType; } }

        public void ActivateState()
        {
            enabled = true;
            OnStart();
        }
        public void DeactivateState()
        {
            OnFinish();
            enabled = false;
        }

        protected virtual void OnStart() { }
        protected virtual void OnFinish() { }
    }
}
