// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour: component lookups, enabled
// state, coroutines and Invoke. The life-cycle messages are sent by UnityEngine.StandIn.Engine.
using System.Collections;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class Component : Object
    {
        GameObject _gameObject;

        internal virtual void Attach(GameObject go)
        {
            _gameObject = go;
            name = go.name;
        }

        public GameObject gameObject
        {
            get { return _gameObject; }
        }

        public Transform transform
        {
            get { return _gameObject.transform; }
        }

        public bool CompareTag(string tag)
        {
            return _gameObject.CompareTag(tag);
        }

        public T GetComponent<T>()
        {
            return _gameObject.GetComponent<T>();
        }

        public T GetComponentInParent<T>()
        {
            return _gameObject.GetComponentInParent<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            Collect(transform, includeInactive, list, true);
            return list.Count > 0 ? list[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            Collect(transform, includeInactive, list, false);
            return list.ToArray();
        }

        static bool Collect<T>(Transform t, bool includeInactive, List<T> list, bool firstOnly)
        {
            var go = t.gameObject;
            if (!includeInactive && !go.activeInHierarchy)
            {
                return false;
            }
            foreach (var c in go.components)
            {
                if (c is T found && !c.destroyed)
                {
                    list.Add(found);
                    if (firstOnly)
                    {
                        return true;
                    }
                }
            }
            for (int i = 0; i < t.childCount; i++)
            {
                if (Collect(t.GetChild(i), includeInactive, list, firstOnly))
                {
                    return true;
                }
            }
            return false;
        }
    }

    public class Behaviour : Component
    {
        bool _enabled = true;

        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value)
                {
                    return;
                }
                _enabled = value;
                if (this is MonoBehaviour mb)
                {
                    Engine.OnEnabledChanged(mb);
                }
            }
        }

        public bool isActiveAndEnabled
        {
            get { return _enabled && gameObject != null && gameObject.activeInHierarchy; }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;
        internal bool enabledState;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + gameObject.name + "' is inactive!");
                return null;
            }
            return Coroutines.Start(this, routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            Coroutines.Stop(routine);
        }

        public void StopAllCoroutines()
        {
            Coroutines.StopAll(this);
        }

        public void Invoke(string methodName, float time)
        {
            Engine.AddInvoke(this, methodName, time);
        }
    }
}
