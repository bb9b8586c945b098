// Stand-in for the LowPolyWater asset (LPWAsset.LowPolyWaterScript): Generate builds a flat grid mesh
// of sizeX by sizeZ unit quads on the object's MeshFilter; material is the renderer's material. No waves.
using System.Collections.Generic;
using UnityEngine;

namespace LPWAsset
{
    public class LowPolyWaterScript : MonoBehaviour
    {
        public int sizeX = 10;
        public int sizeZ = 10;

        /// <summary>The renderer's own material (a MeshRenderer and a placeholder material are added if missing).</summary>
        public Material material
        {
            get { return EnsureRenderer().material; }
        }

        /// <summary>
        /// Builds a flat grid of sizeX by sizeZ quads (unit spacing, y 0, centred on the object) and puts
        /// it on the MeshFilter, adding one if missing.
        /// </summary>
        public void Generate()
        {
            int nx = Mathf.Max(0, sizeX);
            int nz = Mathf.Max(0, sizeZ);
            var verts = new List<Vector3>();
            var tris = new List<int>();
            if (nx > 0 && nz > 0)
            {
                for (int z = 0; z <= nz; z++)
                {
                    for (int x = 0; x <= nx; x++)
                    {
                        verts.Add(new Vector3(x - nx * 0.5f, 0f, z - nz * 0.5f));
                    }
                }
                for (int z = 0; z < nz; z++)
                {
                    for (int x = 0; x < nx; x++)
                    {
                        int i0 = z * (nx + 1) + x;
                        int i1 = i0 + 1;
                        int i2 = i0 + nx + 1;
                        int i3 = i2 + 1;
                        tris.Add(i0);
                        tris.Add(i2);
                        tris.Add(i1);
                        tris.Add(i1);
                        tris.Add(i2);
                        tris.Add(i3);
                    }
                }
            }
            var mesh = new Mesh();
            mesh.name = "LowPolyWater";
            mesh.SetVertices(verts);
            mesh.SetTriangles(tris, 0);
            mesh.RecalculateBounds();
            var filter = GetComponent<MeshFilter>();
            if (filter == null)
            {
                filter = gameObject.AddComponent<MeshFilter>();
            }
            filter.mesh = mesh;
            EnsureRenderer();
        }

        Renderer EnsureRenderer()
        {
            var r = GetComponent<Renderer>();
            if (r == null)
            {
                r = gameObject.AddComponent<MeshRenderer>();
            }
            if (r.sharedMaterial == null)
            {
                r.sharedMaterial = new Material { name = "LowPolyWater" };
            }
            return r;
        }
    }
}
