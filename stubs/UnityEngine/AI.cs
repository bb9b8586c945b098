// Stand-in for UnityEngine.AI, plain and headless: the runtime NavMesh building API (NavMeshBuilder,
// NavMeshData, NavMeshBuildSource, NavMeshBuildSettings, NavMesh.AddNavMeshData) rasterises the
// up-facing triangles of the source meshes into a walkable height grid in world space; NavMeshAgent
// .CalculatePath searches that grid (A*), pulls the route straight
// to its turning points, and NavMesh.SamplePosition finds the nearest walkable point.
using System;
using System.Collections.Generic;

namespace UnityEngine.AI
{
    public enum NavMeshPathStatus
    {
        PathComplete = 0,
        PathPartial = 1,
        PathInvalid = 2
    }

    public class NavMeshPath
    {
        Vector3[] _corners = new Vector3[0];
        NavMeshPathStatus _status = NavMeshPathStatus.PathInvalid;

        /// <summary>A copy of the corner points, from the start to the end of the path.</summary>
        public Vector3[] corners
        {
            get { return (Vector3[])_corners.Clone(); }
        }

        public NavMeshPathStatus status
        {
            get { return _status; }
        }

        /// <summary>Removes the corners; the path then counts as invalid.</summary>
        public void ClearCorners()
        {
            _corners = new Vector3[0];
            _status = NavMeshPathStatus.PathInvalid;
        }

        internal void Set(NavMeshPathStatus status, Vector3[] corners)
        {
            _status = status;
            _corners = corners ?? new Vector3[0];
        }
    }

    public struct NavMeshHit
    {
        public Vector3 position { get; internal set; }
    }

    public class NavMeshAgent : Behaviour
    {
        /// <summary>
        /// Plans a path from the agent's position to the target over the loaded NavMesh. Both ends are
        /// snapped onto the walkable area within NavMesh.queryHorizontal (0.5) sideways and
        /// NavMesh.queryVertical (2) up or down. Complete when a route exists, partial (to the reachable
        /// point nearest the target) when not, invalid when an end is off the NavMesh. False only when
        /// the path is invalid or the agent is not active.
        /// </summary>
        public bool CalculatePath(Vector3 targetPosition, NavMeshPath path)
        {
            if (!isActiveAndEnabled)
            {
                Debug.LogError("CalculatePath can only be called on an active agent that has been placed on a NavMesh.");
                return false;
            }
            if (path == null)
            {
                throw new ArgumentNullException(nameof(path));
            }
            var grid = NavMesh.ActiveGrid();
            if (grid == null || !grid.Snap(transform.position, NavMesh.queryHorizontal, NavMesh.queryVertical, false, out int startCell, out Vector3 start))
            {
                Debug.LogWarning("Failed to create agent because it is not close enough to the NavMesh");
                path.Set(NavMeshPathStatus.PathInvalid, null);
                return false;
            }
            if (!grid.Snap(targetPosition, NavMesh.queryHorizontal, NavMesh.queryVertical, false, out int endCell, out Vector3 end))
            {
                path.Set(NavMeshPathStatus.PathInvalid, null);
                return false;
            }
            var status = NavMeshPathStatus.PathComplete;
            if (grid.component[startCell] != grid.component[endCell])
            {
                status = NavMeshPathStatus.PathPartial;
                endCell = grid.NearestInComponent(grid.component[startCell], targetPosition);
                end = grid.ClampIntoCell(endCell, targetPosition);
            }
            path.Set(status, grid.FindCorners(startCell, start, endCell, end));
            return true;
        }
    }

    public enum NavMeshBuildSourceShape
    {
        Mesh = 0
    }

    /// <summary>
    /// A mesh to build from. The mesh's vertices are taken in the space of component's transform
    /// (Unity passes that as a matrix; world space when component is null).
    /// </summary>
    public struct NavMeshBuildSource
    {
        public NavMeshBuildSourceShape shape { internal get; set; }
        public Object sourceObject { internal get; set; }
        public Component component { internal get; set; }
    }

    /// <summary>
    /// Build settings: maximum walkable slope (degrees), step height between neighbouring cells, and the
    /// grid cell size. Zero values stand for the defaults (45, 0.75, 0.8/12). There is no agent radius: the
    /// walkable area is not eroded.
    /// </summary>
    public struct NavMeshBuildSettings
    {
        internal float agentSlope { get; set; }
        internal float agentClimb { get; set; }
        internal float voxelSize { get; set; }
    }

    public sealed class NavMeshData : Object
    {
        [NonSerialized] internal NavGrid grid;
        [NonSerialized] internal List<NavGrid.SourceKey> lastKeys;

        public NavMeshData()
        {
            rotation = Quaternion.identity;
        }

        /// <summary>Where the data's local bounds sit in the world (used by the build).</summary>
        internal Vector3 position { get; set; }
        internal Quaternion rotation { get; set; }
    }

    /// <summary>A loaded NavMeshData (from NavMesh.AddNavMeshData); Remove unloads it.</summary>
    public struct NavMeshDataInstance
    {
        internal int id;

        public void Remove()
        {
            NavMesh.Unload(id);
            id = 0;
        }
    }

    public static class NavMeshBuilder
    {
        /// <summary>
        /// Rebuilds data at once from the sources inside localBounds (in the data's space). When the
        /// sources, their poses and the settings are the same as at the last build, the grid is kept.
        /// </summary>
        public static bool UpdateNavMeshData(NavMeshData data, NavMeshBuildSettings buildSettings, List<NavMeshBuildSource> sources, Bounds localBounds)
        {
            if (Object.IsNull(data))
            {
                throw new ArgumentNullException(nameof(data));
            }
            var keys = NavGrid.Keys(buildSettings, sources, localBounds, data.position, data.rotation);
            if (data.grid != null && data.lastKeys != null && NavGrid.SameKeys(keys, data.lastKeys))
            {
                return true;
            }
            data.grid = NavGrid.Build(buildSettings, sources, localBounds, data.position, data.rotation);
            data.lastKeys = keys;
            return true;
        }
    }

    public static class NavMesh
    {
        internal const float queryHorizontal = 0.5f;
        internal const float queryVertical = 2f;

        static readonly List<KeyValuePair<int, NavMeshData>> loaded = new List<KeyValuePair<int, NavMeshData>>();
        static int nextId;

        public static NavMeshDataInstance AddNavMeshData(NavMeshData navMeshData)
        {
            if (Object.IsNull(navMeshData))
            {
                return new NavMeshDataInstance();
            }
            int id = ++nextId;
            loaded.Add(new KeyValuePair<int, NavMeshData>(id, navMeshData));
            return new NavMeshDataInstance { id = id };
        }

        public static NavMeshBuildSettings GetSettingsByID(int agentTypeID)
        {
            return new NavMeshBuildSettings
            {
                agentSlope = NavGrid.defaultSlope,
                agentClimb = NavGrid.defaultClimb,
                voxelSize = NavGrid.defaultCell
            };
        }

        /// <summary>The walkable point nearest to sourcePosition within maxDistance (3D); areaMask bit 0 is the walkable area.</summary>
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            var grid = ActiveGrid();
            if (grid != null && (areaMask & 1) != 0
                && grid.Snap(sourcePosition, maxDistance, maxDistance, true, out _, out Vector3 p))
            {
                hit = new NavMeshHit { position = p };
                return true;
            }
            float inf = float.PositiveInfinity;
            hit = new NavMeshHit { position = new Vector3(inf, inf, inf) };
            return false;
        }

        internal static void Unload(int id)
        {
            loaded.RemoveAll(p => p.Key == id);
        }

        /// <summary>
        /// The walkable grid of the loaded NavMeshData (the game loads one; with several, the first
        /// loaded that has a walkable grid).
        /// </summary>
        internal static NavGrid ActiveGrid()
        {
            foreach (var pair in loaded)
            {
                if (!Object.IsNull(pair.Value) && pair.Value.grid != null && pair.Value.grid.Count > 0)
                {
                    return pair.Value.grid;
                }
            }
            return null;
        }

        internal static void Reset()
        {
            loaded.Clear();
        }
    }

    /// <summary>
    /// The walkable area as a grid of square cells in the world XZ plane (cells aligned to multiples of the
    /// cell size). A cell is walkable when its centre lies under an up-facing source triangle; it keeps the
    /// height of the highest such triangle there (one floor per cell). Neighbouring cells connect when
    /// their heights differ by at most the climb; a diagonal step also needs both cells beside it.
    /// </summary>
    internal sealed class NavGrid
    {
        // Half a pixel of the game's level maps (0.8 / 12): features one map pixel wide stay connected
        // through their edges and are not crossed through a corner.
        internal const float defaultCell = 0.8f / 12f;
        internal const float defaultSlope = 45f;
        internal const float defaultClimb = 0.75f;
        const int maxCells = 8 * 1024 * 1024;
        static readonly int[] dx = { 1, -1, 0, 0, 1, 1, -1, -1 };
        static readonly int[] dz = { 0, 0, 1, -1, 1, -1, 1, -1 };

        internal float cell;
        internal float climb;
        internal float x0;
        internal float z0;
        internal int nx;
        internal int nz;
        internal float[] height;   // NaN: not walkable
        internal int[] component;  // connected area of each walkable cell, -1 elsewhere
        byte[] links;              // bit d: a route may step to the neighbour in direction d
        byte[] steps;              // bit d: the neighbour in direction d is walkable within the climb
        int[] offset;              // index offset of the neighbour in each direction

        // A* scratch, reused between searches.
        float[] gScore;
        int[] parent;
        int[] stamp;
        int[] closedStamp;
        int searchId;
        int[] heapCell;
        float[] heapKey;
        int heapCount;

        internal int Count => nx * nz;

        internal struct SourceKey
        {
            internal object mesh;
            internal object verts;
            internal object tris;
            internal Vector3 pos;
            internal Quaternion rot;
            internal Vector3 scale;
        }

        // ---------- build ----------

        static void Settings(NavMeshBuildSettings s, out float cell, out float slope, out float climb)
        {
            cell = s.voxelSize > 0f ? s.voxelSize : defaultCell;
            slope = s.agentSlope > 0f ? s.agentSlope : defaultSlope;
            climb = s.agentClimb > 0f ? s.agentClimb : defaultClimb;
        }

        internal static List<SourceKey> Keys(NavMeshBuildSettings settings, List<NavMeshBuildSource> sources, Bounds bounds, Vector3 pos, Quaternion rot)
        {
            Settings(settings, out float cell, out float slope, out float climb);
            var keys = new List<SourceKey>
            {
                new SourceKey { pos = bounds.center, scale = bounds.size },
                new SourceKey { pos = pos, rot = rot, scale = new Vector3(cell, slope, climb) }
            };
            if (sources != null)
            {
                foreach (var s in sources)
                {
                    var mesh = s.sourceObject as Mesh;
                    var k = new SourceKey { mesh = s.sourceObject };
                    if (!Object.IsNull(mesh))
                    {
                        k.verts = mesh.verts;
                        k.tris = mesh.tris;
                    }
                    if (!Object.IsNull(s.component))
                    {
                        var t = s.component.transform;
                        k.pos = t.position;
                        k.rot = t.rotation;
                        k.scale = t.lossyScale;
                    }
                    keys.Add(k);
                }
            }
            return keys;
        }

        static bool Same(Vector3 a, Vector3 b)
        {
            return a.x.Equals(b.x) && a.y.Equals(b.y) && a.z.Equals(b.z);
        }

        internal static bool SameKeys(List<SourceKey> a, List<SourceKey> b)
        {
            if (a.Count != b.Count)
            {
                return false;
            }
            for (int i = 0; i < a.Count; i++)
            {
                var p = a[i];
                var q = b[i];
                if (!ReferenceEquals(p.mesh, q.mesh) || !ReferenceEquals(p.verts, q.verts) || !ReferenceEquals(p.tris, q.tris)
                    || !Same(p.pos, q.pos) || !Same(p.scale, q.scale)
                    || !p.rot.x.Equals(q.rot.x) || !p.rot.y.Equals(q.rot.y) || !p.rot.z.Equals(q.rot.z) || !p.rot.w.Equals(q.rot.w))
                {
                    return false;
                }
            }
            return true;
        }

        internal static NavGrid Build(NavMeshBuildSettings settings, List<NavMeshBuildSource> sources, Bounds localBounds, Vector3 dataPos, Quaternion dataRot)
        {
            Settings(settings, out float cell, out float slope, out float climb);
            float minUp = (float)Math.Cos(slope * Math.PI / 180.0) - 1e-4f;
            var invRot = Quaternion.Inverse(dataRot);

            // World box of the bounds, to clip the grid.
            var bmin = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
            var bmax = new Vector3(float.MinValue, float.MinValue, float.MinValue);
            var lmin = localBounds.min;
            var lmax = localBounds.max;
            for (int i = 0; i < 8; i++)
            {
                var corner = new Vector3((i & 1) == 0 ? lmin.x : lmax.x, (i & 2) == 0 ? lmin.y : lmax.y, (i & 4) == 0 ? lmin.z : lmax.z);
                var w = dataPos + dataRot * corner;
                bmin = Min(bmin, w);
                bmax = Max(bmax, w);
            }

            // Up-facing triangles of the sources, in world space.
            var tris = new List<Vector3>();
            var tmin = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
            var tmax = new Vector3(float.MinValue, float.MinValue, float.MinValue);
            if (sources != null)
            {
                foreach (var s in sources)
                {
                    var mesh = s.sourceObject as Mesh;
                    if (s.shape != NavMeshBuildSourceShape.Mesh || Object.IsNull(mesh))
                    {
                        continue;
                    }
                    Transform t = Object.IsNull(s.component) ? null : s.component.transform;
                    var verts = mesh.verts;
                    var world = new Vector3[verts.Length];
                    for (int i = 0; i < verts.Length; i++)
                    {
                        world[i] = t != null ? t.TransformPoint(verts[i]) : verts[i];
                    }
                    var idx = mesh.tris;
                    for (int i = 0; i + 2 < idx.Length; i += 3)
                    {
                        if (idx[i] < 0 || idx[i + 1] < 0 || idx[i + 2] < 0
                            || idx[i] >= world.Length || idx[i + 1] >= world.Length || idx[i + 2] >= world.Length)
                        {
                            continue;
                        }
                        var a = world[idx[i]];
                        var b = world[idx[i + 1]];
                        var c = world[idx[i + 2]];
                        // Unity's front faces wind clockwise seen from the front: their normal is (b-a)x(c-a).
                        var n = Vector3.Cross(b - a, c - a);
                        float len = n.magnitude;
                        if (len < 1e-10f || n.y / len < minUp)
                        {
                            continue;
                        }
                        tris.Add(a);
                        tris.Add(b);
                        tris.Add(c);
                        tmin = Min(tmin, Min(a, Min(b, c)));
                        tmax = Max(tmax, Max(a, Max(b, c)));
                    }
                }
            }

            var g = new NavGrid { cell = cell, climb = climb };
            float minX = Math.Max(tmin.x, bmin.x), maxX = Math.Min(tmax.x, bmax.x);
            float minZ = Math.Max(tmin.z, bmin.z), maxZ = Math.Min(tmax.z, bmax.z);
            if (tris.Count == 0 || minX > maxX || minZ > maxZ)
            {
                g.height = new float[0];
                g.component = new int[0];
                return g;
            }
            long cells = (long)Math.Ceiling((maxX - minX) / cell + 2) * (long)Math.Ceiling((maxZ - minZ) / cell + 2);
            if (cells > maxCells)
            {
                g.cell = cell = cell * (float)Math.Sqrt((double)cells / maxCells);
                Debug.LogWarning("NavMesh build: area too large for cell size, cell size raised to " + cell);
            }
            g.Cover(minX, minZ, maxX, maxZ);
            for (int i = 0; i < g.height.Length; i++)
            {
                g.height[i] = float.NaN;
            }

            for (int i = 0; i < tris.Count; i += 3)
            {
                g.Rasterize(tris[i], tris[i + 1], tris[i + 2], localBounds, dataPos, invRot);
            }
            g.Label();
            return g;
        }

        /// <summary>Sizes the grid to cover minX..maxX by minZ..maxZ (origin on a multiple of the cell size).</summary>
        void Cover(float minX, float minZ, float maxX, float maxZ)
        {
            x0 = (float)Math.Floor(minX / cell) * cell;
            z0 = (float)Math.Floor(minZ / cell) * cell;
            nx = Math.Max(1, (int)Math.Ceiling((maxX - x0) / cell));
            nz = Math.Max(1, (int)Math.Ceiling((maxZ - z0) / cell));
            height = new float[nx * nz];
        }

        void Rasterize(Vector3 a, Vector3 b, Vector3 c, Bounds localBounds, Vector3 dataPos, Quaternion invRot)
        {
            float minX = Math.Min(a.x, Math.Min(b.x, c.x)), maxX = Math.Max(a.x, Math.Max(b.x, c.x));
            float minZ = Math.Min(a.z, Math.Min(b.z, c.z)), maxZ = Math.Max(a.z, Math.Max(b.z, c.z));
            int i0 = Math.Max(0, (int)Math.Floor((minX - x0) / cell - 0.5f));
            int i1 = Math.Min(nx - 1, (int)Math.Ceiling((maxX - x0) / cell - 0.5f));
            int k0 = Math.Max(0, (int)Math.Floor((minZ - z0) / cell - 0.5f));
            int k1 = Math.Min(nz - 1, (int)Math.Ceiling((maxZ - z0) / cell - 0.5f));
            float det = (b.z - c.z) * (a.x - c.x) + (c.x - b.x) * (a.z - c.z);
            if (Math.Abs(det) < 1e-12f)
            {
                return;
            }
            const float eps = 1e-5f;
            bool inside = localBounds.Contains(invRot * (a - dataPos)) && localBounds.Contains(invRot * (b - dataPos))
                && localBounds.Contains(invRot * (c - dataPos));
            for (int k = k0; k <= k1; k++)
            {
                float pz = z0 + (k + 0.5f) * cell;
                for (int i = i0; i <= i1; i++)
                {
                    float px = x0 + (i + 0.5f) * cell;
                    float l1 = ((b.z - c.z) * (px - c.x) + (c.x - b.x) * (pz - c.z)) / det;
                    float l2 = ((c.z - a.z) * (px - c.x) + (a.x - c.x) * (pz - c.z)) / det;
                    float l3 = 1f - l1 - l2;
                    if (l1 < -eps || l2 < -eps || l3 < -eps)
                    {
                        continue;
                    }
                    float y = l1 * a.y + l2 * b.y + l3 * c.y;
                    if (!inside && !localBounds.Contains(invRot * (new Vector3(px, y, pz) - dataPos)))
                    {
                        continue;
                    }
                    int idx = k * nx + i;
                    if (float.IsNaN(height[idx]) || y > height[idx])
                    {
                        height[idx] = y;
                    }
                }
            }
        }

        /// <summary>Works out which neighbours each cell steps to, then labels the connected walkable areas.</summary>
        void Label()
        {
            int n = height.Length;
            offset = new int[8];
            for (int d = 0; d < 8; d++)
            {
                offset[d] = dz[d] * nx + dx[d];
            }
            links = new byte[n];
            steps = new byte[n];
            for (int k = 0; k < nz; k++)
            {
                for (int i = 0; i < nx; i++)
                {
                    int c = k * nx + i;
                    float h = height[c];
                    if (float.IsNaN(h))
                    {
                        continue;
                    }
                    int mask = 0;
                    for (int d = 0; d < 8; d++)
                    {
                        int ni = i + dx[d], nk = k + dz[d];
                        if (ni < 0 || nk < 0 || ni >= nx || nk >= nz)
                        {
                            continue;
                        }
                        float nh = height[c + offset[d]];
                        if (!float.IsNaN(nh) && Math.Abs(nh - h) <= climb + 1e-4f)
                        {
                            mask |= 1 << d;
                        }
                    }
                    steps[c] = (byte)mask;
                    // A diagonal step needs both cells beside it: no cutting through a pinch where two
                    // areas only touch at a cell corner.
                    for (int d = 4; d < 8; d++)
                    {
                        if ((mask & (1 << Ortho(d, true))) == 0 || (mask & (1 << Ortho(d, false))) == 0)
                        {
                            mask &= ~(1 << d);
                        }
                    }
                    links[c] = (byte)mask;
                }
            }

            component = new int[n];
            for (int i = 0; i < n; i++)
            {
                component[i] = -1;
            }
            int label = 0;
            var queue = new int[n];
            for (int start = 0; start < n; start++)
            {
                if (float.IsNaN(height[start]) || component[start] >= 0)
                {
                    continue;
                }
                int head = 0, tail = 0;
                component[start] = label;
                queue[tail++] = start;
                while (head < tail)
                {
                    int c = queue[head++];
                    int mask = links[c];
                    for (int d = 0; d < 8; d++)
                    {
                        if ((mask & (1 << d)) == 0)
                        {
                            continue;
                        }
                        int nb = c + offset[d];
                        if (component[nb] < 0)
                        {
                            component[nb] = label;
                            queue[tail++] = nb;
                        }
                    }
                }
                label++;
            }
        }

        // ---------- queries ----------

        bool Walkable(int idx)
        {
            return idx >= 0 && idx < height.Length && !float.IsNaN(height[idx]);
        }

        internal int CellAt(float x, float z)
        {
            int i = (int)Math.Floor((x - x0) / cell), k = (int)Math.Floor((z - z0) / cell);
            if (i < 0 || k < 0 || i >= nx || k >= nz)
            {
                return -1;
            }
            return k * nx + i;
        }

        Vector3 Center(int c)
        {
            return new Vector3(x0 + (c % nx + 0.5f) * cell, height[c], z0 + (c / nx + 0.5f) * cell);
        }

        /// <summary>The point of cell c nearest to p (a hair inside the cell), at the cell's height.</summary>
        internal Vector3 ClampIntoCell(int c, Vector3 p)
        {
            float m = cell * 1e-3f;
            float cx0 = x0 + (c % nx) * cell, cz0 = z0 + (c / nx) * cell;
            return new Vector3(Math.Clamp(p.x, cx0 + m, cx0 + cell - m), height[c], Math.Clamp(p.z, cz0 + m, cz0 + cell - m));
        }

        /// <summary>
        /// The walkable point nearest to p: within maxHorizontal sideways and maxVertical up or down, by
        /// horizontal distance (or by 3D distance within maxHorizontal when distance3D is set).
        /// </summary>
        internal bool Snap(Vector3 p, float maxHorizontal, float maxVertical, bool distance3D, out int cellIdx, out Vector3 point)
        {
            cellIdx = -1;
            point = p;
            if (height.Length == 0 || !float.IsFinite(p.x) || !float.IsFinite(p.y) || !float.IsFinite(p.z))
            {
                return false;
            }
            int ci = (int)Math.Floor((p.x - x0) / cell), ck = (int)Math.Floor((p.z - z0) / cell);
            int r = (int)Math.Ceiling(maxHorizontal / cell) + 1;
            int i0 = Math.Max(0, ci - r), i1 = Math.Min(nx - 1, ci + r);
            int k0 = Math.Max(0, ck - r), k1 = Math.Min(nz - 1, ck + r);
            float best = float.MaxValue;
            for (int k = k0; k <= k1; k++)
            {
                for (int i = i0; i <= i1; i++)
                {
                    int c = k * nx + i;
                    float h = height[c];
                    if (float.IsNaN(h) || Math.Abs(p.y - h) > maxVertical)
                    {
                        continue;
                    }
                    float cx0 = x0 + i * cell, cz0 = z0 + k * cell;
                    float qx = Math.Clamp(p.x, cx0, cx0 + cell), qz = Math.Clamp(p.z, cz0, cz0 + cell);
                    float d2 = (qx - p.x) * (qx - p.x) + (qz - p.z) * (qz - p.z);
                    if (d2 > maxHorizontal * maxHorizontal)
                    {
                        continue;
                    }
                    if (distance3D)
                    {
                        d2 += (h - p.y) * (h - p.y);
                    }
                    if (d2 < best)
                    {
                        best = d2;
                        cellIdx = c;
                    }
                }
            }
            if (cellIdx < 0 || (distance3D && best > maxHorizontal * maxHorizontal))
            {
                cellIdx = -1;
                return false;
            }
            point = ClampIntoCell(cellIdx, p);
            return true;
        }

        /// <summary>The cell of the given connected area nearest (horizontally) to p.</summary>
        internal int NearestInComponent(int label, Vector3 p)
        {
            int best = -1;
            float bestD = float.MaxValue;
            for (int c = 0; c < component.Length; c++)
            {
                if (component[c] != label)
                {
                    continue;
                }
                var q = Center(c);
                float d2 = (q.x - p.x) * (q.x - p.x) + (q.z - p.z) * (q.z - p.z);
                if (d2 < bestD)
                {
                    bestD = d2;
                    best = c;
                }
            }
            return best;
        }

        /// <summary>A* over the cells (8 neighbours, octile costs); the cells from start to goal.</summary>
        List<int> Search(int start, int goal)
        {
            int gi = goal % nx, gk = goal / nx;
            BeginSearch(start, gi, gk);
            while (heapCount > 0)
            {
                int c = Pop();
                if (c == goal)
                {
                    break;
                }
                if (closedStamp[c] == searchId)
                {
                    continue;
                }
                closedStamp[c] = searchId;
                int mask = links[c];
                float gc = gScore[c];
                for (int d = 0; d < 8; d++)
                {
                    if ((mask & (1 << d)) == 0)
                    {
                        continue;
                    }
                    int nb = c + offset[d];
                    if (closedStamp[nb] == searchId)
                    {
                        continue;
                    }
                    float g = gc + (d < 4 ? 1f : 1.41421356f);
                    if (stamp[nb] != searchId || g < gScore[nb])
                    {
                        stamp[nb] = searchId;
                        gScore[nb] = g;
                        parent[nb] = c;
                        Push(nb, g + Heuristic(nb, gi, gk));
                    }
                }
            }
            return Trace(goal);
        }

        /// <summary>Starts a search toward goal cell (gi, gk): fresh scratch, the start cell on the open heap.</summary>
        void BeginSearch(int start, int gi, int gk)
        {
            int n = height.Length;
            if (gScore == null || gScore.Length != n)
            {
                gScore = new float[n];
                parent = new int[n];
                stamp = new int[n];
                closedStamp = new int[n];
                heapCell = new int[64];
                heapKey = new float[64];
                searchId = 0;
            }
            searchId++;
            heapCount = 0;
            gScore[start] = 0f;
            parent[start] = -1;
            stamp[start] = searchId;
            Push(start, Heuristic(start, gi, gk));
        }

        /// <summary>The last search's cells from its start to goal (by parent links); empty when goal was not reached.</summary>
        List<int> Trace(int goal)
        {
            var cells = new List<int>();
            if (stamp[goal] != searchId)
            {
                return cells;
            }
            for (int c = goal; c >= 0; c = parent[c])
            {
                cells.Add(c);
            }
            cells.Reverse();
            return cells;
        }

        void Push(int cellIdx, float key)
        {
            if (heapCount == heapCell.Length)
            {
                Array.Resize(ref heapCell, heapCount * 2);
                Array.Resize(ref heapKey, heapCount * 2);
            }
            int i = heapCount++;
            while (i > 0)
            {
                int p = (i - 1) >> 1;
                if (heapKey[p] <= key)
                {
                    break;
                }
                heapCell[i] = heapCell[p];
                heapKey[i] = heapKey[p];
                i = p;
            }
            heapCell[i] = cellIdx;
            heapKey[i] = key;
        }

        int Pop()
        {
            int top = heapCell[0];
            int lastCell = heapCell[--heapCount];
            float lastKey = heapKey[heapCount];
            int i = 0;
            while (true)
            {
                int l = 2 * i + 1;
                if (l >= heapCount)
                {
                    break;
                }
                int m = l + 1 < heapCount && heapKey[l + 1] < heapKey[l] ? l + 1 : l;
                if (heapKey[m] >= lastKey)
                {
                    break;
                }
                heapCell[i] = heapCell[m];
                heapKey[i] = heapKey[m];
                i = m;
            }
            if (heapCount > 0)
            {
                heapCell[i] = lastCell;
                heapKey[i] = lastKey;
            }
            return top;
        }

        float Heuristic(int c, int gi, int gk)
        {
            int ax = Math.Abs(c % nx - gi), az = Math.Abs(c / nx - gk);
            // Slightly over 1 to break the many ties of an open grid toward the goal.
            return (Math.Max(ax, az) + 0.41421356f * Math.Min(ax, az)) * 1.0001f;
        }

        /// <summary>
        /// True when the straight line p-q stays on walkable cells that step to each other (grid
        /// traversal; a line through a cell corner steps diagonally).
        /// </summary>
        bool LineOfSight(Vector3 p, Vector3 q)
        {
            int c = CellAt(p.x, p.z), target = CellAt(q.x, q.z);
            if (!Walkable(c) || !Walkable(target))
            {
                return false;
            }
            int i = c % nx, k = c / nx, ti = target % nx, tk = target / nx;
            float ddx = q.x - p.x, ddz = q.z - p.z;
            int sx = Math.Sign(ddx), sz = Math.Sign(ddz);
            float tDeltaX = sx != 0 ? cell / Math.Abs(ddx) : float.PositiveInfinity;
            float tDeltaZ = sz != 0 ? cell / Math.Abs(ddz) : float.PositiveInfinity;
            float tMaxX = sx > 0 ? (x0 + (i + 1) * cell - p.x) / ddx : sx < 0 ? (x0 + i * cell - p.x) / ddx : float.PositiveInfinity;
            float tMaxZ = sz > 0 ? (z0 + (k + 1) * cell - p.z) / ddz : sz < 0 ? (z0 + k * cell - p.z) / ddz : float.PositiveInfinity;
            int guard = Math.Abs(ti - i) + Math.Abs(tk - k) + 4;
            // A line that passes within 1% of a cell of a cell corner counts as passing through the corner.
            float tieT = cell * 0.01f / (float)Math.Sqrt(ddx * ddx + ddz * ddz);
            // Walks the cell borders the segment crosses before its end (t = 1).
            while (Math.Min(tMaxX, tMaxZ) < 1f && guard-- > 0)
            {
                int d;
                if (Math.Abs(tMaxX - tMaxZ) <= tieT)
                {
                    i += sx;
                    k += sz;
                    tMaxX += tDeltaX;
                    tMaxZ += tDeltaZ;
                    d = Dir(sx, sz);
                }
                else if (tMaxX < tMaxZ)
                {
                    i += sx;
                    tMaxX += tDeltaX;
                    d = Dir(sx, 0);
                }
                else
                {
                    k += sz;
                    tMaxZ += tDeltaZ;
                    d = Dir(0, sz);
                }
                int m = steps[c];
                if (d < 0 || (m & (1 << d)) == 0)
                {
                    return false;
                }
                // A line through a cell corner may graze one wall corner, not pass between two.
                if (d >= 4 && (m & (1 << Ortho(d, true))) == 0 && (m & (1 << Ortho(d, false))) == 0)
                {
                    return false;
                }
                c = k * nx + i;
            }
            return true;
        }

        /// <summary>The x (or z) part of diagonal direction d as a direction.</summary>
        static int Ortho(int d, bool xPart)
        {
            return xPart ? (dx[d] > 0 ? 0 : 1) : (dz[d] > 0 ? 2 : 3);
        }

        static int Dir(int sx, int sz)
        {
            for (int d = 0; d < 8; d++)
            {
                if (dx[d] == sx && dz[d] == sz)
                {
                    return d;
                }
            }
            return -1;
        }

        /// <summary>
        /// Corners of the route from start (in cell startCell) to end (in cell endCell): the A* cells
        /// pulled straight by line of sight, so only the turning points remain.
        /// </summary>
        internal Vector3[] FindCorners(int startCell, Vector3 start, int endCell, Vector3 end)
        {
            if (startCell == endCell)
            {
                return new[] { start, end };
            }
            var cells = Search(startCell, endCell);
            if (cells.Count == 0)
            {
                return new[] { start };
            }
            var pts = new List<Vector3>(cells.Count);
            pts.Add(start);
            for (int i = 1; i < cells.Count - 1; i++)
            {
                pts.Add(Center(cells[i]));
            }
            pts.Add(end);

            var corners = new List<Vector3> { start };
            int anchor = 0;
            while (anchor < pts.Count - 1)
            {
                int next = anchor + 1;
                for (int m = anchor + 2; m < pts.Count; m++)
                {
                    if (!LineOfSight(pts[anchor], pts[m]))
                    {
                        break;
                    }
                    next = m;
                }
                corners.Add(pts[next]);
                anchor = next;
            }
            MergeTurns(corners);
            for (int i = corners.Count - 2; i >= 1; i--)
            {
                if ((corners[i] - corners[i + 1]).magnitude < cell * 0.01f)
                {
                    corners.RemoveAt(i);
                }
            }
            return corners.ToArray();
        }

        /// <summary>
        /// The pulled route turns at cell centres next to the walls it passes; each turning point is
        /// moved to the corner of its cell (a hair inside) that shortens the route while the route still
        /// sees past it, and turning points the route can skip are dropped.
        /// </summary>
        void MergeTurns(List<Vector3> corners)
        {
            for (int pass = 0; pass < 2; pass++)
            {
                for (int i = 1; i + 1 < corners.Count; i++)
                {
                    var prev = corners[i - 1];
                    var next = corners[i + 1];
                    var p = corners[i];
                    int c = CellAt(p.x, p.z);
                    if (!Walkable(c))
                    {
                        continue;
                    }
                    var center = Center(c);
                    float cx0 = x0 + (c % nx) * cell, cz0 = z0 + (c / nx) * cell;
                    float bestLen = (p - prev).magnitude + (next - p).magnitude;
                    var best = p;
                    float e = cell * 1e-3f;
                    for (int j = 0; j < 16; j++)
                    {
                        // Corner j / 4 of the cell, nudged off it diagonally by (j % 4).
                        int v = j >> 2;
                        var w = new Vector3(cx0 + ((v & 1) == 0 ? 0f : cell) + ((j & 1) == 0 ? e : -e), center.y,
                            cz0 + ((v & 2) == 0 ? 0f : cell) + ((j & 2) == 0 ? e : -e));
                        int wc = CellAt(w.x, w.z);
                        if (!Walkable(wc))
                        {
                            continue;
                        }
                        w.y = height[wc];
                        float len = (w - prev).magnitude + (next - w).magnitude;
                        if (len < bestLen - 1e-5f && LineOfSight(prev, w) && LineOfSight(w, next))
                        {
                            bestLen = len;
                            best = w;
                        }
                    }
                    corners[i] = best;
                }
                for (int i = 1; i + 1 < corners.Count;)
                {
                    if ((corners[i] - corners[i - 1]).magnitude < cell * 0.01f || LineOfSight(corners[i - 1], corners[i + 1]))
                    {
                        corners.RemoveAt(i);
                    }
                    else
                    {
                        i++;
                    }
                }
            }
        }

        static Vector3 Min(Vector3 a, Vector3 b)
        {
            return new Vector3(Math.Min(a.x, b.x), Math.Min(a.y, b.y), Math.Min(a.z, b.z));
        }

        static Vector3 Max(Vector3 a, Vector3 b)
        {
            return new Vector3(Math.Max(a.x, b.x), Math.Max(a.y, b.y), Math.Max(a.z, b.z));
        }
    }
}
