// Stand-in for Unity's UI events: UnityEventBase, UnityEvent and UnityEvent<T0>. Runtime listeners live
// in a plain list (not copied by Instantiate); the persistent calls that a scene or prefab wires up
// (m_PersistentCalls: target and method name) are serialized and called first, as in Unity.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine.Events
{
    [Serializable]
    class PersistentCall
    {
        [SerializeField] Object m_Target = null;
        [SerializeField] string m_MethodName = "";

        internal void Invoke(object[] args)
        {
            if (m_Target == null || string.IsNullOrEmpty(m_MethodName)) return;
            MethodInfo m = EngineLoop.FindMethod(m_Target.GetType(), m_MethodName, args.Length) ?? EngineLoop.FindMethod(m_Target.GetType(), m_MethodName, 0);
            if (m == null) return;
            try { m.Invoke(m_Target, m.GetParameters().Length == 0 ? null : args); }
            catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
        }
    }

    [Serializable]
    class PersistentCallGroup
    {
        [SerializeField] internal List<PersistentCall> m_Calls = new List<PersistentCall>();
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] PersistentCallGroup m_PersistentCalls = new PersistentCallGroup();
        List<Delegate> runtimeCalls;

        List<Delegate> Calls { get { return runtimeCalls ?? (runtimeCalls = new List<Delegate>()); } }

        internal void AddCall(Delegate call) { Calls.Add(call); }
        internal void RemoveCall(Delegate call) { Calls.Remove(call); }

        public void RemoveAllListeners() { Calls.Clear(); }

        internal Delegate[] InvokePersistent(params object[] args)
        {
            if (m_PersistentCalls != null && m_PersistentCalls.m_Calls != null)
                foreach (PersistentCall call in m_PersistentCalls.m_Calls.ToArray()) call?.Invoke(args);
            return Calls.ToArray();
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { AddCall(call); }
        public void RemoveListener(UnityAction call) { RemoveCall(call); }
        public void Invoke() { foreach (UnityAction call in InvokePersistent()) call(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { AddCall(call); }
        public void RemoveListener(UnityAction<T0> call) { RemoveCall(call); }
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> call in InvokePersistent(arg0)) call(arg0); }
    }
}
