// Stand-in for Unity: Component, Behaviour and MonoBehaviour. The engine loop (EngineLoop) calls the
// lifecycle methods by name; MonoBehaviour keeps its coroutines and Invoke timers.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Component : Object
    {
        internal GameObject go;

        public GameObject gameObject { get { return go; } internal set { go = value; } }
        public Transform transform { get { return go.transform; } }
        public string tag { get { return go.tag; } set { go.tag = value; } }
        public override string name { get { return go.name; } set { go.name = value; } }

        /// <summary>
        /// Any string is compared here, even a tag that is not defined; Unity logs an error for an
        /// undefined tag.
        /// </summary>
        public bool CompareTag(string tag) { return go.tag == tag; }
        public Component GetComponent(Type type) { return go.GetComponent(type); }
        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public T[] GetComponents<T>() { return go.GetComponents<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return go.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return go.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return go.GetComponentInParent<T>(); }
    }

    public partial class Behaviour : Component
    {
        bool enabledField = true;
        internal bool awoken, enableCalled, started;

        public bool enabled
        {
            get { return enabledField; }
            set
            {
                if (enabledField == value) return;
                enabledField = value;
                EngineLoop.EnabledChanged(this);
            }
        }

        public bool isActiveAndEnabled { get { return enabledField && go.activeInHierarchy; } }
    }

    public partial class MonoBehaviour : Behaviour
    {
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal readonly List<InvokeTimer> invokes = new List<InvokeTimer>();

        public static void print(object message) { Debug.Log(message); }

        public Coroutine StartCoroutine(IEnumerator routine) { return EngineLoop.StartCoroutine(this, routine, null); }

        public Coroutine StartCoroutine(string methodName)
        {
            // If no instance method with this name and no parameters exists, FindMethod gives null
            // and this line throws a NullReferenceException, while Unity only logs that the
            // coroutine couldn't be started.
            var routine = (IEnumerator)EngineLoop.FindMethod(GetType(), methodName, 0).Invoke(this, null);
            return EngineLoop.StartCoroutine(this, routine, methodName);
        }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            var routine = (IEnumerator)EngineLoop.FindMethod(GetType(), methodName, 1).Invoke(this, new[] { value });
            return EngineLoop.StartCoroutine(this, routine, methodName);
        }

        public void StopCoroutine(string methodName)
        {
            foreach (Coroutine c in coroutines) if (c.methodName == methodName) c.stopped = true;
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in coroutines) c.stopped = true;
        }

        public void Invoke(string methodName, float time) { invokes.Add(new InvokeTimer(methodName, Time.time + time, -1f)); }

        public void InvokeRepeating(string methodName, float time, float repeatRate) { invokes.Add(new InvokeTimer(methodName, Time.time + time, repeatRate)); }

        public void CancelInvoke() { invokes.Clear(); }

        public void CancelInvoke(string methodName) { invokes.RemoveAll(i => i.methodName == methodName); }
    }

    internal sealed class InvokeTimer
    {
        public readonly string methodName;
        public float due;
        public readonly float repeat;
        public InvokeTimer(string methodName, float due, float repeat) { this.methodName = methodName; this.due = due; this.repeat = repeat; }
    }
}
