// Stand-in for UnityEngine.Events: UnityEvent and UnityAction. Listeners that the scene holds
// (set in the inspector) are added with AddPersistentListener and survive RemoveAllListeners;
// AddListener ones are runtime listeners. Invoke runs persistent then runtime listeners.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        // Scene-held listeners are copied with the object (Instantiate); runtime ones are not.
        List<Delegate> persistentCalls = new List<Delegate>();
        [NonSerialized] List<Delegate> runtimeCalls = new List<Delegate>();

        protected List<Delegate> Persistent { get { return persistentCalls ?? (persistentCalls = new List<Delegate>()); } }
        protected List<Delegate> Runtime { get { return runtimeCalls ?? (runtimeCalls = new List<Delegate>()); } }

        // A copy, so listeners added or removed while invoking wait for the next Invoke.
        protected List<Delegate> Calls()
        {
            List<Delegate> all = new List<Delegate>(Persistent);
            all.AddRange(Runtime);
            return all;
        }

        public void RemoveAllListeners()
        {
            Runtime.Clear();
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { if (call != null) Runtime.Add(call); }
        public void AddPersistentListener(UnityAction call) { if (call != null) Persistent.Add(call); }

        public void Invoke()
        {
            foreach (Delegate d in Calls())
                ((UnityAction)d)();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { if (call != null) Runtime.Add(call); }
        public void AddPersistentListener(UnityAction<T0> call) { if (call != null) Persistent.Add(call); }
        public void AddPersistentListener(UnityAction call) { if (call != null) Persistent.Add(call); }

        public void Invoke(T0 arg0)
        {
            foreach (Delegate d in Calls()) {
                if (d is UnityAction<T0> a) a(arg0);
                else ((UnityAction)d)();
            }
        }
    }
}
