// Stand-in for Unity's runtime statics: Time (fixed 1/60 s frames times timeScale), Debug (into
// the host's log), Application, Screen and Input (state set by the host for the next frame), and
// the inspector attributes the scripts carry. Settings holds what the host may change.
using System;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public static class Time
    {
        internal const float frameStep = 1f / 60f;
        static float _time;
        static float _deltaTime;
        static float _timeScale = 1f;

        public static float time
        {
            get { return _time; }
        }

        public static float deltaTime
        {
            get { return _deltaTime; }
        }

        public static float fixedDeltaTime
        {
            // Always 0.02 and has no setter here, whereas Unity's Time.fixedDeltaTime can be
            // assigned.
            get { return 0.02f; }
        }

        public static float timeScale
        {
            get { return _timeScale; }
            set { _timeScale = value; }
        }

        internal static int frameCount { get; private set; }

        internal static void Advance()
        {
            frameCount++;
            // Each frame lasts exactly 1/60 s times timeScale here, however much real time passed,
            // whereas Unity measures the real frame time.
            _deltaTime = frameStep * _timeScale;
            _time += _deltaTime;
        }

        internal static void Reset()
        {
            _time = 0;
            _deltaTime = 0;
            _timeScale = 1f;
            frameCount = 0;
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Engine.WriteLog(message == null ? "Null" : message.ToString(), false);
        }

        internal static void LogWarning(object message)
        {
            // Goes to the host's log just as Log does, with no warning level of its own as in
            // Unity.
            Engine.WriteLog(message == null ? "Null" : message.ToString(), false);
        }

        public static void LogError(object message)
        {
            Engine.WriteLog(message == null ? "Null" : message.ToString(), true);
        }

        public static void LogErrorFormat(string format, params object[] args)
        {
            Engine.WriteLog(args == null || args.Length == 0 ? format : string.Format(format, args), true);
        }
    }

    public enum RuntimePlatform
    {
        OSXPlayer = 1,
        WindowsPlayer = 2,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13
    }

    public static class Application
    {
        public static bool isMobilePlatform
        {
            get { return Settings.platform == RuntimePlatform.Android || Settings.platform == RuntimePlatform.IPhonePlayer; }
        }

        public static bool isPlaying
        {
            get { return Settings.isPlaying; }
        }

        public static RuntimePlatform platform
        {
            get { return Settings.platform; }
        }

        /// <summary>
        /// Only stored here: frames keep their 1/60 s step whatever is set, whereas in Unity it
        /// paces the frame rate.
        /// </summary>
        public static int targetFrameRate { get; set; }

        public static string productName
        {
            get { return Settings.productName; }
        }

        public static string identifier
        {
            get { return Settings.identifier; }
        }

        public static string dataPath
        {
            get { return Settings.dataPath; }
        }

        internal static string persistentDataPath
        {
            get { return Settings.persistentDataPath; }
        }

        public static void OpenURL(string url)
        {
            // Only records the URL in Settings.openedUrls; nothing is opened, unlike Unity.
            Settings.openedUrls.Add(url);
        }

        internal static void Quit()
        {
            // Only counts the call in Settings.quitCount; the app keeps running, unlike Unity's
            // Quit.
            Settings.quitCount++;
        }
    }

    public static class Screen
    {
        public static int width
        {
            get { return Settings.screenWidth; }
        }

        public static int height
        {
            get { return Settings.screenHeight; }
        }

        public static Rect safeArea
        {
            get { return Settings.safeArea ?? new Rect(0, 0, Settings.screenWidth, Settings.screenHeight); }
        }
    }

    /// <summary>
    /// Only three phases exist here; Unity also has Stationary (2) and Canceled (4).
    /// </summary>
    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Ended = 3
    }

    public struct Touch
    {
        internal Vector2 pos;
        internal int id;
        internal TouchPhase touchPhase;

        public Vector2 position
        {
            get { return pos; }
        }

        public int fingerId
        {
            get { return id; }
        }

        public TouchPhase phase
        {
            get { return touchPhase; }
        }
    }

    public enum KeyCode
    {
        Escape = 27,
        Alpha1 = 49,
        Alpha2 = 50,
        Alpha3 = 51,
        Alpha4 = 52,
        Alpha5 = 53,
        Alpha6 = 54,
        Alpha7 = 55,
        Alpha8 = 56,
        Alpha9 = 57,
        F = 102,
        RightArrow = 275,
        LeftArrow = 276,
        F1 = 282,
        F2 = 283,
        F9 = 290
    }

    public static class Input
    {
        static Vector3 _mousePosition;
        static bool mouseHeld, mouseHeldNext, mouseWasHeld;
        static readonly HashSet<KeyCode> keysHeld = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> keysHeldNext = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> keysPressedNext = new HashSet<KeyCode>();
        static Touch[] touches = new Touch[0];
        static Touch[] touchesNext = new Touch[0];
        static Vector3 mousePositionNext;

        public static Vector3 mousePosition
        {
            get { return _mousePosition; }
        }

        public static int touchCount
        {
            get { return touches.Length; }
        }

        public static Touch GetTouch(int index)
        {
            return touches[index];
        }

        public static bool GetMouseButton(int button)
        {
            // Only the left button (0) is tracked here; buttons 1 and 2 always give false, unlike
            // Unity.
            return button == 0 && mouseHeld;
        }

        public static bool GetMouseButtonDown(int button)
        {
            return button == 0 && mouseHeld && !mouseWasHeld;
        }

        public static bool GetMouseButtonUp(int button)
        {
            return button == 0 && !mouseHeld && mouseWasHeld;
        }

        public static bool GetKey(KeyCode key)
        {
            return keysHeld.Contains(key) || keysDown.Contains(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return keysDown.Contains(key);
        }

        internal static void SetMouse(Vector3 position, bool held)
        {
            mousePositionNext = position;
            mouseHeldNext = held;
        }

        internal static void SetKey(KeyCode key, bool held)
        {
            if (held)
            {
                keysHeldNext.Add(key);
            }
            else
            {
                keysHeldNext.Remove(key);
            }
        }

        internal static void PressKey(KeyCode key)
        {
            keysPressedNext.Add(key);
        }

        internal static void SetTouches(Touch[] next)
        {
            touchesNext = next ?? new Touch[0];
        }

        internal static void BeginFrame()
        {
            _mousePosition = mousePositionNext;
            mouseHeld = mouseHeldNext;
            keysHeld.Clear();
            keysHeld.UnionWith(keysHeldNext);
            keysDown.Clear();
            keysDown.UnionWith(keysPressedNext);
            foreach (var k in keysHeldNext)
            {
                if (!keysHeld.Contains(k))
                {
                    keysDown.Add(k);
                }
            }
            keysPressedNext.Clear();
            touches = touchesNext;
        }

        internal static void EndFrame()
        {
            mouseWasHeld = mouseHeld;
        }

        internal static void Reset()
        {
            _mousePosition = mousePositionNext = Vector3.zero;
            mouseHeld = mouseHeldNext = mouseWasHeld = false;
            keysHeld.Clear();
            keysHeldNext.Clear();
            keysDown.Clear();
            keysPressedNext.Clear();
            touches = touchesNext = new Touch[0];
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        /// <summary>
        /// The header text is dropped here, whereas Unity keeps it on the attribute for the
        /// inspector.
        /// </summary>
        public HeaderAttribute(string header)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute
    {
        /// <summary>
        /// Both bounds are dropped here, whereas Unity keeps min and max on the attribute.
        /// </summary>
        public RangeAttribute(float min, float max)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class SelectionBaseAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ExecuteInEditMode : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class CreateAssetMenuAttribute : Attribute
    {
        public string menuName { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        /// <summary>
        /// The type is dropped here, whereas Unity keeps it on the attribute.
        /// </summary>
        public RequireComponent(Type requiredComponent)
        {
        }
    }
}

namespace UnityEngine.StandIn
{
    /// <summary>What the host may set: platform, paths, screen, app identity; what the app asked for.</summary>
    public static class Settings
    {
        public static RuntimePlatform platform;
        public static bool isPlaying;
        public static string dataPath;
        public static string persistentDataPath;
        public static string productName;
        public static string identifier;
        public static int screenWidth;
        public static int screenHeight;
        public static Rect? safeArea;
        /// <summary>URLs passed to Application.OpenURL.</summary>
        public static readonly List<string> openedUrls = new List<string>();
        /// <summary>How many times Application.Quit was called.</summary>
        public static int quitCount;
        static string defaultDataPath;
        static string defaultPersistentDataPath;

        static Settings()
        {
            Reset();
        }

        /// <summary>The data path (folder holding Resources/) and PlayerPrefs folder used after each Reset.</summary>
        public static void SetDefaultPaths(string data, string persistent)
        {
            defaultDataPath = data;
            defaultPersistentDataPath = persistent;
        }

        internal static void Reset()
        {
            platform = RuntimePlatform.LinuxPlayer;
            isPlaying = true;
            dataPath = defaultDataPath;
            persistentDataPath = defaultPersistentDataPath ?? System.IO.Path.Combine(System.IO.Path.GetTempPath(), "standin-prefs");
            productName = "Rescue";
            identifier = "com.standin.rescue";
            screenWidth = 1080;
            screenHeight = 1920;
            safeArea = null;
            openedUrls.Clear();
            quitCount = 0;
        }
    }

    public static partial class Engine
    {
        /// <summary>Mouse state for the next frame (screen pixels, left button held or not).</summary>
        public static void SetMouse(Vector3 position, bool held)
        {
            Input.SetMouse(position, held);
        }

        /// <summary>Holds a key from the next frame on (GetKeyDown fires in that frame), or releases it.</summary>
        public static void SetKey(KeyCode key, bool held)
        {
            Input.SetKey(key, held);
        }

        /// <summary>A key pressed during the next frame only.</summary>
        public static void PressKey(KeyCode key)
        {
            Input.PressKey(key);
        }

        /// <summary>Touches for the next frame (position, finger, phase).</summary>
        public static void SetTouch(Vector2 position, int fingerId, TouchPhase phase)
        {
            Input.SetTouches(new[] { new Touch { pos = position, id = fingerId, touchPhase = phase } });
        }

        /// <summary>No touches from the next frame on.</summary>
        public static void ClearTouches()
        {
            Input.SetTouches(null);
        }
    }
}
