// Stand-in for UnityEngine physics, plain and headless: colliders (sphere, box, capsule, mesh by its
// bounds) with world shapes, Rigidbody that stores what it is told (no simulation), the per-frame
// overlap step that sends OnTriggerEnter/Stay/Exit and OnCollisionEnter/Stay/Exit, the queries
// Physics.OverlapSphereNonAlloc and Physics.RaycastAll, and LayerMask over a host-set layer table.
using System;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
    /// <summary>
    /// Only None and FreezeAll are defined in this stub. Unity's enum also has per-axis members
    /// such as FreezePositionX, FreezeRotation and FreezePosition.
    /// </summary>
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezeAll = 126
    }

    // (ForceMode)0 stands for Unity's ForceMode.Force, the mode of the calls without one.
    public enum ForceMode
    {
        /// <summary>
        /// Unity also has ForceMode.Acceleration (5), which has no member here.
        /// </summary>
        Impulse = 1,
        VelocityChange = 2
    }

    /// <summary>A force, force at a position or torque a script applied (kept for the host and tests).</summary>
    internal struct AppliedForce
    {
        internal string kind;      // "Force", "ForceAtPosition" or "Torque"
        internal Vector3 force;
        internal ForceMode mode;   // (ForceMode)0 = ForceMode.Force
    }

    public class Rigidbody : Component
    {
        RigidbodyConstraints _constraints;
        Vector3 _velocity;
        Vector3 _angularVelocity;
        [NonSerialized] internal List<AppliedForce> forces = new List<AppliedForce>();

        public RigidbodyConstraints constraints
        {
            get { return _constraints; }
            set { _constraints = value; }
        }

        public Vector3 position
        {
            get { return transform.position; }
            set { transform.position = value; }
        }

        public Vector3 velocity
        {
            get { return _velocity; }
            set { _velocity = value; }
        }

        public Vector3 angularVelocity
        {
            get { return _angularVelocity; }
            set { _angularVelocity = value; }
        }

        /// <summary>The body is not simulated: its centre of mass is taken at its position.</summary>
        public Vector3 worldCenterOfMass
        {
            get { return transform.position; }
        }

        public void AddForce(Vector3 force)
        {
            Record("Force", force, (ForceMode)0);
        }

        public void AddForceAtPosition(Vector3 force, Vector3 position)
        {
            // The position argument is ignored in this stub: only the force is recorded. In Unity,
            // a force applied away from the centre of mass also produces torque.
            Record("ForceAtPosition", force, (ForceMode)0);
        }

        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode)
        {
            // The position is ignored here too, and only the force and mode are stored. Unity
            // would also apply the torque from the offset.
            Record("ForceAtPosition", force, mode);
        }

        public void AddTorque(Vector3 torque)
        {
            Record("Torque", torque, (ForceMode)0);
        }

        void Record(string kind, Vector3 force, ForceMode mode)
        {
            forces.Add(new AppliedForce { kind = kind, force = force, mode = mode });
        }
    }

    public class Collider : Component
    {
        static int nextId;
        bool _enabled = true;
        bool _isTrigger;
        /// <summary>Creation order; orders the two sides of a contact pair.</summary>
        [NonSerialized] internal int id = ++nextId;

        public bool enabled
        {
            get { return _enabled; }
            set { _enabled = value; }
        }

        public bool isTrigger
        {
            get { return _isTrigger; }
            set { _isTrigger = value; }
        }

        /// <summary>The Rigidbody on this object or on the nearest parent that has one.</summary>
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (var t = transform; t != null; t = t.parent)
                {
                    var rb = t.gameObject.GetComponent<Rigidbody>();
                    if (rb != null)
                    {
                        return rb;
                    }
                }
                return null;
            }
        }

        /// <summary>True when the collider takes part in physics: enabled, on an active object, not destroyed.</summary>
        internal bool IsLive
        {
            get { return !destroyed && _enabled && gameObject != null && gameObject.activeInHierarchy; }
        }

        /// <summary>The collider's shape in world space; false when it has none (e.g. a mesh collider without mesh).</summary>
        internal virtual bool GetShape(out WorldShape shape)
        {
            shape = default(WorldShape);
            return false;
        }

        internal static float MaxAbs(float a, float b, float c)
        {
            return Math.Max(Math.Abs(a), Math.Max(Math.Abs(b), Math.Abs(c)));
        }
    }

    public class SphereCollider : Collider
    {
        float _radius = 0.5f;
        /// <summary>
        /// In this stub the centre is an internal field. Unity exposes it as the public center
        /// property.
        /// </summary>
        internal Vector3 center;

        public float radius
        {
            get { return _radius; }
            set { _radius = value; }
        }

        internal override bool GetShape(out WorldShape shape)
        {
            var s = transform.lossyScale;
            shape = WorldShape.Sphere(transform.TransformPoint(center), _radius * MaxAbs(s.x, s.y, s.z));
            return true;
        }
    }

    public class BoxCollider : Collider
    {
        Vector3 _center;
        Vector3 _size = Vector3.one;

        public Vector3 center
        {
            get { return _center; }
            set { _center = value; }
        }

        public Vector3 size
        {
            get { return _size; }
            set { _size = value; }
        }

        internal override bool GetShape(out WorldShape shape)
        {
            shape = WorldShape.Box(transform, _center, _size);
            return true;
        }
    }

    /// <summary>Stand-in capsule: direction 0 = X, 1 = Y (default), 2 = Z; height includes the caps.</summary>
    public class CapsuleCollider : Collider
    {
        /// <summary>
        /// In this stub center, radius, height and direction are internal fields. Unity exposes
        /// them as public properties that scripts can read and set.
        /// </summary>
        internal Vector3 center;
        internal float radius = 0.5f;
        internal float height = 2f;
        internal int direction = 1;

        internal override bool GetShape(out WorldShape shape)
        {
            var ls = transform.lossyScale;
            Vector3 localAxis;
            float axisScale, radialScale;
            if (direction == 0)
            {
                localAxis = new Vector3(1f, 0f, 0f);
                axisScale = Math.Abs(ls.x);
                radialScale = Math.Max(Math.Abs(ls.y), Math.Abs(ls.z));
            }
            else if (direction == 2)
            {
                localAxis = new Vector3(0f, 0f, 1f);
                axisScale = Math.Abs(ls.z);
                radialScale = Math.Max(Math.Abs(ls.x), Math.Abs(ls.y));
            }
            else
            {
                localAxis = Vector3.up;
                axisScale = Math.Abs(ls.y);
                radialScale = Math.Max(Math.Abs(ls.x), Math.Abs(ls.z));
            }
            float r = radius * radialScale;
            float half = Math.Max(height * axisScale * 0.5f - r, 0f);
            var c = transform.TransformPoint(center);
            var axis = transform.rotation * localAxis;
            shape = WorldShape.Capsule(c - axis * half, c + axis * half, r);
            return true;
        }
    }

    /// <summary>Stand-in mesh collider: the shape is the box of the mesh's local bounds (not its triangles).</summary>
    public class MeshCollider : Collider
    {
        Mesh _sharedMesh;

        public Mesh sharedMesh
        {
            get { return _sharedMesh; }
            set { _sharedMesh = value; }
        }

        internal override bool GetShape(out WorldShape shape)
        {
            var mesh = _sharedMesh;
            if (Object.IsNull(mesh))
            {
                // As Unity fills an unset mesh collider from the object's MeshFilter.
                var mf = gameObject.GetComponent<MeshFilter>();
                mesh = mf != null ? mf.mesh : null;
            }
            if (Object.IsNull(mesh) || mesh.verts.Length == 0)
            {
                shape = default(WorldShape);
                return false;
            }
            shape = WorldShape.Box(transform, mesh.bounds.center, mesh.bounds.size);
            return true;
        }
    }

    /// <summary>
    /// This stub's Collision carries only gameObject. Unity's Collision also has collider,
    /// rigidbody, transform, contacts, impulse and relativeVelocity.
    /// </summary>
    public class Collision
    {
        internal Collision(Collider other)
        {
            var rigidbody = other.attachedRigidbody;
            gameObject = rigidbody != null ? rigidbody.gameObject : other.gameObject;
        }

        /// <summary>The other side: its Rigidbody's object when it has one, else its collider's object.</summary>
        public GameObject gameObject { get; }
    }

    /// <summary>
    /// In this stub distance is internal, and no point or normal is kept. Unity's RaycastHit
    /// exposes distance publicly, along with point, normal and further hit data.
    /// </summary>
    public struct RaycastHit
    {
        internal RaycastHit(Collider collider, float distance)
        {
            this.collider = collider;
            this.distance = distance;
        }

        public Collider collider { get; }
        internal float distance { get; }
    }

    /// <summary>
    /// In this stub LayerMask holds no value and has no implicit conversion to or from int. Unity's
    /// LayerMask has both, and also LayerToName. Here, GetMask and NameToLayer read the static
    /// names table.
    /// </summary>
    public struct LayerMask
    {
        internal static readonly string[] names = new string[32];

        static LayerMask()
        {
            ResetNames();
        }

        internal static void ResetNames()
        {
            for (int i = 0; i < names.Length; i++)
            {
                names[i] = null;
            }
            names[0] = "Default";
            names[1] = "TransparentFX";
            names[2] = "Ignore Raycast";
            names[4] = "Water";
            names[5] = "UI";
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            if (layerNames == null)
            {
                return 0;
            }
            foreach (var n in layerNames)
            {
                int layer = NameToLayer(n);
                if (layer >= 0)
                {
                    mask |= 1 << layer;
                }
            }
            return mask;
        }

        public static int NameToLayer(string layerName)
        {
            for (int i = 0; i < names.Length; i++)
            {
                if (names[i] != null && names[i] == layerName)
                {
                    return i;
                }
            }
            return -1;
        }

        internal static bool InMask(int layer, int mask)
        {
            return layer >= 0 && layer < 32 && (mask & (1 << layer)) != 0;
        }
    }

    public static class Physics
    {
        sealed class Contact
        {
            public Collider a;
            public Collider b;
            public bool trigger;
        }

        struct Entry
        {
            public Collider collider;
            public Rigidbody body;
            public WorldShape shape;
        }

        static List<Contact> contacts = new List<Contact>();

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask)
        {
            var hits = new List<RaycastHit>();
            var dir = ray.direction;
            if (dir.sqrMagnitude < 1e-12f)
            {
                return hits.ToArray();
            }
            foreach (var c in LiveColliders())
            {
                if (!LayerMask.InMask(c.gameObject.layer, layerMask) || !c.GetShape(out var shape))
                {
                    continue;
                }
                if (shape.Raycast(ray.origin, dir, maxDistance, out float t))
                {
                    hits.Add(new RaycastHit(c, t));
                }
            }
            // The hits are sorted by distance, with ties broken by collider creation order, so
            // repeated runs give the same order. Unity's RaycastAll promises no order for its
            // results.
            hits.Sort((x, y) => x.distance != y.distance ? x.distance.CompareTo(y.distance) : x.collider.id.CompareTo(y.collider.id));
            return hits.ToArray();
        }

        public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results, int layerMask)
        {
            int count = 0;
            if (results == null)
            {
                return 0;
            }
            var probe = WorldShape.Sphere(position, radius);
            foreach (var c in LiveColliders())
            {
                if (count >= results.Length)
                {
                    break;
                }
                if (!LayerMask.InMask(c.gameObject.layer, layerMask) || !c.GetShape(out var shape))
                {
                    continue;
                }
                if (WorldShape.BoundsTouch(ref probe, ref shape) && WorldShape.Overlap(probe, shape))
                {
                    results[count++] = c;
                }
            }
            return count;
        }

        /// <summary>Enabled colliders on active objects, in object and component order.</summary>
        internal static List<Collider> LiveColliders()
        {
            var list = new List<Collider>();
            foreach (var go in Engine.gameObjects)
            {
                if (go.destroyed || !go.activeInHierarchy)
                {
                    continue;
                }
                foreach (var comp in go.components)
                {
                    if (comp is Collider c && !c.destroyed && c.enabled)
                    {
                        list.Add(c);
                    }
                }
            }
            return list;
        }

        /// <summary>One physics step: finds the overlapping pairs and sends the contact messages.</summary>
        internal static void Step()
        {
            var live = LiveColliders();
            var entries = new Entry[live.Count];
            int count = 0;
            var bodies = new List<int>();
            foreach (var c in live)
            {
                if (!c.GetShape(out var shape))
                {
                    continue;
                }
                var rb = c.attachedRigidbody;
                if (rb != null)
                {
                    bodies.Add(count);
                }
                entries[count++] = new Entry { collider = c, body = rb, shape = shape };
            }

            var now = new List<Contact>();
            var seen = new HashSet<long>();
            foreach (int di in bodies)
            {
                ref Entry d = ref entries[di];
                for (int ei = 0; ei < count; ei++)
                {
                    if (ei == di)
                    {
                        continue;
                    }
                    ref Entry e = ref entries[ei];
                    if (e.body != null && (ReferenceEquals(e.body, d.body) || e.collider.id < d.collider.id))
                    {
                        // Same body (compound colliders never touch each other), or a body pair
                        // that is handled from the other side.
                        continue;
                    }
                    if (!WorldShape.BoundsTouch(ref d.shape, ref e.shape) || !WorldShape.Overlap(d.shape, e.shape))
                    {
                        continue;
                    }
                    var a = d.collider.id < e.collider.id ? d.collider : e.collider;
                    var b = ReferenceEquals(a, d.collider) ? e.collider : d.collider;
                    if (seen.Add(Key(a, b)))
                    {
                        now.Add(new Contact { a = a, b = b, trigger = a.isTrigger || b.isTrigger });
                    }
                }
            }

            var before = new Dictionary<long, Contact>();
            foreach (var c in contacts)
            {
                before[Key(c.a, c.b)] = c;
            }
            var previous = contacts;
            contacts = now;

            foreach (var c in now)
            {
                if (before.TryGetValue(Key(c.a, c.b), out var old))
                {
                    before.Remove(Key(c.a, c.b));
                    if (old.trigger == c.trigger)
                    {
                        SendPair(c, c.trigger ? "OnTriggerStay" : "OnCollisionStay");
                        continue;
                    }
                    SendPair(old, old.trigger ? "OnTriggerExit" : "OnCollisionExit");
                }
                SendPair(c, c.trigger ? "OnTriggerEnter" : "OnCollisionEnter");
            }
            foreach (var old in previous)
            {
                if (!before.ContainsKey(Key(old.a, old.b)))
                {
                    continue;
                }
                // A collider that was destroyed, disabled or deactivated ends its contacts silently,
                // as Unity sends no exit message for it.
                if (old.a.IsLive && old.b.IsLive)
                {
                    SendPair(old, old.trigger ? "OnTriggerExit" : "OnCollisionExit");
                }
            }
        }

        static long Key(Collider a, Collider b)
        {
            return ((long)a.id << 32) | (uint)b.id;
        }

        static void SendPair(Contact c, string message)
        {
            if (c.trigger)
            {
                Deliver(c.a, message, c.b, false);
                Deliver(c.b, message, c.a, false);
            }
            else
            {
                Deliver(c.a, message, c.b, true);
                Deliver(c.b, message, c.a, true);
            }
        }

        /// <summary>
        /// Sends a contact message to the scripts on the collider's object and, when its Rigidbody sits
        /// on another (parent) object, on that object too; disabled scripts get it as in Unity.
        /// </summary>
        static void Deliver(Collider self, string message, Collider other, bool collision)
        {
            if (self.destroyed || other.destroyed)
            {
                return;
            }
            var targets = new List<GameObject> { self.gameObject };
            var rb = self.attachedRigidbody;
            if (rb != null && !ReferenceEquals(rb.gameObject, self.gameObject))
            {
                targets.Add(rb.gameObject);
            }
            object arg = null;
            foreach (var go in targets)
            {
                if (go.destroyed || !go.activeInHierarchy)
                {
                    continue;
                }
                foreach (var comp in go.components.ToArray())
                {
                    if (!(comp is MonoBehaviour mb) || mb.destroyed || !mb.awoken || !Engine.HasMessage(mb, message))
                    {
                        continue;
                    }
                    if (arg == null)
                    {
                        arg = collision ? (object)new Collision(other) : other;
                    }
                    Engine.Send(mb, message, arg);
                }
            }
        }

        internal static void Reset()
        {
            contacts.Clear();
            LayerMask.ResetNames();
        }
    }

    internal enum ShapeKind
    {
        Sphere,
        Box,
        Capsule
    }

    /// <summary>
    /// A collider's shape in world space: a sphere, an oriented box or a capsule (segment p0-p1 swept
    /// by radius), with its world axis-aligned bounds. Overlap and ray tests are exact for these shapes.
    /// </summary>
    internal struct WorldShape
    {
        internal ShapeKind kind;
        internal Vector3 center;
        internal float radius;
        internal Vector3 p0;
        internal Vector3 p1;
        internal Vector3 ax;
        internal Vector3 ay;
        internal Vector3 az;
        internal Vector3 half;
        internal Bounds aabb;

        /// <summary>Whether the world bounds of the two shapes touch.</summary>
        internal static bool BoundsTouch(ref WorldShape a, ref WorldShape b)
        {
            Vector3 ac = a.aabb.center, ae = a.aabb.extents, bc = b.aabb.center, be = b.aabb.extents;
            return Math.Abs(ac.x - bc.x) <= ae.x + be.x && Math.Abs(ac.y - bc.y) <= ae.y + be.y
                && Math.Abs(ac.z - bc.z) <= ae.z + be.z;
        }

        internal static WorldShape Sphere(Vector3 c, float r)
        {
            r = Math.Abs(r);
            return new WorldShape
            {
                kind = ShapeKind.Sphere,
                center = c,
                radius = r,
                aabb = new Bounds(c, new Vector3(2f * r, 2f * r, 2f * r))
            };
        }

        internal static WorldShape Capsule(Vector3 a, Vector3 b, float r)
        {
            r = Math.Abs(r);
            var lo = new Vector3(Math.Min(a.x, b.x) - r, Math.Min(a.y, b.y) - r, Math.Min(a.z, b.z) - r);
            var hi = new Vector3(Math.Max(a.x, b.x) + r, Math.Max(a.y, b.y) + r, Math.Max(a.z, b.z) + r);
            return new WorldShape
            {
                kind = ShapeKind.Capsule,
                center = (a + b) * 0.5f,
                p0 = a,
                p1 = b,
                radius = r,
                aabb = new Bounds((lo + hi) * 0.5f, hi - lo)
            };
        }

        /// <summary>The box (local centre and size) of a transform, rotated and scaled into world space.</summary>
        internal static WorldShape Box(Transform t, Vector3 localCenter, Vector3 localSize)
        {
            var rot = t.rotation;
            var ls = t.lossyScale;
            var h = new Vector3(Math.Abs(localSize.x * ls.x), Math.Abs(localSize.y * ls.y), Math.Abs(localSize.z * ls.z)) * 0.5f;
            var s = new WorldShape
            {
                kind = ShapeKind.Box,
                center = t.TransformPoint(localCenter),
                ax = rot * new Vector3(1f, 0f, 0f),
                ay = rot * new Vector3(0f, 1f, 0f),
                az = rot * new Vector3(0f, 0f, 1f),
                half = h
            };
            var e = new Vector3(
                Math.Abs(s.ax.x) * h.x + Math.Abs(s.ay.x) * h.y + Math.Abs(s.az.x) * h.z,
                Math.Abs(s.ax.y) * h.x + Math.Abs(s.ay.y) * h.y + Math.Abs(s.az.y) * h.z,
                Math.Abs(s.ax.z) * h.x + Math.Abs(s.ay.z) * h.y + Math.Abs(s.az.z) * h.z);
            s.aabb = new Bounds(s.center, e * 2f);
            return s;
        }

        static float Get(Vector3 v, int i)
        {
            return i == 0 ? v.x : i == 1 ? v.y : v.z;
        }

        Vector3 Axis(int i)
        {
            return i == 0 ? ax : i == 1 ? ay : az;
        }

        /// <summary>The point of this box nearest to p.</summary>
        Vector3 ClosestOnBox(Vector3 p)
        {
            var d = p - center;
            var q = center;
            for (int i = 0; i < 3; i++)
            {
                var axis = Axis(i);
                float h = Get(half, i);
                float dist = Math.Clamp(Vector3.Dot(d, axis), -h, h);
                q += axis * dist;
            }
            return q;
        }

        float DistanceToBox(Vector3 p)
        {
            return (p - ClosestOnBox(p)).magnitude;
        }

        static Vector3 ClosestOnSegment(Vector3 p, Vector3 a, Vector3 b)
        {
            var ab = b - a;
            float len2 = ab.sqrMagnitude;
            if (len2 < 1e-12f)
            {
                return a;
            }
            float t = Math.Clamp(Vector3.Dot(p - a, ab) / len2, 0f, 1f);
            return a + ab * t;
        }

        /// <summary>Squared distance between segments p1-q1 and p2-q2.</summary>
        static float SegmentSegmentSqr(Vector3 p1, Vector3 q1, Vector3 p2, Vector3 q2)
        {
            var d1 = q1 - p1;
            var d2 = q2 - p2;
            var r = p1 - p2;
            float a = d1.sqrMagnitude, e = d2.sqrMagnitude, f = Vector3.Dot(d2, r);
            float s, t;
            const float eps = 1e-12f;
            if (a <= eps && e <= eps)
            {
                return r.sqrMagnitude;
            }
            if (a <= eps)
            {
                s = 0f;
                t = Math.Clamp(f / e, 0f, 1f);
            }
            else
            {
                float c = Vector3.Dot(d1, r);
                if (e <= eps)
                {
                    t = 0f;
                    s = Math.Clamp(-c / a, 0f, 1f);
                }
                else
                {
                    float b = Vector3.Dot(d1, d2);
                    float denom = a * e - b * b;
                    s = denom > eps ? Math.Clamp((b * f - c * e) / denom, 0f, 1f) : 0f;
                    t = (b * s + f) / e;
                    if (t < 0f)
                    {
                        t = 0f;
                        s = Math.Clamp(-c / a, 0f, 1f);
                    }
                    else if (t > 1f)
                    {
                        t = 1f;
                        s = Math.Clamp((b - c) / a, 0f, 1f);
                    }
                }
            }
            var c1 = p1 + d1 * s;
            var c2 = p2 + d2 * t;
            return (c1 - c2).sqrMagnitude;
        }

        /// <summary>Distance from segment a-b to this box (the distance is convex along the segment).</summary>
        float SegmentDistanceToBox(Vector3 a, Vector3 b)
        {
            float da = DistanceToBox(a), db = DistanceToBox(b);
            if (da == 0f || db == 0f)
            {
                return 0f;
            }
            float lo = 0f, hi = 1f;
            for (int i = 0; i < 30; i++)
            {
                float m1 = lo + (hi - lo) / 3f;
                float m2 = hi - (hi - lo) / 3f;
                if (DistanceToBox(Vector3.Lerp(a, b, m1)) <= DistanceToBox(Vector3.Lerp(a, b, m2)))
                {
                    hi = m2;
                }
                else
                {
                    lo = m1;
                }
            }
            float best = DistanceToBox(Vector3.Lerp(a, b, (lo + hi) * 0.5f));
            return Math.Min(best, Math.Min(da, db));
        }

        /// <summary>Oriented boxes by the separating axis test (15 axes).</summary>
        static bool BoxBox(WorldShape A, WorldShape B)
        {
            const float eps = 1e-6f;
            var R = new float[3, 3];
            var AbsR = new float[3, 3];
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    R[i, j] = Vector3.Dot(A.Axis(i), B.Axis(j));
                    AbsR[i, j] = Math.Abs(R[i, j]) + eps;
                }
            }
            var tw = B.center - A.center;
            var t = new float[] { Vector3.Dot(tw, A.ax), Vector3.Dot(tw, A.ay), Vector3.Dot(tw, A.az) };
            var a = new float[] { A.half.x, A.half.y, A.half.z };
            var b = new float[] { B.half.x, B.half.y, B.half.z };
            float ra, rb;
            for (int i = 0; i < 3; i++)
            {
                ra = a[i];
                rb = b[0] * AbsR[i, 0] + b[1] * AbsR[i, 1] + b[2] * AbsR[i, 2];
                if (Math.Abs(t[i]) > ra + rb)
                {
                    return false;
                }
            }
            for (int j = 0; j < 3; j++)
            {
                ra = a[0] * AbsR[0, j] + a[1] * AbsR[1, j] + a[2] * AbsR[2, j];
                rb = b[j];
                if (Math.Abs(t[0] * R[0, j] + t[1] * R[1, j] + t[2] * R[2, j]) > ra + rb)
                {
                    return false;
                }
            }
            for (int i = 0; i < 3; i++)
            {
                int i1 = (i + 1) % 3, i2 = (i + 2) % 3;
                for (int j = 0; j < 3; j++)
                {
                    int j1 = (j + 1) % 3, j2 = (j + 2) % 3;
                    ra = a[i1] * AbsR[i2, j] + a[i2] * AbsR[i1, j];
                    rb = b[j1] * AbsR[i, j2] + b[j2] * AbsR[i, j1];
                    if (Math.Abs(t[i2] * R[i1, j] - t[i1] * R[i2, j]) > ra + rb)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>True when the two shapes touch or overlap.</summary>
        internal static bool Overlap(WorldShape s, WorldShape o)
        {
            if (s.kind > o.kind)
            {
                var tmp = s;
                s = o;
                o = tmp;
            }
            switch (s.kind)
            {
                case ShapeKind.Sphere:
                    switch (o.kind)
                    {
                        case ShapeKind.Sphere:
                            float rr = s.radius + o.radius;
                            return (s.center - o.center).sqrMagnitude <= rr * rr;
                        case ShapeKind.Box:
                            return o.DistanceToBox(s.center) <= s.radius;
                        default:
                            return (s.center - ClosestOnSegment(s.center, o.p0, o.p1)).magnitude <= s.radius + o.radius;
                    }
                case ShapeKind.Box:
                    if (o.kind == ShapeKind.Box)
                    {
                        return BoxBox(s, o);
                    }
                    return s.SegmentDistanceToBox(o.p0, o.p1) <= o.radius;
                default:
                    float r2 = s.radius + o.radius;
                    return SegmentSegmentSqr(s.p0, s.p1, o.p0, o.p1) <= r2 * r2;
            }
        }

        /// <summary>
        /// Distance along the ray (direction of unit length) to the shape's surface, within maxDistance.
        /// A ray that starts inside the shape does not hit it, as with Unity's convex colliders.
        /// </summary>
        internal bool Raycast(Vector3 origin, Vector3 dir, float maxDistance, out float t)
        {
            t = 0f;
            switch (kind)
            {
                case ShapeKind.Sphere:
                    return RaySphere(origin, dir, center, radius, maxDistance, out t);
                case ShapeKind.Box:
                    return RayBox(origin, dir, maxDistance, out t);
                default:
                    return RayCapsule(origin, dir, maxDistance, out t);
            }
        }

        static bool RaySphere(Vector3 o, Vector3 d, Vector3 c, float r, float maxDistance, out float t)
        {
            t = 0f;
            var m = o - c;
            float b = Vector3.Dot(m, d);
            float cc = m.sqrMagnitude - r * r;
            if (cc <= 0f || b > 0f)
            {
                return false;
            }
            float disc = b * b - cc;
            if (disc < 0f)
            {
                return false;
            }
            t = -b - (float)Math.Sqrt(disc);
            return t >= 0f && t <= maxDistance;
        }

        bool RayBox(Vector3 o, Vector3 d, float maxDistance, out float t)
        {
            t = 0f;
            var rel = o - center;
            float tmin = 0f, tmax = float.PositiveInfinity;
            bool inside = true;
            for (int i = 0; i < 3; i++)
            {
                var axis = Axis(i);
                float h = Get(half, i);
                float e = Vector3.Dot(rel, axis);
                float f = Vector3.Dot(d, axis);
                if (Math.Abs(e) > h)
                {
                    inside = false;
                }
                if (Math.Abs(f) < 1e-9f)
                {
                    if (Math.Abs(e) > h)
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (-h - e) / f;
                float t2 = (h - e) / f;
                if (t1 > t2)
                {
                    var tmp = t1;
                    t1 = t2;
                    t2 = tmp;
                }
                tmin = Math.Max(tmin, t1);
                tmax = Math.Min(tmax, t2);
                if (tmin > tmax)
                {
                    return false;
                }
            }
            if (inside)
            {
                return false;
            }
            t = tmin;
            return t <= maxDistance;
        }

        bool RayCapsule(Vector3 o, Vector3 d, float maxDistance, out float t)
        {
            t = 0f;
            if ((o - ClosestOnSegment(o, p0, p1)).sqrMagnitude <= radius * radius)
            {
                return false;
            }
            float best = float.PositiveInfinity;
            if (RaySphere(o, d, p0, radius, maxDistance, out float ts))
            {
                best = Math.Min(best, ts);
            }
            if (RaySphere(o, d, p1, radius, maxDistance, out ts))
            {
                best = Math.Min(best, ts);
            }
            var axisVec = p1 - p0;
            float len = axisVec.magnitude;
            if (len > 1e-9f)
            {
                var u = axisVec / len;
                var m = o - p0;
                var dp = d - u * Vector3.Dot(d, u);
                var mp = m - u * Vector3.Dot(m, u);
                float a = dp.sqrMagnitude;
                float b = Vector3.Dot(mp, dp);
                float c = mp.sqrMagnitude - radius * radius;
                if (a > 1e-12f)
                {
                    float disc = b * b - a * c;
                    if (disc >= 0f)
                    {
                        float tc = (-b - (float)Math.Sqrt(disc)) / a;
                        if (tc >= 0f && tc <= maxDistance)
                        {
                            float s = Vector3.Dot(m + d * tc, u);
                            if (s >= 0f && s <= len)
                            {
                                best = Math.Min(best, tc);
                            }
                        }
                    }
                }
            }
            if (float.IsPositiveInfinity(best))
            {
                return false;
            }
            t = best;
            return true;
        }
    }
}

namespace UnityEngine.StandIn
{
    public static partial class Engine
    {
        /// <summary>
        /// Names a layer (0..31) for LayerMask.NameToLayer/GetMask, as the project's layer settings do;
        /// the defaults (0 Default, 1 TransparentFX, 2 Ignore Raycast, 4 Water, 5 UI) come back on Reset.
        /// </summary>
        public static void SetLayerName(int layer, string name)
        {
            if (layer < 0 || layer >= 32)
            {
                throw new ArgumentOutOfRangeException(nameof(layer), "Layers are 0..31.");
            }
            LayerMask.names[layer] = string.IsNullOrEmpty(name) ? null : name;
        }

        static partial void StepPhysics()
        {
            Physics.Step();
        }

        static partial void ResetPhysics()
        {
            Physics.Reset();
            UnityEngine.AI.NavMesh.Reset();
        }
    }
}
