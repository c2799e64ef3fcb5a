// Stand-in for Unity's UnityEvent family (runtime listeners; Instantiate re-binds listeners on the copied objects).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    [Serializable]
    public abstract class UnityEventBase
    {
        internal readonly List<Delegate> _calls = new List<Delegate>();


        // A listener on a destroyed object is skipped, as in Unity.
        internal Delegate[] Calls()
        {
            List<Delegate> live = new List<Delegate>();
            foreach (Delegate d in _calls)
                if (d.Target is not Object o || o) live.Add(d);
            return live.ToArray();
        }

        // The copy Instantiate makes: listeners whose target was copied point at the copy.
        internal UnityEventBase CopyFor(Dictionary<object, object> map)
        {
            // Runtime listeners are carried into the copy, pointed at copied targets where there
            // are any. Unity's Instantiate copies only persistent listeners and leaves those added
            // with AddListener behind.
            UnityEventBase copy = (UnityEventBase)Cloner.New(GetType());
            foreach (Delegate d in _calls)
            {
                if (d.Target is Object target && map.TryGetValue(target, out object mapped))
                    copy._calls.Add(Delegate.CreateDelegate(d.GetType(), mapped, d.Method));
                else copy._calls.Add(d);
            }
            return copy;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public UnityEvent() { }
        public void AddListener(UnityAction call) => _calls.Add(call);
        public void RemoveListener(UnityAction call) => _calls.Remove(call);

        public void Invoke()
        {
            foreach (Delegate d in Calls()) ((UnityAction)d)();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => _calls.Add(call);
        public void RemoveListener(UnityAction<T0> call) => _calls.Remove(call);

        public void Invoke(T0 arg0)
        {
            foreach (Delegate d in Calls()) ((UnityAction<T0>)d)(arg0);
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) => _calls.Add(call);
        public void RemoveListener(UnityAction<T0, T1> call) => _calls.Remove(call);

        public void Invoke(T0 arg0, T1 arg1)
        {
            foreach (Delegate d in Calls()) ((UnityAction<T0, T1>)d)(arg0, arg1);
        }
    }
}
