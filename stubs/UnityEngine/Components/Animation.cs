// Stand-in for Unity: Animator, AnimatorStateInfo and StateMachineBehaviour. Nothing is drawn; the
// Animator plays the part of the character's controller that the game relies on: the states that the
// prefab data describes (the transitions that enter each, its length, its clip events, its
// StateMachineBehaviours), entered and left as time passes at its speed (0 freezes it).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        [Serializable]
        sealed class State
        {
            public string name;
            public float length;
            public ClipEvent[] events;
            public string[] behaviours;
            public Transition[] transitions;
        }

        /// <summary>Taken when all its conditions hold; one with exit time only when its state's length has run out.</summary>
        [Serializable]
        sealed class Transition
        {
            public string destinationState;
            public bool hasExitTime;
            public bool canTransitionToSelf;
            public Condition[] conditions;
        }

        enum ConditionMode { If = 1, IfNot = 2, Greater = 3, Less = 4 }

        [Serializable]
        sealed class Condition
        {
            public ConditionMode mode;
            public string parameter;
            public float threshold;
        }

        /// <summary>A clip event: at this time in the state, the function is called on the object's components.</summary>
        [Serializable]
        sealed class ClipEvent
        {
            public float time;
            public string functionName;
        }

        [SerializeField] string m_DefaultState;
        [SerializeField] State[] m_States;
        [SerializeField] Transition[] m_AnyStateTransitions;

        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        readonly HashSet<string> triggers = new HashSet<string>();
        readonly Dictionary<State, StateMachineBehaviour[]> stateBehaviours = new Dictionary<State, StateMachineBehaviour[]>();
        State current;
        float time;

        public float speed { get; set; } = 1f;

        public void SetFloat(string name, float value) { floats[name] = value; }
        public float GetFloat(string name) { floats.TryGetValue(name, out float v); return v; }
        public void SetBool(string name, bool value) { bools[name] = value; }
        public bool GetBool(string name) { bools.TryGetValue(name, out bool v); return v; }
        // A trigger stays set until a transition that it enters consumes it, or until reset.
        public void SetTrigger(string name) { triggers.Add(name); bools[name] = true; }
        public void ResetTrigger(string name) { bools[name] = false; }

        public void Play(string stateName)
        {
            State state = Find(stateName);
            if (state != null) Enter(state);
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(current?.name); }

        State Find(string name) { return m_States?.FirstOrDefault(s => s.name == name); }

        /// <summary>One animation update, after the scripts' Update and coroutines, as Unity runs it.</summary>
        internal void Tick()
        {
            if (m_States == null || m_States.Length == 0 || speed == 0f) return;
            if (current == null) Enter(Find(m_DefaultState) ?? m_States[0]);
            State next = Pick(m_AnyStateTransitions, false) ?? Pick(current.transitions, false);
            if (next != null)
            {
                Enter(next);
                return;
            }
            State playing = current;
            float from = time;
            time += Time.deltaTime * speed;
            if (playing.length <= 0f) return;
            foreach (ClipEvent e in playing.events ?? new ClipEvent[0])
                if (e.time >= from && e.time < Mathf.Min(time, playing.length) && current == playing)
                    EngineLoop.Send(gameObject, e.functionName);
            if (current != playing || time < playing.length) return;
            next = Pick(playing.transitions, true);
            if (next != null) Enter(next);
            else time -= playing.length;
        }

        State Pick(Transition[] transitions, bool atEnd)
        {
            foreach (Transition t in transitions ?? new Transition[0])
            {
                State to = Find(t.destinationState);
                Condition[] conditions = t.conditions ?? new Condition[0];
                // Any State's transitions enter the state that plays only when they can transition to self.
                if (t.hasExitTime != atEnd || to == null || transitions == m_AnyStateTransitions && to == current && !t.canTransitionToSelf || !conditions.All(Holds)) continue;
                foreach (Condition c in conditions)
                    if (c.mode == ConditionMode.If && triggers.Contains(c.parameter)) bools[c.parameter] = false;
                return to;
            }
            return null;
        }

        bool Holds(Condition c)
        {
            switch (c.mode)
            {
                case ConditionMode.If: return GetBool(c.parameter);
                case ConditionMode.IfNot: return !GetBool(c.parameter);
                case ConditionMode.Greater: return GetFloat(c.parameter) > c.threshold;
                default: return GetFloat(c.parameter) < c.threshold;
            }
        }

        void Enter(State next)
        {
            State left = current;
            if (left != null)
                foreach (StateMachineBehaviour b in Behaviours(left)) Notify(() => b.OnStateExit(this, new AnimatorStateInfo(left.name), 0));
            current = next;
            time = 0f;
            foreach (StateMachineBehaviour b in Behaviours(next)) Notify(() => b.OnStateEnter(this, new AnimatorStateInfo(next.name), 0));
        }

        StateMachineBehaviour[] Behaviours(State state)
        {
            if (!stateBehaviours.TryGetValue(state, out StateMachineBehaviour[] found))
                stateBehaviours[state] = found = (state.behaviours ?? new string[0])
                    .Select(n => ScriptableObject.CreateInstance(Resources.FindType(n) ?? throw new InvalidOperationException("unknown behaviour " + n)))
                    .Cast<StateMachineBehaviour>().ToArray();
            return found;
        }

        static void Notify(Action call)
        {
            try { call(); }
            catch (Exception e) { EngineLoop.Report(e); }
        }
    }

    public struct AnimatorStateInfo
    {
        readonly string stateName;

        internal AnimatorStateInfo(string stateName) { this.stateName = stateName; }

        public bool IsName(string name) { return stateName == name; }
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }
}
