// The engine's part of a run, for the player program and the tests: reset the stand-in and the
// game's statics, register the scenes, build the prefabs and level data, boot, and drive the game
// by taps, mouse drags and frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.StandIn;

namespace HeadlessPlayer
{
    public static class GameHost
    {
        /// <summary>The folder that holds Resources/ (src/ of this checkout), as Unity's Assets folder.</summary>
        public static readonly string DataPath = FindDataPath();

        /// <summary>Called after every frame the host runs (the player prints what changed).</summary>
        public static Action onFrame;

        static List<KeyValuePair<FieldInfo, object>> initialStatics;

        /// <summary>
        /// A fresh start: the stand-in reset (PlayerPrefs read from persistentDataPath), the game's
        /// static fields back to their initial values, layer "Floor", the three scenes, the prefabs.
        /// </summary>
        public static void Setup(string persistentDataPath)
        {
            if (initialStatics == null)
            {
                initialStatics = SnapshotStatics();
            }
            onFrame = null;
            Settings.SetDefaultPaths(DataPath, persistentDataPath);
            Engine.Reset();
            RestoreStatics();
            G.useDiskLevelData = false;
            G.canShowUISelect = false;
            G.currMaxLevelIdx = G.CURR_MAX_LEVEL_IDX;
            Engine.SetLayerName(8, "Floor");
            Scenes.Register();
            Prefabs.Build();
        }

        /// <summary>Loads scene 0 and runs frames until the saved level is built and the cover shows.</summary>
        public static void Boot(int maxFrames = 300)
        {
            Engine.LoadFirstScene(0);
            bool ready = RunUntil(() => G.level != null && G.ui != null && G.levelManager != null
                && G.levelManager.hasGotoLevel && !G.ui.blackScreen.activeSelf, maxFrames);
            if (!ready)
            {
                throw new InvalidOperationException("The level did not come up within " + maxFrames + " frames.");
            }
        }

        /// <summary>Taps the cover page's button (as the EventSystem does on a tap) and runs a frame.</summary>
        public static void TapCover()
        {
            Tap(G.ui.coverPage.button);
        }

        /// <summary>Taps a button and runs a frame; throws when the tap would not reach it.</summary>
        public static void Tap(UnityEngine.UI.Button button)
        {
            if (!Engine.Tap(button))
            {
                throw new InvalidOperationException("Button " + (button == null ? "null" : button.name) + " can't be tapped now.");
            }
            Step();
        }

        /// <summary>A mouse drag through the world points (on the y = 0 plane), 0.2 units a frame.</summary>
        public static void Drag(params Vector3[] worldPoints)
        {
            DragAt(0.2f, null, worldPoints);
        }

        /// <summary>
        /// Presses the mouse at the first point's screen position, moves through the points (unitsPerFrame
        /// world units a frame, projected by the main camera of that frame) and releases at the last
        /// point, or as soon as stopWhen (if given) holds.
        /// </summary>
        public static void DragAt(float unitsPerFrame, Func<bool> stopWhen, params Vector3[] worldPoints)
        {
            var path = new List<Vector3> { worldPoints[0] };
            for (int i = 1; i < worldPoints.Length; i++)
            {
                var a = worldPoints[i - 1];
                var b = worldPoints[i];
                int steps = Math.Max(1, (int)Math.Ceiling(Vector3.Distance(a, b) / unitsPerFrame));
                for (int s = 1; s <= steps; s++)
                {
                    path.Add(Vector3.Lerp(a, b, (float)s / steps));
                }
            }
            var last = path[0];
            foreach (var p in path)
            {
                last = p;
                Engine.SetMouse(Camera.main.WorldToScreenPoint(p), true);
                Step();
                if (stopWhen != null && stopWhen())
                {
                    break;
                }
            }
            Engine.SetMouse(Camera.main.WorldToScreenPoint(last), false);
            Step();
        }

        /// <summary>Runs frames until the condition holds (true) or maxFrames have run (false).</summary>
        public static bool RunUntil(Func<bool> condition, int maxFrames)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition())
                {
                    return true;
                }
                Step();
            }
            return condition();
        }

        /// <summary>
        /// Plays the shown level the plain way: taps the cover if it shows, waits for the rescue to begin, drags
        /// one stroke from the leader to the sufferer (slowly when the camera follows the finger) and
        /// runs until the complete page shows. False when it does not within maxFrames.
        /// </summary>
        public static bool PlayToWin(int maxFrames)
        {
            if (G.ui.coverPage.gameObject.activeSelf)
            {
                TapCover();
            }
            if (!RunUntil(() => G.level.state == LevelState.rescue, maxFrames))
            {
                return false;
            }
            Step();
            // With the camera following the finger, draw slowly (the camera lags) and lift the finger
            // once the drawn way reaches the sufferer, as a player does.
            bool follow = G.level.camFollower.pattern == CameraFollower.Pattern.finger;
            DragAt(follow ? 0.06f : 0.2f, follow ? () => G.nav.hasFollowFingerFindGoal : (Func<bool>)null,
                G.level.rescuer0.transform.position, G.level.sufferer.transform.position);
            return RunUntil(() => G.ui.completePage.activeSelf, maxFrames);
        }

        /// <summary>Runs one frame, then onFrame.</summary>
        public static void Step()
        {
            Engine.Frame();
            onFrame?.Invoke();
        }

        /// <summary>LevelData as the asset holds it: one TextAsset per Level&lt;n&gt;.txt, in level order.</summary>
        internal static LevelData LoadLevelData()
        {
            var files = Directory.GetFiles(Path.Combine(DataPath, "Resources", "LevelData"), "Level*.txt")
                .OrderBy(f => int.Parse(Path.GetFileNameWithoutExtension(f).Substring(5)));
            var data = (LevelData)ScriptableObject.CreateInstance(typeof(LevelData));
            data.name = "LevelData";
            data.datas = files.Select(f => new LevelDataItem
            {
                txt = new TextAsset(File.ReadAllText(f)) { name = Path.GetFileNameWithoutExtension(f) }
            }).ToArray();
            return data;
        }

        /// <summary>The first folder at or above the program's (then the working) directory with src/Resources/LevelData.</summary>
        static string FindDataPath()
        {
            foreach (var start in new[] { AppContext.BaseDirectory, Environment.CurrentDirectory })
            {
                for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
                {
                    if (Directory.Exists(Path.Combine(dir.FullName, "src", "Resources", "LevelData")))
                    {
                        return Path.Combine(dir.FullName, "src");
                    }
                }
            }
            throw new DirectoryNotFoundException("No src/Resources/LevelData above " + AppContext.BaseDirectory);
        }

        // The game's static state (G's references, singletons, caches, pools) taken before anything
        // runs, and put back on every Setup. Collections get their initial items back.
        static List<KeyValuePair<FieldInfo, object>> SnapshotStatics()
        {
            var list = new List<KeyValuePair<FieldInfo, object>>();
            foreach (var type in typeof(G).Assembly.GetTypes())
            {
                if (type.IsGenericTypeDefinition)
                {
                    continue;
                }
                foreach (var f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool collection = IsCollection(f.FieldType);
                    if (f.IsLiteral || f.IsInitOnly && !collection)
                    {
                        continue;
                    }
                    var value = f.GetValue(null);
                    list.Add(new KeyValuePair<FieldInfo, object>(f, collection && value != null ? Items(value) : value));
                }
            }
            return list;
        }

        static void RestoreStatics()
        {
            foreach (var pair in initialStatics)
            {
                var f = pair.Key;
                if (!IsCollection(f.FieldType) || pair.Value == null)
                {
                    f.SetValue(null, pair.Value);
                    continue;
                }
                var current = f.GetValue(null);
                if (current == null || !f.IsInitOnly)
                {
                    current = Activator.CreateInstance(f.FieldType);
                    f.SetValue(null, current);
                }
                Fill(current, (List<object>)pair.Value);
            }
        }

        static bool IsCollection(Type t)
        {
            return !t.IsArray && (typeof(IList).IsAssignableFrom(t) || typeof(IDictionary).IsAssignableFrom(t));
        }

        static List<object> Items(object collection)
        {
            var items = new List<object>();
            if (collection is IDictionary dict)
            {
                foreach (DictionaryEntry e in dict)
                {
                    items.Add(e);
                }
            }
            else
            {
                foreach (var item in (IList)collection)
                {
                    items.Add(item);
                }
            }
            return items;
        }

        static void Fill(object collection, List<object> items)
        {
            if (collection is IDictionary dict)
            {
                dict.Clear();
                foreach (DictionaryEntry e in items)
                {
                    dict[e.Key] = e.Value;
                }
            }
            else
            {
                var list = (IList)collection;
                list.Clear();
                foreach (var item in items)
                {
                    list.Add(item);
                }
            }
        }
    }
}
