// Stand-in for Unity's coroutine scheduler and yield instructions: null, WaitForSeconds (scaled
// time), WaitForEndOfFrame, nested IEnumerator, Coroutine, AsyncOperation and other waits.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class YieldInstruction
    {
        /// <summary>While true, a coroutine that yielded this keeps waiting.</summary>
        internal virtual bool KeepWaiting
        {
            get { return false; }
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool isDone;

        internal override bool KeepWaiting
        {
            get { return !isDone; }
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitFor;
        internal float resumeTime;
        internal int yieldFrame;
        internal bool done;

        internal Coroutine()
        {
        }

        internal override bool KeepWaiting
        {
            get { return !done; }
        }
    }

    static class Coroutines
    {
        static readonly List<Coroutine> all = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner };
            co.stack.Push(routine);
            all.Add(co);
            Step(co);
            return co;
        }

        static void Step(Coroutine co)
        {
            while (!co.done)
            {
                if (co.stack.Count == 0)
                {
                    Finish(co);
                    return;
                }
                var top = co.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Engine.ReportException(e);
                    Finish(co);
                    return;
                }
                if (co.done)
                {
                    return;
                }
                if (!more)
                {
                    co.stack.Pop();
                    continue;
                }
                var y = top.Current;
                if (y is IEnumerator nested)
                {
                    co.stack.Push(nested);
                    continue;
                }
                co.waitFor = y;
                co.yieldFrame = Time.frameCount;
                if (y is WaitForSeconds w)
                {
                    co.resumeTime = Time.time + w.seconds;
                }
                return;
            }
        }

        static void Finish(Coroutine co)
        {
            co.done = true;
            co.stack.Clear();
            all.Remove(co);
        }

        static bool Ready(Coroutine co, bool endOfFrame)
        {
            if (co.waitFor is WaitForEndOfFrame)
            {
                return endOfFrame;
            }
            if (endOfFrame || co.yieldFrame >= Time.frameCount)
            {
                return false;
            }
            if (co.waitFor is WaitForSeconds)
            {
                return Time.time >= co.resumeTime;
            }
            if (co.waitFor is YieldInstruction yi)
            {
                return !yi.KeepWaiting;
            }
            return true;
        }

        /// <summary>Resumes the coroutines whose wait is over: after Update, or at the end of the frame.</summary>
        internal static void RunFrame(bool endOfFrame)
        {
            foreach (var co in all.ToArray())
            {
                if (co.done)
                {
                    continue;
                }
                if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy)
                {
                    Finish(co);
                    continue;
                }
                if (Ready(co, endOfFrame))
                {
                    Step(co);
                }
            }
        }

        internal static void Stop(Coroutine co)
        {
            if (co != null)
            {
                Finish(co);
            }
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (var co in all.ToArray())
            {
                if (ReferenceEquals(co.owner, owner))
                {
                    Finish(co);
                }
            }
        }

        internal static void Reset()
        {
            all.Clear();
        }
    }
}
