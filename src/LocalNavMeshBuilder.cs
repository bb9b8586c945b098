using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// Keeps a runtime NavMesh built from the enabled NavMeshSourceTag meshes inside a box of the given
/// size around this object. It is rebuilt after every frame's Update (the build keeps the NavMesh
/// when nothing changed), so painted ground joins the NavMesh, and onNavMeshUpdate is called after
/// each rebuild.
/// </summary>
public class LocalNavMeshBuilder : MonoBehaviour
{
    public Vector3 size = new Vector3(200f, 20f, 200f);

    /// <summary>
    /// Called after each rebuild; PaintModule counts these to re-plan once the painted ground is in.
    /// </summary>
    public Action onNavMeshUpdate;

    private NavMeshData navMeshData;
    private NavMeshDataInstance instance;
    private List<NavMeshBuildSource> sources = new List<NavMeshBuildSource>();

    void OnEnable ()
    {
        if (!navMeshData) {
            navMeshData = new NavMeshData();
        }
        instance = NavMesh.AddNavMeshData(navMeshData);
        UpdateNavMesh();
    }

    void OnDisable ()
    {
        instance.Remove();
    }

    void LateUpdate ()
    {
        UpdateNavMesh();
    }

    /// <summary>
    /// Rebuilds the NavMesh from the current sources at once, then calls onNavMeshUpdate.
    /// </summary>
    public void UpdateNavMesh ()
    {
        NavMeshSourceTag.Collect(sources);
        NavMeshBuildSettings settings = NavMesh.GetSettingsByID(0);
        NavMeshBuilder.UpdateNavMeshData(navMeshData, settings, sources, GetBounds());

        onNavMeshUpdate?.Invoke();
    }

    Bounds GetBounds ()
    {
        return new Bounds(transform.position, size);
    }
}
