// Stand-in for the Obdatec SDK (Obdatec, Obdatec.Extend): ads, analytics (Tj), channel, tool and pay
// managers as lazily created singletons. Every call is logged; ads are never ready or shown unless the
// host marks a slot (UnityEngine.StandIn.Sdk); the channel is a host setting, empty by default.
using System;
using System.Collections.Generic;
using Obdatec.Extend;
using UnityEngine;
using UnityEngine.StandIn;

namespace Obdatec.Extend
{
    public class MonoSingleton<T, TBase> : MonoBehaviour where T : MonoSingleton<T, TBase>
    {
        static T instance;

        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = null;
                    var go = new GameObject("Obdatec." + typeof(T).Name);
                    DontDestroyOnLoad(go);
                    var created = go.AddComponent<T>();
                    if (instance == null)
                    {
                        instance = created;
                    }
                }
                return instance;
            }
        }

        void Awake()
        {
            if (instance == null)
            {
                instance = (T)this;
            }
        }
    }
}

namespace Obdatec
{
    /// <summary>The calls made to the SDK, in order, e.g. "ADManager.OpenAd restart_game".</summary>
    internal static class SdkLog
    {
        internal static readonly List<string> calls = new List<string>();

        internal static void Add(string call, params object[] args)
        {
            var parts = new List<string> { call };
            foreach (var a in args)
            {
                parts.Add(a == null ? "null" : a.ToString());
            }
            calls.Add(string.Join(" ", parts));
        }
    }

    public class ADBase
    {
    }

    public class TjBase
    {
    }

    public class CoreBase
    {
    }

    public class ToolBase
    {
    }

    public class PayBase
    {
    }

    public class ADManager : MonoSingleton<ADManager, ADBase>
    {
        public void CloseAd(string name)
        {
            SdkLog.Add("ADManager.CloseAd", name);
        }

        /// <summary>The callback comes when the ad closes: on the next frame, as an SDK answers after the ad.</summary>
        public void OpenAd(string name, Action<bool> callback = null)
        {
            SdkLog.Add("ADManager.OpenAd", name);
            if (callback != null)
            {
                StartCoroutine(Answer(callback, Sdk.AdSucceeds(name)));
            }
        }

        System.Collections.IEnumerator Answer(Action<bool> callback, bool shown)
        {
            yield return null;
            callback(shown);
        }

        public void OpenAd(string name, int width, int height, int x, int y, int screenWidth, int screenHeight)
        {
            SdkLog.Add("ADManager.OpenAd", name, width, height, x, y, screenWidth, screenHeight);
        }

        public bool IsAdReady(string name)
        {
            SdkLog.Add("ADManager.IsAdReady", name);
            return Sdk.AdReady(name);
        }
    }

    public class TjManager : MonoSingleton<TjManager, TjBase>
    {
        public void TJCustomEvent(string eventId, string value)
        {
            SdkLog.Add("TjManager.TJCustomEvent", eventId, value);
        }

        public void StartLevel(string level)
        {
            SdkLog.Add("TjManager.StartLevel", level);
        }

        public void FinishLevel(string level)
        {
            SdkLog.Add("TjManager.FinishLevel", level);
        }

        public void FailLevel(string level)
        {
            SdkLog.Add("TjManager.FailLevel", level);
        }
    }

    public class CoreManager : MonoSingleton<CoreManager, CoreBase>
    {
        public string GetChannel()
        {
            SdkLog.Add("CoreManager.GetChannel");
            return Sdk.channel ?? "";
        }

        public void OpenUserAgreement()
        {
            SdkLog.Add("CoreManager.OpenUserAgreement");
        }

        public void OpenPrivacyPolicy()
        {
            SdkLog.Add("CoreManager.OpenPrivacyPolicy");
        }
    }

    public class ToolManager : MonoSingleton<ToolManager, ToolBase>
    {
        public void SetKeyEnable()
        {
            SdkLog.Add("ToolManager.SetKeyEnable");
        }

        public void ApplicationExit()
        {
            SdkLog.Add("ToolManager.ApplicationExit");
            Application.Quit();
        }
    }

    public class PayManager : MonoSingleton<PayManager, PayBase>
    {
        public bool IsSupportExit()
        {
            SdkLog.Add("PayManager.IsSupportExit");
            return Sdk.supportExit;
        }

        public void OpenExitGame()
        {
            SdkLog.Add("PayManager.OpenExitGame");
        }

        public void OpenMoreGame()
        {
            SdkLog.Add("PayManager.OpenMoreGame");
        }
    }
}

namespace UnityEngine.StandIn
{
    /// <summary>Host controls of the Obdatec SDK stand-in; Engine.Reset clears them.</summary>
    public static class Sdk
    {
        static readonly HashSet<string> readySlots = new HashSet<string>();
        static readonly HashSet<string> succeedingSlots = new HashSet<string>();

        /// <summary>What CoreManager.GetChannel returns ("" by default).</summary>
        public static string channel = "";

        /// <summary>What PayManager.IsSupportExit returns: the channel has its own exit screen (false by default).</summary>
        public static bool supportExit;

        /// <summary>Every SDK call, in order: "Manager.Method arg1 arg2 ...".</summary>
        public static IReadOnlyList<string> calls
        {
            get { return Obdatec.SdkLog.calls; }
        }

        /// <summary>Makes ADManager.IsAdReady(slot) answer ready.</summary>
        public static void SetAdReady(string slot, bool ready)
        {
            if (ready)
            {
                readySlots.Add(slot);
            }
            else
            {
                readySlots.Remove(slot);
            }
        }

        /// <summary>Makes ADManager.OpenAd(slot, callback) answer success to its callback.</summary>
        public static void SetAdSucceeds(string slot, bool success)
        {
            if (success)
            {
                succeedingSlots.Add(slot);
            }
            else
            {
                succeedingSlots.Remove(slot);
            }
        }

        internal static bool AdReady(string slot)
        {
            return slot != null && readySlots.Contains(slot);
        }

        internal static bool AdSucceeds(string slot)
        {
            return slot != null && succeedingSlots.Contains(slot);
        }

        internal static void Reset()
        {
            readySlots.Clear();
            succeedingSlots.Clear();
            channel = "";
            supportExit = false;
            Obdatec.SdkLog.calls.Clear();
        }
    }

    public static partial class Engine
    {
        static partial void ResetSdk()
        {
            Sdk.Reset();
        }
    }
}
