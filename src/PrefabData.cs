/*
 * Holds prefab and material references assigned in the editor, created from the MyData/PrefabData
 * asset menu entry; it has fields only and no logic.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "MyData/PrefabData ")]
public class PrefabData : ScriptableObject
{
    public Helicopter helicopter;

    public Tornado tornado;

    public Vulcano vulcano;

    public SteamArea steam;

    public SteamHole steamHole;

    public Rescuer rescuer;
    
    public Sufferer suffer;

    public Stretcher stretcher;

    public PathRecorder pathRecorder;

    public PathFinder pathFinder;

    public PathDrawer pathDrawer;
    
    public Goal goal;
    
    public GameObject stone;

    /// <summary>
    /// Earth materials come as four arrays, a default set and a winter set, each also in a _gpu
    /// form; this asset only holds them and does not choose among them.
    /// </summary>
    public Material[] earthMats;

    public Material[] earthMats_winter;

    public Material[] earthMats_gpu;

    public Material[] earthMats_winter_gpu;

    public EarthFX earthFX;
    
    public Beast beast;

    public GameObject fightingSmoke;

    public GameObject biteSmoke;
    
    public Spear spear;

    public Hunter hunter;
    
    public Meat meat;
    
    public GameObject meatCrumbs;

    public Shark shark;

    public Fruit fruit;

    public Monkey monkey;

    public Star star;

    public Tako tako;

    public Cave cave;

    public Raft raft;

    public Mermaid mermaid;

    public Bomb bomb;

    public Swirl swirl;
}
