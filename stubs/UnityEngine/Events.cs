// Stand-in for UnityEngine.Events (Unity engine), headless: UnityEvent and UnityAction (runtime listeners).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        public abstract void RemoveAllListeners();
    }

    // Listeners run in the order added; Invoke walks a copy so a listener may add or remove others.
    // Persistent listeners (what the scene's inspector sets; the host adds them) run first and stay through RemoveAllListeners.
    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        [NonSerialized] readonly List<UnityAction> calls = new List<UnityAction>();
        [NonSerialized] readonly List<UnityAction> persistent = new List<UnityAction>();
        public void AddListener(UnityAction call) => calls.Add(call);
        public void AddPersistentListener(UnityAction call) => persistent.Add(call);
        public override void RemoveAllListeners() => calls.Clear();
        public void Invoke() { foreach (UnityAction c in persistent.Concat(calls).ToArray()) c(); }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        [NonSerialized] readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => calls.Add(call);
        public override void RemoveAllListeners() => calls.Clear();
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> c in calls.ToArray()) c(arg0); }
    }
}
