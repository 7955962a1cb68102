// Stands in for UnityEngine.Events: UnityEvent and UnityAction, with runtime listeners and the persistent (editor-wired) calls that RemoveAllListeners keeps.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string methodName;

        internal void Invoke()
        {
            if (target != null)
            {
                ((Action)Delegate.CreateDelegate(typeof(Action), target, methodName))();
            }
        }
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] private List<PersistentCall> _persistentCalls = new List<PersistentCall>();
        private List<Delegate> _calls = new List<Delegate>();

        internal void AddCall(Delegate call) => _calls.Add(call);

        internal void RemoveCall(Delegate call) => _calls.Remove(call);

        internal void AddPersistentCall(Delegate call) =>
            _persistentCalls.Add(new PersistentCall { target = (Object)call.Target, methodName = call.Method.Name });

        public void RemoveAllListeners() => _calls.Clear();

        protected void InvokeCalls<T>(Action<T> invoke) where T : Delegate
        {
            foreach (var call in _persistentCalls.ToArray())
            {
                call.Invoke();
            }
            foreach (var call in _calls.ToArray())
            {
                invoke((T)call);
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => AddCall(call);

        public void RemoveListener(UnityAction call) => RemoveCall(call);

        public void Invoke() => InvokeCalls<UnityAction>(call => call());
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => AddCall(call);

        public void RemoveListener(UnityAction<T0> call) => RemoveCall(call);

        public void Invoke(T0 arg0) => InvokeCalls<UnityAction<T0>>(call => call(arg0));
    }
}

namespace UnityEditor.Events
{
    using UnityEngine.Events;

    public static class UnityEventTools
    {
        public static void AddPersistentListener(UnityEvent unityEvent, UnityAction call) => unityEvent.AddPersistentCall(call);
    }
}
