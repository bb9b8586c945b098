/*
 * Places one steam hole on each watched path where it crosses this area's circular shapes. Restart
 * destroys earlier holes, then watches the navigator's own path finder plus the path finder of
 * each Beast in the level's traps. Each frame, every watched path is checked; when its target
 * index changes to a valid one and it has no hole yet, ScanPath samples the path, keeps the points
 * inside any SteamShape, and spawns a hole at a random one.
 */
using System.Collections.Generic;
using UnityEngine;

public class SteamArea : MonoBehaviour, IRestart
{
    /// <summary>
    /// Per-path record: the path being watched, its single hole until Restart, the candidate points
    /// from the last scan, and the last target index acted on.
    /// </summary>
    class PathInfo
    {
        public PathFinder path;
        public SteamHole hole;
        public List<Vector3> posList = new List<Vector3>();
        /// <summary>
        /// -2 matches no valid target index, so the first target of 0 or more starts a scan.
        /// </summary>
        public int lastFindGoalIdx = -2;
    }

    List<PathInfo> pathInfos = new List<PathInfo>();

    public GameObject[] imgs;
    internal SteamShape[] shapes;

    void Awake()
    {
        shapes = GetComponentsInChildren<SteamShape>();
    }

    public void SetData(TrapData data)
    {
        // A negative flip mirrors the area on X; scale is uniform and rotation is about Y only.
        bool isFlip = data.flip < 0;
        transform.position = data.pos;
        transform.localScale = new Vector3(isFlip ? -1 : 1, 1, 1) * data.scale;
        transform.localRotation = Quaternion.Euler(0f, data.rotation, 0f);

        foreach (var img in imgs)
        {
            Vector3 p = img.transform.position;
            // Runs after the transform is set, so each image ends at a fixed world height wherever
            // the area is placed.
            p.y = -0.49f;
            img.transform.position = p;
        }
    }

    void Start()
    {
        Restart();
    }

    public void Restart()
    {
        foreach(var pathInfo in pathInfos)
        {
            // Each record owns its hole, so holes are destroyed before the list is rebuilt.
            if(pathInfo.hole) Destroy(pathInfo.hole.gameObject);
        }
        pathInfos.Clear();

        var pathInfo1 = new PathInfo();
        pathInfo1.path = G.nav.pathFinder;
        pathInfos.Add(pathInfo1);

        foreach (var trap in G.level.traps)
        {
            var beast = trap as Beast;
            if (beast)
            {
                var pathInfo = new PathInfo();
                pathInfo.path = beast.agent.pathFinder;
                pathInfos.Add(pathInfo);
            }
        }
    }

    /// <summary>
    /// True as soon as any child shape contains the point; with no shapes it returns false.
    /// </summary>
    public bool IsInArea(Vector3 pos)
    {
        foreach(var shape in shapes)
        {
            if(shape.IsInArea(pos)) return true;
        }
        return false;
    }

    void Update()
    {
        foreach(var pathInfo in pathInfos)
        {
            RefreshPath(pathInfo);
        }
    }

    void RefreshPath(PathInfo pathInfo)
    {
        //Step01. 前回の経路からアップデートされているかどうかを調べる
        if (pathInfo.lastFindGoalIdx != pathInfo.path.targetIdx && pathInfo.path.targetIdx >= 0)
        {
            // Recorded before the hole check, so a target change on a path that already has a hole
            // is consumed without rescanning.
            pathInfo.lastFindGoalIdx = pathInfo.path.targetIdx;

            //Step03. すでにpathFndにWaterがあるなら何もしない
            if (pathInfo.hole) return;

            //Step04. そうでない場合は新しくWaterを作る
            ScanPath(pathInfo);
        }
    }

    //Step02. 経路を1回スキャンして、WaterShapeの内部にある座標を記録する。
    void ScanPath(PathInfo pathInfo)
    {
        float totalLen = pathInfo.path.totalLen;
        float step = 0.5f;
        // Samples every 0.5 from distance 0; e.g. totalLen 3.2 gives count 6 and samples 0 to 2.5,
        // leaving the last partial step unsampled.
        int count = Mathf.FloorToInt(totalLen / step);

        //換気口の候補地リストを作る
        pathInfo.posList.Clear();
        for (int i = 0; i < count; i++)
        {
            //経路から座標を獲得
            float dis = i * step;
            bool isDone;
            Vector3 pos = pathInfo.path.GetPos(dis, out isDone);

            //経路上の座標が自分の範囲内にあるかどうか
            if (IsInArea(pos))
            {
                pathInfo.posList.Add(pos);
            }
        }

        //水の候補地リストから選んで移動させる
        if (pathInfo.posList.Count > 0)
        {
            //候補地リストから1つ選ぶ
            int idx = Random.Range(0, pathInfo.posList.Count);
            Vector3 pos = pathInfo.posList[idx];
            pos.y = 0.02f;

            var hole = Instantiate(G.prefab.steamHole);

            hole.transform.SetParent(G.level.trapParent, true);
            hole.transform.position = pos;
            hole.gameObject.SetActive(true);
            pathInfo.hole = hole;
        }
    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.yellow;
        foreach(var pathInfo in pathInfos)
        {
            foreach (var pos in pathInfo.posList)
            {
                Gizmos.DrawSphere(pos, 0.1f);
            }
        }
    }
}
