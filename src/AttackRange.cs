/*
 * Builds a flat procedural mesh on the XZ plane to show an attack area, either as a fan-shaped
 * sector or as a straight strip, and swaps to the matching material. Awake creates the mesh once,
 * hands it to the filter and draws a default 120-degree fan of radius 1. SetRange and SetAsLine
 * only clear and refill that shared mesh, so they rely on Awake having run first.
 */
using UnityEngine;

public class AttackRange : MonoBehaviour
{
    internal MeshFilter filter;
    internal Mesh mesh;
    internal MeshRenderer renderer;
    public Material normalMat;
    public Material lineMat;

    // Use this for initialization
    void Awake()
    {
        filter = GetComponent<MeshFilter>();
        renderer = GetComponent<MeshRenderer>();
        mesh = new Mesh();
        filter.mesh = mesh;
        SetRange(120, 1f);
    }

    public void SetRange(float angle, float radius)
    {
        mesh.Clear();

        // The 24 triangles all share vertex 0 at the origin, and the rim needs one more point than
        // there are triangles, so there are 26 vertices.
        int triangleCount = 24;
        Vector3[] verts = new Vector3[triangleCount + 2];
        int[] tris = new int[triangleCount * 3];

        verts[0] = Vector3.zero;

        for (int i = 1; i < triangleCount + 2; i++)
        {
            float dec = angle / triangleCount;
            // Example: an angle of 120 gives a step of 5 degrees, so the rim runs from -60 to +60
            // degrees around forward (Z) at the given radius.
            verts[i] = Quaternion.Euler(0, dec * (i - 1) - angle * 0.5f, 0) * Vector3.forward * radius;
        }

        for (int i = 0; i < triangleCount; i++)
        {
            int _base = i * 3;
            tris[_base + 0] = 0;
            tris[_base + 1] = i + 1;
            tris[_base + 2] = i + 2;
        }

        mesh.vertices = verts;
        mesh.triangles = tris;

        renderer.material = normalMat;
    }

    public void SetAsLine(float len)
    {
        mesh.Clear();

        Vector3[] verts = new Vector3[4];
        verts[0] = new Vector3(-0.2f, 0, 0);
        verts[1] = new Vector3(0.2f, 0, 0);
        verts[2] = new Vector3(-0.2f, 0, len);
        verts[3] = new Vector3(0.2f, 0, len);

        int[] tris = new int[6] { 0, 2, 1, 2, 3, 1 };

        Vector2[] uv = new Vector2[4];
        uv[0] = new Vector2(0, 0);
        uv[1] = new Vector2(0, 1);
        // U grows by 1 every 0.8 units of length, and V runs across the 0.4-wide strip from the
        // left edge to the right edge.
        uv[2] = new Vector2(len / 0.8f, 0);
        uv[3] = new Vector2(len / 0.8f, 1);

        mesh.vertices = verts;
        mesh.triangles = tris;
        mesh.uv = uv;

        renderer.material = lineMat;
    }
}
