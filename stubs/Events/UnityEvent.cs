// Stand-in for the engine's UnityEvent and UnityAction (UnityEngine.Events): runtime listeners
// added in code, invoked in the order they were added. Invoke works on a copy of the listener
// list, so a listener may add or remove listeners while the event runs. Only runtime listeners
// exist here: the inspector's persistent calls are wired by the host in code. The listener
// list is not a stored field, so Instantiate gives a copy a fresh event without listeners.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        public abstract void RemoveAllListeners();
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        private readonly List<UnityAction> m_Listeners = new List<UnityAction>();

        public UnityEvent()
        {
        }

        public void AddListener(UnityAction call)
        {
            if (call != null)
            {
                m_Listeners.Add(call);
            }
        }

        public override void RemoveAllListeners()
        {
            m_Listeners.Clear();
        }

        public void Invoke()
        {
            foreach (UnityAction listener in m_Listeners.ToArray())
            {
                listener();
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        private readonly List<UnityAction<T0>> m_Listeners = new List<UnityAction<T0>>();

        public UnityEvent()
        {
        }

        public void AddListener(UnityAction<T0> call)
        {
            if (call != null)
            {
                m_Listeners.Add(call);
            }
        }

        public override void RemoveAllListeners()
        {
            m_Listeners.Clear();
        }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> listener in m_Listeners.ToArray())
            {
                listener(arg0);
            }
        }
    }
}
