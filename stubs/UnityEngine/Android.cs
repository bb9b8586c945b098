// Stand-in for UnityEngine AndroidJavaObject, AndroidJavaClass, AndroidJavaProxy and
// AndroidJavaRunnable: a plain recording device. Calls and fields typed AndroidJavaObject answer
// with another stand-in object, arrays are empty, numbers 0, strings empty; runOnUiThread runs the
// runnable at once; proxies can be invoked by method name. No signature hash is ever accepted.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public delegate void AndroidJavaRunnable();

    public class AndroidJavaObject
    {
        /// <summary>One thing asked of a stand-in object: a method or field and the arguments.</summary>
        internal sealed class Request
        {
            internal string member;
            internal object[] args;
        }

        /// <summary>Every line asked of the device since the last ResetLog ("new X", "call m", ...).</summary>
        internal static readonly List<string> log = new List<string>();
        /// <summary>Every request of every object, in order.</summary>
        internal static readonly List<Request> requests = new List<Request>();

        internal readonly object[] constructorArgs;

        public AndroidJavaObject(string className, params object[] args)
            : this(args, "new " + className)
        {
        }

        private protected AndroidJavaObject(object[] args, string logLine)
        {
            constructorArgs = args ?? new object[0];
            if (logLine != null)
            {
                log.Add(logLine);
            }
        }

        public void Call(string methodName, params object[] args)
        {
            Record("call", methodName, args, null);
            if (methodName == "runOnUiThread")
            {
                foreach (var a in args ?? new object[0])
                {
                    if (a is AndroidJavaRunnable runnable)
                    {
                        try
                        {
                            runnable();
                        }
                        catch (Exception e)
                        {
                            Engine.ReportException(e);
                        }
                    }
                }
            }
        }

        public T Call<T>(string methodName, params object[] args)
        {
            return (T)Record("call", methodName, args, typeof(T));
        }

        public T Get<T>(string fieldName)
        {
            return (T)Record("get", fieldName, null, typeof(T));
        }

        internal object Record(string kind, string member, object[] args, Type answerType)
        {
            log.Add(kind + " " + member);
            requests.Add(new Request { member = member, args = args ?? new object[0] });
            return answerType == null ? null : Answer(answerType);
        }

        static object Answer(Type t)
        {
            if (t == typeof(string))
            {
                return "";
            }
            if (t.IsArray)
            {
                return Array.CreateInstance(t.GetElementType(), 0);
            }
            if (t == typeof(AndroidJavaClass))
            {
                return new AndroidJavaClass();
            }
            if (typeof(AndroidJavaObject).IsAssignableFrom(t))
            {
                return new AndroidJavaObject(new object[0], null);
            }
            return t.IsValueType ? Activator.CreateInstance(t) : null;
        }

        /// <summary>The argument lists passed to a method (any object, in call order).</summary>
        internal static List<object[]> ArgsOf(string member)
        {
            return requests.Where(r => r.member == member).Select(r => r.args).ToList();
        }

        internal static void ResetLog()
        {
            log.Clear();
            requests.Clear();
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className)
            : base(new object[0], "class " + className)
        {
        }

        /// <summary>An answer object (not logged).</summary>
        internal AndroidJavaClass()
            : base(new object[0], null)
        {
        }

        public T GetStatic<T>(string fieldName)
        {
            return (T)Record("getstatic", fieldName, null, typeof(T));
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            return (T)Record("callstatic", methodName, args, typeof(T));
        }
    }

    public class AndroidJavaProxy
    {
        public AndroidJavaProxy(string javaInterface)
        {
            AndroidJavaObject.log.Add("proxy " + javaInterface);
        }

        /// <summary>What the Java side does: calls the public method of that name (matching argument count).</summary>
        internal object Invoke(string methodName, params object[] args)
        {
            args = args ?? new object[0];
            var method = GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
                .FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length == args.Length);
            if (method == null)
            {
                throw new MissingMethodException(GetType().Name, methodName);
            }
            try
            {
                return method.Invoke(this, args);
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }
    }
}
