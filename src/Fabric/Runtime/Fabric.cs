/*
 * Starts kits by reflection: the platform Impl, made once in the static constructor, returns
 * comma-separated "Class.Method" names, and each one is resolved to a type and a static method
 * that is then invoked.
 */
using System;
using System.Reflection;
using Fabric.Runtime.Internal;
using UnityEngine;

namespace Fabric.Runtime
{
    public class Fabric
    {
        private static readonly Impl impl;

        static Fabric()
        {
            impl = Impl.Make();
        }

        public static void Initialize()
        {
            var rawValues = impl.Initialize();
            if (String.IsNullOrEmpty(rawValues)) return;

            foreach (var kitMethod in rawValues.Split(','))
            {
                Initialize(kitMethod);
            }
        }

        internal static void Initialize(string kitMethod)
        {
            // For "A.B.Init" the last dot splits it into class "A.B" and method "Init", so class
            // names may hold dots of their own.
            var lastDot = kitMethod.LastIndexOf('.');
            var kitClass = kitMethod.Substring(0, lastDot);
            var method = kitMethod.Substring(lastDot + 1);

            var type = Type.GetType(kitClass);
            if (type == null) return;

            var info = type.GetMethod(method, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static);
            if (info == null) return;

            // ScriptableObject types are made through CreateInstance instead of a constructor, and
            // the instance is passed as the target even though the method is static.
            var kitObject = typeof(ScriptableObject).IsAssignableFrom(type)
                ? ScriptableObject.CreateInstance(type)
                : Activator.CreateInstance(type);

            if (kitObject == null) return;
            info.Invoke(kitObject, new object[0]);
        }
    }
}
