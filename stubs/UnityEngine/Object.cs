// Stand-in for UnityEngine.Object and ScriptableObject: names, fake-null, Instantiate (of a
// GameObject or component: whole hierarchy clone with Unity's field rules), Destroy,
// DontDestroyOnLoad, FindObjectsOfType.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class Object
    {
        string _name = "";
        internal bool destroyed;
        internal bool pendingDestroy;

        public string name
        {
            get { return _name; }
            set { _name = value; }
        }

        public static implicit operator bool(Object obj)
        {
            return !IsNull(obj);
        }

        internal static bool IsNull(Object obj)
        {
            return ReferenceEquals(obj, null) || obj.destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn)
            {
                return an && bn;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            if (other is Object o)
            {
                return this == o;
            }
            return other == null && destroyed;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            return name + " (" + GetType().Name + ")";
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Cloner.Clone(original);
        }

        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj))
            {
                return;
            }
            Engine.ScheduleDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (IsNull(obj))
            {
                return;
            }
            Engine.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if (go == null && target is Component c)
            {
                go = c.gameObject;
            }
            // A target that is neither a GameObject nor a component also gets this warning here,
            // unlike Unity, whose DontDestroyOnLoad accepts any Object.
            if (go == null || go.transform.parent != null)
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects");
                return;
            }
            go.scene = SceneManagement.SceneManager.dontDestroyScene;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var result = new List<T>();
            foreach (var go in Engine.gameObjects.ToArray())
            {
                if (go.destroyed || !go.activeInHierarchy)
                {
                    continue;
                }
                if (go is T g)
                {
                    result.Add(g);
                    // When T matches the GameObject, its components are skipped, so with T of
                    // Object only GameObjects come back; Unity's search also returns the
                    // components and loaded assets such as ScriptableObjects.
                    continue;
                }
                foreach (var c in go.components)
                {
                    if (c is T t)
                    {
                        result.Add(t);
                    }
                }
            }
            return result.ToArray();
        }
    }

    public class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(Type type)
        {
            // No Awake or OnEnable is called here, unlike Unity's CreateInstance, which calls
            // both.
            return (ScriptableObject)Activator.CreateInstance(type);
        }
    }

    /// <summary>
    /// Copies a GameObject hierarchy as Unity's Instantiate does: a new instance of every
    /// component, with public and [SerializeField] fields copied (engine components: every field
    /// not marked [NonSerialized]), and references into the copied hierarchy pointed at the copies.
    /// </summary>
    static class Cloner
    {
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
        static readonly Assembly engineAssembly = typeof(Object).Assembly;

        public static Object Clone(Object original)
        {
            if (Object.IsNull(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null)
            {
                throw new NotSupportedException("The stand-in instantiates GameObjects and components only.");
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject copy;
            using (Engine.Defer())
            {
                copy = CopyHierarchy(srcGo, null, map);
                copy.name = srcGo.name + "(Clone)";
                copy.transform.localPosition = srcGo.transform.position;
                copy.transform.localRotation = srcGo.transform.rotation;
                foreach (var pair in map.ToArray())
                {
                    if (pair.Key is Component src && !(src is Transform))
                    {
                        CopyFields(src, (Component)pair.Value, map);
                    }
                    else if (pair.Key is RectTransform srcRt)
                    {
                        ((RectTransform)pair.Value).CopyLayout(srcRt);
                    }
                }
            }
            return (Object)map[original];
        }

        static GameObject CopyHierarchy(GameObject src, Transform parent, Dictionary<object, object> map)
        {
            var go = new GameObject(src.name);
            map[src] = go;
            if (src.transform is RectTransform)
            {
                go.AddComponent<RectTransform>();
            }
            map[src.transform] = go.transform;
            go.tag = src.tag;
            go.layer = src.layer;
            go.SetActive(src.activeSelf);
            if (parent != null)
            {
                go.transform.SetParent(parent, false);
            }
            go.transform.localPosition = src.transform.localPosition;
            go.transform.localRotation = src.transform.localRotation;
            go.transform.localScale = src.transform.localScale;
            foreach (var c in src.components)
            {
                if (c is Transform || c.destroyed)
                {
                    continue;
                }
                var nc = go.AddComponentOfType(c.GetType());
                map[c] = nc;
            }
            for (int i = 0; i < src.transform.childCount; i++)
            {
                CopyHierarchy(src.transform.GetChild(i).gameObject, go.transform, map);
            }
            return go;
        }

        static bool IsEngineType(Type t)
        {
            return t.Assembly == engineAssembly;
        }

        static FieldInfo[] Fields(Type type)
        {
            if (fieldCache.TryGetValue(type, out var cached))
            {
                return cached;
            }
            var list = new List<FieldInfo>();
            // Unlike JsonUtility: every field of the engine's own types, and Object references too.
            foreach (var f in FieldRule.Serialized(type, true))
            {
                if (IsEngineType(f.DeclaringType) || IsSerializableType(f.FieldType))
                {
                    list.Add(f);
                }
            }
            var arr = list.ToArray();
            fieldCache[type] = arr;
            return arr;
        }

        static bool IsSerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
            {
                return true;
            }
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract && !typeof(Object).IsAssignableFrom(t))
            {
                return false;
            }
            if (t.IsArray)
            {
                // Arrays of arrays pass here, and List<List<int>> passes at the list check below,
                // unlike Unity, which does not serialize nested collections.
                return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return IsSerializableType(t.GetGenericArguments()[0]);
            }
            if (t.IsGenericType)
            {
                return false;
            }
            // Every remaining struct counts here, with or without [Serializable], unlike Unity,
            // which copies only its own structs and those marked [Serializable].
            if (t.IsValueType)
            {
                return true;
            }
            return t.IsDefined(typeof(SerializableAttribute), false) || IsEngineType(t);
        }

        static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            foreach (var f in Fields(src.GetType()))
            {
                f.SetValue(dst, CloneValue(f.GetValue(src), map));
            }
        }

        static object CloneValue(object value, Dictionary<object, object> map)
        {
            // A null field of a [Serializable] class type stays null here, unlike Unity, which
            // fills such a field with a new instance.
            if (value == null || value is string || value.GetType().IsValueType)
            {
                return value;
            }
            if (value is Object obj)
            {
                return map.TryGetValue(obj, out var mapped) ? mapped : obj;
            }
            if (value is Delegate)
            {
                return null;
            }
            // A reference seen before gets its earlier copy back, so shared and cyclic references
            // survive the copy; Unity's serializer, without [SerializeReference], gives each field
            // its own copy and stops at a depth limit.
            if (map.TryGetValue(value, out var done))
            {
                return done;
            }
            if (value is Array arr)
            {
                var copy = Array.CreateInstance(arr.GetType().GetElementType(), arr.Length);
                map[value] = copy;
                for (int i = 0; i < arr.Length; i++)
                {
                    copy.SetValue(CloneValue(arr.GetValue(i), map), i);
                }
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                map[value] = copy;
                foreach (var item in list)
                {
                    copy.Add(CloneValue(item, map));
                }
                return copy;
            }
            var type = value.GetType();
            if (type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)
            {
                // A class with no parameterless constructor keeps the original instance, shared by
                // both copies, unlike Unity, which deep-copies a [Serializable] class without
                // needing that constructor.
                return value;
            }
            var clone = Activator.CreateInstance(type, true);
            map[value] = clone;
            CopyFields(value, clone, map);
            return clone;
        }
    }

    /// <summary>
    /// Unity's field rule, shared by Instantiate (Cloner) and JsonUtility: the instance fields of a
    /// type and of its bases up to the engine's base classes, base class fields first, that are not
    /// [NonSerialized] or readonly and are public or [SerializeField]. With engineFields, the fields of
    /// the engine's own types count whatever their access.
    /// </summary>
    static class FieldRule
    {
        internal static List<FieldInfo> Serialized(Type type, bool engineFields)
        {
            var chain = new List<Type>();
            for (var t = type; t != null && t != typeof(Object) && t != typeof(Component)
                 && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            {
                chain.Insert(0, t);
            }
            var list = new List<FieldInfo>();
            foreach (var t in chain)
            {
                bool anyAccess = engineFields && t.Assembly == typeof(Object).Assembly;
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsInitOnly)
                    {
                        continue;
                    }
                    if (anyAccess || f.IsPublic || f.IsDefined(typeof(SerializeField), false))
                    {
                        list.Add(f);
                    }
                }
            }
            return list;
        }
    }
}
