// Stand-in for UnityEngine's rendering side (Camera, Canvas, Material, Renderer, MeshRenderer,
// Animator, ParticleSystem, AnimationCurve, Gizmos, GL, Sprite): keeps the values the scripts set
// that are read back, projects points with a real camera model, and draws nothing.
using System;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        Color _backgroundColor = new Color(0.192f, 0.302f, 0.475f, 0f);

        /// <summary>Vertical field of view in degrees (perspective cameras).</summary>
        internal float fieldOfView = 60f;
        internal bool orthographic;
        /// <summary>Half the view height in world units (orthographic cameras).</summary>
        internal float orthographicSize = 5f;
        internal float nearClipPlane = 0.3f;

        /// <summary>The first enabled camera on an active GameObject tagged "MainCamera".</summary>
        public static Camera main
        {
            get
            {
                foreach (var go in Engine.gameObjects)
                {
                    if (go.destroyed || !go.activeInHierarchy || go.tag != "MainCamera")
                    {
                        continue;
                    }
                    foreach (var c in go.components)
                    {
                        if (c is Camera cam && !cam.destroyed && cam.enabled)
                        {
                            return cam;
                        }
                    }
                }
                return null;
            }
        }

        public Color backgroundColor
        {
            get { return _backgroundColor; }
            set { _backgroundColor = value; }
        }

        internal float aspect
        {
            get { return Screen.height > 0 ? (float)Screen.width / Screen.height : 1f; }
        }

        float TanHalfFov
        {
            get { return (float)Math.Tan(fieldOfView * 0.5 * Math.PI / 180.0); }
        }

        /// <summary>
        /// Pixel coordinates (origin bottom-left); z is the distance along the camera's forward axis.
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float halfH, halfW;
            if (orthographic)
            {
                halfH = orthographicSize;
            }
            else
            {
                float z = Math.Abs(p.z) < 1e-6f ? (p.z < 0 ? -1e-6f : 1e-6f) : p.z;
                halfH = z * TanHalfFov;
            }
            halfW = halfH * aspect;
            float nx = p.x / halfW;
            float ny = p.y / halfH;
            return new Vector3((nx + 1f) * 0.5f * Screen.width, (ny + 1f) * 0.5f * Screen.height, p.z);
        }

        /// <summary>A ray from the near plane through the given pixel (its z is ignored).</summary>
        public Ray ScreenPointToRay(Vector3 pos)
        {
            float nx = Screen.width > 0 ? pos.x / Screen.width * 2f - 1f : 0f;
            float ny = Screen.height > 0 ? pos.y / Screen.height * 2f - 1f : 0f;
            Quaternion rot = transform.rotation;
            Vector3 origin = transform.position;
            if (orthographic)
            {
                var local = new Vector3(nx * orthographicSize * aspect, ny * orthographicSize, nearClipPlane);
                return new Ray(origin + rot * local, rot * new Vector3(0f, 0f, 1f));
            }
            float t = TanHalfFov;
            var dir = new Vector3(nx * t * aspect, ny * t, 1f);
            return new Ray(origin + rot * (dir * nearClipPlane), rot * dir);
        }
    }

    public sealed class Canvas : Behaviour
    {
        public Camera worldCamera { get; internal set; }
    }

    public class Material : Object
    {
        Color mainColor = Color.white;
        internal Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

        internal Material()
        {
        }

        internal Material(Material source)
        {
            if (source == null)
            {
                return;
            }
            name = source.name;
            mainColor = source.mainColor;
            textures = new Dictionary<string, Texture>(source.textures);
        }

        /// <summary>The main colour (Unity's "_Color" property).</summary>
        internal Color color
        {
            get { return mainColor; }
            set { mainColor = value; }
        }

        public bool SetPass(int pass)
        {
            // Always true here, and nothing is made active; in Unity, SetPass activates that
            // shader pass for the GL calls that follow and returns false when nothing should be
            // drawn with it.
            return true;
        }

        /// <summary>Only the main colour ("_Color") is kept.</summary>
        public void SetColor(string name, Color value)
        {
            if (name == "_Color")
            {
                mainColor = value;
            }
        }

        public void SetTexture(string name, Texture value)
        {
            textures[name] = value;
        }
    }

    public class Renderer : Component
    {
        bool _enabled = true;
        Material _sharedMaterial;
        // The copy this renderer made (or was given through .material); a clone starts without one.
        [NonSerialized] Material _instance;

        public bool enabled
        {
            get { return _enabled; }
            set { _enabled = value; }
        }

        /// <summary>
        /// This renderer's own material: the first read copies the shared material (as Unity does)
        /// and uses the copy from then on.
        /// </summary>
        public Material material
        {
            get
            {
                if (_instance != null && ReferenceEquals(_instance, _sharedMaterial))
                {
                    return _instance;
                }
                if (Object.IsNull(_sharedMaterial))
                {
                    return null;
                }
                var copy = new Material(_sharedMaterial);
                copy.name = _sharedMaterial.name + " (Instance)";
                _instance = copy;
                _sharedMaterial = copy;
                return copy;
            }
            set
            {
                _sharedMaterial = value;
                _instance = value;
            }
        }

        public Material sharedMaterial
        {
            get { return _sharedMaterial; }
            set { _sharedMaterial = value; }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class Animator : Behaviour
    {
        float _speed = 1f;
        [NonSerialized] internal Dictionary<string, bool> bools = new Dictionary<string, bool>();
        [NonSerialized] internal Dictionary<string, float> floats = new Dictionary<string, float>();
        /// <summary>Every SetTrigger call, in order.</summary>
        [NonSerialized] internal List<string> triggers = new List<string>();
        /// <summary>The state named by the last Play call.</summary>
        [NonSerialized] internal string currentState;

        public float speed
        {
            get { return _speed; }
            set { _speed = value; }
        }

        public void SetBool(string name, bool value)
        {
            bools[name] = value;
        }

        public void SetFloat(string name, float value)
        {
            floats[name] = value;
        }

        /// <summary>
        /// The value is dropped in this stub, unlike Unity, which sets the controller's integer
        /// parameter of that name.
        /// </summary>
        public void SetInteger(string name, int value)
        {
        }

        public void SetTrigger(string name)
        {
            triggers.Add(name);
        }

        public void Play(string stateName)
        {
            currentState = stateName;
        }

        internal bool GetBool(string name)
        {
            return bools.TryGetValue(name, out var v) && v;
        }

        internal float GetFloat(string name)
        {
            return floats.TryGetValue(name, out var v) ? v : 0f;
        }
    }

    public sealed class ParticleSystem : Component
    {
        public EmissionModule emission
        {
            get { return new EmissionModule(); }
        }

        public struct MinMaxCurve
        {
            public static implicit operator MinMaxCurve(float constant)
            {
                // The constant is dropped here, so every curve made this way is the same; Unity's
                // MinMaxCurve keeps it as its constant value.
                return new MinMaxCurve();
            }
        }

        /// <summary>A view of its system's emission settings; nothing is emitted, so the rate is not kept.</summary>
        public struct EmissionModule
        {
            public MinMaxCurve rateOverTime
            {
                set { }
            }
        }
    }

    [Serializable]
    internal struct Keyframe
    {
        internal float time;
        internal float value;

        internal Keyframe(float t, float v)
        {
            time = t;
            value = v;
        }
    }

    /// <summary>A curve through its keys, linear between them and flat outside them.</summary>
    [Serializable]
    public class AnimationCurve
    {
        internal Keyframe[] keys = new Keyframe[0];

        internal AnimationCurve()
        {
        }

        internal AnimationCurve(params Keyframe[] keys)
        {
            this.keys = (Keyframe[])keys.Clone();
            Array.Sort(this.keys, (a, b) => a.time.CompareTo(b.time));
        }

        public float Evaluate(float time)
        {
            if (keys == null || keys.Length == 0)
            {
                return 0f;
            }
            if (time <= keys[0].time)
            {
                return keys[0].value;
            }
            int last = keys.Length - 1;
            if (time >= keys[last].time)
            {
                return keys[last].value;
            }
            for (int i = 0; i < last; i++)
            {
                Keyframe a = keys[i], b = keys[i + 1];
                if (time <= b.time)
                {
                    float span = b.time - a.time;
                    float f = span > 0f ? (time - a.time) / span : 1f;
                    // This is a straight-line blend; Unity's AnimationCurve interpolates between
                    // keys using each key's tangents, so values between keys differ unless the
                    // tangents make the segment linear.
                    return a.value + (b.value - a.value) * f;
                }
            }
            return keys[last].value;
        }
    }

    public static class Gizmos
    {
        public static Color color { internal get; set; } = Color.white;

        public static void DrawLine(Vector3 from, Vector3 to)
        {
        }

        public static void DrawSphere(Vector3 center, float radius)
        {
        }
    }

    public static class GL
    {
        public const int LINES = 1;

        /// <summary>Vertices given since the last Begin.</summary>
        internal static readonly List<Vector3> vertices = new List<Vector3>();

        public static void Begin(int mode)
        {
            // The mode is ignored, and only the vertex record starts over; Unity begins drawing
            // primitives of that mode, which End finishes.
            vertices.Clear();
        }

        public static void End()
        {
        }

        /// <summary>
        /// The colour is ignored here, unlike Unity, which applies it to the vertices that follow.
        /// </summary>
        public static void Color(Color c)
        {
        }

        public static void Vertex(Vector3 v)
        {
            vertices.Add(v);
        }
    }

    /// <summary>A blank sprite placeholder (art is not loaded).</summary>
    public sealed class Sprite : Object
    {
        internal Sprite()
        {
        }
    }
}
