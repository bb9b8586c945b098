using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// While enabled, the mesh of this object's MeshFilter is a NavMesh build source. FarmQuad adds it
/// to the top-layer quads and turns it on and off with their state; LocalNavMeshBuilder collects
/// the tagged meshes on every rebuild.
/// </summary>
public class NavMeshSourceTag : MonoBehaviour
{
    /// <summary>
    /// The enabled tags, in the order they were enabled.
    /// </summary>
    private static readonly List<NavMeshSourceTag> tags = new List<NavMeshSourceTag>();

    void OnEnable ()
    {
        if (!tags.Contains(this)) {
            tags.Add(this);
        }
    }

    void OnDisable ()
    {
        tags.Remove(this);
    }

    /// <summary>
    /// Fills sources with one mesh source per enabled tag whose MeshFilter has a mesh, placed by
    /// the MeshFilter's transform.
    /// </summary>
    public static void Collect (List<NavMeshBuildSource> sources)
    {
        sources.Clear();

        foreach (var tag in tags) {
            var meshFilter = tag.GetComponent<MeshFilter>();
            if (!meshFilter) {
                continue;
            }
            var mesh = meshFilter.mesh;
            if (!mesh) {
                continue;
            }

            var source = new NavMeshBuildSource();
            source.shape = NavMeshBuildSourceShape.Mesh;
            source.sourceObject = mesh;
            source.component = meshFilter;
            sources.Add(source);
        }
    }
}
