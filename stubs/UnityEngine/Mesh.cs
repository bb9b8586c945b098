// Stand-in for UnityEngine.Mesh and MeshFilter: keeps vertices, triangles and bounds (used by
// MeshCollider and the NavMesh build); nothing is drawn, so SetUVs and SetNormals keep nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        internal Vector3[] verts = new Vector3[0];
        internal int[] tris = new int[0];
        internal Bounds bounds;

        public Vector3[] vertices
        {
            get { return (Vector3[])verts.Clone(); }
            set { verts = (Vector3[])value.Clone(); RecalculateBounds(); }
        }

        public int[] triangles
        {
            get { return (int[])tris.Clone(); }
            set { tris = (int[])value.Clone(); }
        }

        public Vector2[] uv { internal get; set; }

        public void Clear()
        {
            verts = new Vector3[0];
            tris = new int[0];
            bounds = new Bounds();
        }

        public void RecalculateBounds()
        {
            if (verts.Length == 0)
            {
                bounds = new Bounds();
                return;
            }
            var b = new Bounds(verts[0], Vector3.zero);
            foreach (var v in verts)
            {
                b.Encapsulate(v);
            }
            bounds = b;
        }

        public void SetVertices(List<Vector3> inVertices)
        {
            verts = inVertices.ToArray();
            RecalculateBounds();
        }

        public void SetTriangles(List<int> inTriangles, int submesh)
        {
            // The submesh argument is ignored and the indices are not checked against the vertex
            // count, unlike Unity, which sets only that submesh and rejects indices past the last
            // vertex.
            tris = inTriangles.ToArray();
        }

        public void SetUVs(int channel, List<Vector2> inUVs)
        {
        }

        public void SetNormals(List<Vector3> inNormals)
        {
        }
    }

    public sealed class MeshFilter : Component
    {
        Mesh _mesh;

        public Mesh mesh
        {
            get { return _mesh; }
            set { _mesh = value; }
        }
    }
}
