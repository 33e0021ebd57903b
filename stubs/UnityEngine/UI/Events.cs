// Stand-in for Unity's UnityEngine.Events: UnityAction delegates and UnityEvents whose listeners run in order.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        // Run-time listeners belong to this event object only: a copy made by Instantiate starts with none, as in Unity.
        private static readonly ConditionalWeakTable<UnityEventBase, List<Delegate>> s_Calls = new ConditionalWeakTable<UnityEventBase, List<Delegate>>();
        private List<Delegate> Listeners { get { return s_Calls.GetValue(this, _ => new List<Delegate>()); } }

        protected void Add(Delegate call) { if (call != null) Listeners.Add(call); }
        // Listeners added while invoking take effect from the next Invoke.
        protected Delegate[] Calls() { return Listeners.ToArray(); }
        public void RemoveAllListeners() { Listeners.Clear(); }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { Add(call); }
        public void Invoke() { foreach (var d in Calls()) ((UnityAction)d)(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { Add(call); }
        public void Invoke(T0 arg0) { foreach (var d in Calls()) ((UnityAction<T0>)d)(arg0); }
    }
}
