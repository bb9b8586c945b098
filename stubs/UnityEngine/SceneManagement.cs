// Stand-in for UnityEngine.SceneManagement: scenes registered by the host (build index, name and
// a method that creates the scene's objects); loads take effect at the next frame, and a Single
// load destroys every object but those marked DontDestroyOnLoad.
using System;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public struct Scene
    {
        internal int handle;
        internal int buildIndex;
        internal string sceneName;

        public string name
        {
            get { return sceneName; }
        }

        public static bool operator ==(Scene a, Scene b)
        {
            return a.handle == b.handle;
        }

        public static bool operator !=(Scene a, Scene b)
        {
            return a.handle != b.handle;
        }

        public override bool Equals(object other)
        {
            return other is Scene s && s.handle == handle;
        }

        public override int GetHashCode()
        {
            return handle;
        }
    }

    public static class SceneManager
    {
        class Entry
        {
            public int buildIndex;
            public string name;
            public Action build;
        }

        class Request
        {
            public Entry entry;
            public LoadSceneMode mode;
            public AsyncOperation op;
        }

        static readonly List<Entry> registry = new List<Entry>();
        static readonly List<Scene> loaded = new List<Scene>();
        static readonly List<Request> requests = new List<Request>();
        static Scene active;
        static Scene building;
        static int nextHandle = 1;
        internal static readonly Scene dontDestroyScene = new Scene { handle = -1, buildIndex = -1, sceneName = "DontDestroyOnLoad" };

        internal static void Register(int buildIndex, string name, Action build)
        {
            registry.RemoveAll(e => e.buildIndex == buildIndex);
            registry.Add(new Entry { buildIndex = buildIndex, name = name, build = build });
        }

        public static int sceneCount
        {
            get { return loaded.Count; }
        }

        public static Scene GetSceneAt(int index)
        {
            return loaded[index];
        }

        public static Scene GetActiveScene()
        {
            return active;
        }

        public static Scene GetSceneByBuildIndex(int buildIndex)
        {
            foreach (var s in loaded)
            {
                if (s.buildIndex == buildIndex)
                {
                    return s;
                }
            }
            return default(Scene);
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            Queue(Find(e => e.name == sceneName, sceneName), mode);
        }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            return Queue(Find(e => e.buildIndex == sceneBuildIndex, "#" + sceneBuildIndex), LoadSceneMode.Single);
        }

        static Entry Find(Predicate<Entry> match, string what)
        {
            var e = registry.Find(match);
            if (e == null)
            {
                // An unknown scene throws here, whereas Unity logs this message as an error and
                // loads nothing.
                throw new ArgumentException("Scene '" + what + "' couldn't be loaded because it has not been added to the build settings");
            }
            return e;
        }

        static AsyncOperation Queue(Entry entry, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            requests.Add(new Request { entry = entry, mode = mode, op = op });
            return op;
        }

        internal static Scene SceneForNewObjects()
        {
            return building.handle != 0 ? building : active;
        }

        internal static void ProcessPending()
        {
            var list = requests.ToArray();
            requests.Clear();
            foreach (var r in list)
            {
                Load(r.entry, r.mode);
                // Every queued load completes within this one step, so an async load is done by
                // the next frame, whereas Unity may spread it over several frames.
                r.op.isDone = true;
            }
        }

        internal static void LoadNow(int buildIndex, LoadSceneMode mode)
        {
            Load(Find(e => e.buildIndex == buildIndex, "#" + buildIndex), mode);
        }

        static void Load(Entry entry, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (var go in Engine.gameObjects.ToArray())
                {
                    if (!go.destroyed && go.transform.parent == null && go.scene != dontDestroyScene)
                    {
                        Engine.DestroyNow(go);
                    }
                }
                loaded.Clear();
            }
            var scene = new Scene { handle = nextHandle++, buildIndex = entry.buildIndex, sceneName = entry.name };
            loaded.Add(scene);
            if (mode == LoadSceneMode.Single || active.handle == 0)
            {
                active = scene;
            }
            var previous = building;
            building = scene;
            try
            {
                Engine.Build(entry.build);
            }
            finally
            {
                building = previous;
            }
        }

        internal static void Reset()
        {
            registry.Clear();
            loaded.Clear();
            requests.Clear();
            active = default(Scene);
            building = default(Scene);
        }
    }
}
