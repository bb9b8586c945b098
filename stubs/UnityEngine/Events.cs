// Stand-in for UnityEngine.Events: UnityAction delegates and UnityEvent / UnityEvent<T0> with
// runtime listeners only (AddListener; Invoke is internal, for the stand-in's UI and the host).
using System;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            if (call != null)
            {
                listeners.Add(call);
            }
        }

        /// <summary>Calls every listener in the order added; a listener that throws is logged and the rest still run.</summary>
        internal void Invoke()
        {
            foreach (var call in listeners.ToArray())
            {
                try
                {
                    call();
                }
                catch (Exception e)
                {
                    Engine.ReportException(e);
                }
            }
        }
    }

    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call)
        {
            if (call != null)
            {
                listeners.Add(call);
            }
        }

        /// <summary>Calls every listener with the argument; a listener that throws is logged and the rest still run.</summary>
        internal void Invoke(T0 arg0)
        {
            foreach (var call in listeners.ToArray())
            {
                try
                {
                    call(arg0);
                }
                catch (Exception e)
                {
                    Engine.ReportException(e);
                }
            }
        }
    }
}
