// Stand-in for UnityEngine.GameObject: components, active state with Unity's
// activeSelf/activeInHierarchy rules, tags and layers.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        bool _activeSelf = true;
        Scene _scene;
        string _tag = "Untagged";

        public GameObject(string name)
        {
            this.name = name;
            _scene = Engine.SceneForNewObjects();
            Engine.Register(this);
            AddComponentOfType(typeof(Transform));
        }

        public Transform transform
        {
            get { return (Transform)components[0]; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        internal string tag
        {
            get { return _tag; }
            // Any string is stored here, unlike Unity, where assigning a tag that is not defined
            // in the project's tag list throws a UnityException.
            set { _tag = value; }
        }

        public int layer { internal get; set; }

        /// <summary>The scene of this object's root.</summary>
        internal Scene scene
        {
            get
            {
                var root = transform.root;
                return root == transform ? _scene : root.gameObject._scene;
            }
            set { _scene = value; }
        }

        public bool activeSelf
        {
            get { return _activeSelf; }
        }

        internal bool activeInHierarchy
        {
            get
            {
                if (!_activeSelf || destroyed)
                {
                    return false;
                }
                var p = transform.parent;
                return p == null || p.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (_activeSelf == value)
            {
                return;
            }
            bool before = activeInHierarchy;
            _activeSelf = value;
            if (before != activeInHierarchy)
            {
                Engine.OnActiveChanged(this, !before);
            }
        }

        public bool CompareTag(string tag)
        {
            return _tag == tag;
        }

        public T GetComponent<T>()
        {
            foreach (var c in components)
            {
                if (c is T t && !c.destroyed)
                {
                    return t;
                }
            }
            return default(T);
        }

        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
            {
                if (!t.gameObject.activeInHierarchy)
                {
                    continue;
                }
                var c = t.gameObject.GetComponent<T>();
                if (c != null)
                {
                    return c;
                }
            }
            return default(T);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponentOfType(typeof(T));
        }

        internal Component AddComponentOfType(Type type)
        {
            if (type == typeof(RectTransform) && components.Count > 0 && components[0] is Transform old && !(old is RectTransform))
            {
                var rt = new RectTransform();
                rt.Attach(this);
                rt.ReplaceTransform(old);
                components[0] = rt;
                return rt;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            c.Attach(this);
            components.Add(c);
            Engine.OnComponentAdded(c);
            return c;
        }
    }
}
