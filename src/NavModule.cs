/*
 * Moves the lead rescuer along a path and keeps the second rescuer a set distance behind on the
 * recorded trail. Each RefreshMoveDis call advances moveDis, and GetPos turns moveDis into a
 * position and a facing point. In shortest mode that position comes from the navmesh path, and in
 * followFinger mode it comes from the drawn polyline. Reaching a goal can set
 * needCloserTwoRescuer, which shrinks twoRescuerDis toward 0.1, and crossing that floor calls
 * OnTwoRescuerClose to move both rescuers to the linked cave and plan again. GameStart resets the
 * shared state, and the recorder and drawer are reseeded 0.02 s later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class NavModule : MonoBehaviour
{
    [Header("-")]
    public Rescuer rescuer0;
    public Rescuer rescuer1;
    internal PathRecorder pathRecorder;
    internal PathFinder pathFinder;
    internal PathDrawer pathDrawer;
    internal float pathTotalLen = 0;
    internal float backLen = 0;
    [Header("-")]
    internal float lastMoveDis;
    public float moveDis; // 沿当前路径测地线移动的总距离
    public float backSpeed = 1; // 返回时，沿当前路径测地线移动的速度
    /// <summary>
    /// Index of the goal the current path reaches, or -1 for none. RefreshPath only ever lowers it,
    /// RefreshPathBack overwrites it, and _OnTwoRescuerClose keeps looping while it is above 0.
    /// </summary>
    internal int findGoalIdx = -1;
    // 两个实脑间距相关
    public float originTwoRescuerDis = 3.2f;
    /// <summary>
    /// Distance along the recorded trail at which GetRecorderPos samples rescuer1. RefreshMoveDis
    /// keeps it between 0.1 and originTwoRescuerDis.
    /// </summary>
    internal float twoRescuerDis = 3.2f;
    internal bool needCloserTwoRescuer = false;
    internal Mode mode = Mode.shortest;
    public enum Mode { shortest, followFinger, }
    /// <summary>
    /// Set once in Update, when the navmesh first reaches goal 0 in followFinger mode. After that,
    /// moveDis may run to the very end of the drawn line.
    /// </summary>
    internal bool hasFollowFingerFindGoal;

    /// <summary>
    /// Each helper is created from its prefab only when the field is not already set.
    /// </summary>
    void Awake ()
    {
        if (!pathFinder) {
            pathFinder = Instantiate(G.prefab.pathFinder);
        }

        if (!pathRecorder) {
            pathRecorder = Instantiate(G.prefab.pathRecorder);
        }

        if (!pathDrawer) {
            pathDrawer = Instantiate(G.prefab.pathDrawer);
        }
    }

    void Start() 
    {
        rescuer0 = G.level.rescuer0;
        rescuer1 = G.level.rescuer1;

        // The recorder follows rescuer0, so rescuer1 is placed on rescuer0's own trail.
        pathRecorder.target = rescuer0.gameObject;
    }

    public void GameStart ()
    {
        moveDis = 0;
        findGoalIdx = -1;
        twoRescuerDis = originTwoRescuerDis;
        needCloserTwoRescuer = false;
        hasFollowFingerFindGoal = false;

        // Reseeding waits 0.02 s, so the rescuers' positions are read at that later moment rather
        // than during this call.
        Invoke(nameof(_DelayRestart), 0.02f);
    }

    void _DelayRestart ()
    {
        ClearPathRecorder();
    }


    public void ClearPathRecorder ()
    {
        // The seeded segment runs from rescuer1 to rescuer0. The drawer's first segment length
        // therefore equals the gap between them, and RefreshMoveDis uses that length as the lower
        // bound for moveDis in followFinger mode.
        Vector3[] posArr = { rescuer1.transform.position, rescuer0.transform.position }; // 后补上去的总是放在最前面
        pathRecorder.Clear();
        pathRecorder.AddDefaultPos(posArr);
        pathDrawer.Clear();
        pathDrawer.AddDefaultPos(posArr);
    }

    public void RefreshPath ()
    {
        if (G.level.delayStart) {
            return;
        }

        Vector3[] posArr = G.goals.GetGoalPosArr();
        // FindPath returns the index of the first reachable entry in array order, or -1 when none
        // is reachable.
        int idx = pathFinder.FindPath(rescuer0.transform.position, posArr);
        if (idx >= 0) {
            // Keeps the smallest index reached so far. For example, with findGoalIdx 2, idx 1
            // replaces it and idx 3 does not; from -1, any success is taken.
            if (idx < findGoalIdx || findGoalIdx < 0) {
                findGoalIdx = idx;
            }
        }

        // The navmesh path now starts at rescuer0's current position, so distance restarts at 0.
        // The drawn line in followFinger mode is not replanned, so its distance is kept.
        if (mode == Mode.shortest) {
            moveDis = 0;
        }
    }

    public void RefreshPathBack ()
    {
        if (G.level.delayStart) {
            return;
        }

        Vector3[] posArr = G.goals.GetBackGoalPosArr();
        int idx = pathFinder.FindPath(rescuer0.transform.position, posArr);
        // A failed search leaves the previous index, but moveDis is still reset.
        if (idx >= 0) {
            findGoalIdx = idx;
        }
        moveDis = 0;
    }


    void Update()
    {
        if (G.level.delayStart) {
            return;
        }

        // While the goal has not been found in followFinger mode, this polls the navmesh every
        // frame for goal 0. Once it is reachable, the goal point is appended to the drawn line so
        // the line ends there.
        if (G.level.state == LevelState.rescue && mode == Mode.followFinger && !hasFollowFingerFindGoal) {
            if (G.goals.Length > 0) {
                Vector3[] posArr = { G.goals[0].pos };
                int idx = pathFinder.FindPath(rescuer0.transform.position, posArr);
                if (idx == 0) {
                    hasFollowFingerFindGoal = true;
                    pathDrawer.AddPoint(G.goals[0].pos);
                    Debug.Log("Find Goal!!!");
                }
            }
        }
    }

    /// <summary>
    /// Movement scales with Time.deltaTime, so each call advances by one frame's worth of travel.
    /// </summary>
    public void RefreshMoveDis ()
    {
        lastMoveDis = moveDis;
        if (G.level.state == LevelState.rescue) {
            if (mode == Mode.shortest) {
                moveDis += Time.deltaTime * G.team.moveSpeed;
            } else {
                moveDis += Time.deltaTime * G.team.moveSpeed;
                if (!hasFollowFingerFindGoal) {
                    // Keeps the leader between the first drawn segment and 2 units short of the
                    // line's end. For example, totalLen 10 with a first segment of 3.2 gives the
                    // range [3.2, 8]. If the maximum falls below the minimum, the minimum wins
                    // because it is applied second.
                    float maxMoveDis = pathDrawer.totalLen - 2; 
                    float minMoveDis = 0;
                    if (pathDrawer.posList.Count >= 2) {
                        minMoveDis = Vector3.Distance(pathDrawer.posList[0], pathDrawer.posList[1]);
                    }
                    if (moveDis > maxMoveDis) {
                        moveDis = maxMoveDis;
                    }
                    if (moveDis < minMoveDis) {
                        moveDis = minMoveDis;
                    }

                    // Stops a first frame that starts at 0 from reporting a jump up to the clamp.
                    if (lastMoveDis <= 0) {
                        lastMoveDis = moveDis;
                    }
                }
                else {
                    moveDis = Mathf.Clamp(moveDis, 0, pathDrawer.totalLen);
                }
            }
            
            // The gap closes at travel speed. OnTwoRescuerClose fires only on the frame the gap
            // crosses to 0.1. For example, 0.15 minus 0.1 gives 0.05, which is clamped to 0.1 and
            // fires. On the next frame the last value is 0.1, which is not above 0.1, so it does
            // not fire again.
            if (needCloserTwoRescuer) {
                float lastTwoRescuerDis = twoRescuerDis;
                twoRescuerDis -= Time.deltaTime * G.team.moveSpeed; // 逐渐接近
                if (twoRescuerDis < 0.1f) {
                    twoRescuerDis = 0.1f;
                }
                if (lastTwoRescuerDis > 0.1f && twoRescuerDis <= 0.1f) {
                    OnTwoRescuerClose();
                }
            }
            else {
                twoRescuerDis += Time.deltaTime * G.team.moveSpeed; // 逐渐加远
                if (twoRescuerDis > originTwoRescuerDis) {
                    twoRescuerDis = originTwoRescuerDis;
                }
            }
        }
        else if (G.level.state == LevelState.back) {
            // The return speed is never lower than moveSpeed, so the 0.8 s target set in
            // OnPickUpSufferer can only be shortened.
            G.team.backSpeed = backSpeed;
            if (G.team.backSpeed < G.team.moveSpeed) {
                G.team.backSpeed = G.team.moveSpeed;
            }
            moveDis += Time.deltaTime * G.team.backSpeed;
            
            if (needCloserTwoRescuer) {
                float lastTwoRescuerDis = twoRescuerDis;
                twoRescuerDis -= Time.deltaTime * G.team.backSpeed; // 逐渐接近
                if (twoRescuerDis < 0.1f) {
                    twoRescuerDis = 0.1f;
                }
                if (lastTwoRescuerDis > 0.1f && twoRescuerDis <= 0.1f) {
                    OnTwoRescuerClose();
                }
            }
            else {
                twoRescuerDis += Time.deltaTime * G.team.backSpeed; // 逐渐加远
                if (twoRescuerDis > originTwoRescuerDis) {
                    twoRescuerDis = originTwoRescuerDis;
                }
            }
        }
    }

    /// <summary>
    /// During rescue, a forward cave moves both rescuers to the cave's other end, clears the trail
    /// and stops the closing; then the path is planned again. During return, the same happens for a
    /// non-forward cave, and the coroutine reseeds and plans the route back.
    /// </summary>
    void OnTwoRescuerClose ()
    {
        if (G.level.state == LevelState.rescue) {
            if (G.team.cave) {
                Cave cave = G.team.cave;
                if (cave.isForward) {
                    Cave otherCave = cave.other;
                    rescuer0.transform.position = otherCave.transform.position;
                    rescuer1.transform.position = otherCave.transform.position;
                    pathRecorder.Clear();
                    needCloserTwoRescuer = false;
                }
            }

            RefreshPath();
        }
        else if (G.level.state == LevelState.back) {
            if (G.team.cave) {
                Cave cave = G.team.cave;
                if (!cave.isForward) {
                    Cave otherCave = cave.other;
                    rescuer0.transform.position = otherCave.transform.position;
                    rescuer1.transform.position = otherCave.transform.position;
                    needCloserTwoRescuer = false;
                }
            }

            StartCoroutine(_OnTwoRescuerClose());
        }
    }

    IEnumerator _OnTwoRescuerClose ()
    {
        // Runs at least once and then once per frame. It stops when findGoalIdx is 0 or negative.
        // A failed or skipped search leaves the index unchanged.
        do {
            ClearPathRecorder();
            RefreshPathBack();
            yield return null;
        }
        while (findGoalIdx > 0);
    }

    /// <summary>
    /// Estimates the return trip's length. A single raft takes priority: goal 0 to raft.goal1, plus
    /// the straight crossing, plus raft.goal0 to rescuer1's origin. Otherwise, with exactly two
    /// caves, the result is goal 0 to the lower-priority cave plus the higher-priority cave to the
    /// origin. Any other layout uses the direct path.
    /// </summary>
    float GetBackTotalLen ()
    {
        List<Cave> caveList = new List<Cave>();
        List<Raft> raftList = new List<Raft>();
        foreach (var item in G.level.traps) {
            if (item is Cave) {
                caveList.Add(item as Cave);
            }
            if (item is Raft) {
                raftList.Add(item as Raft);
            }
        }

        if (raftList.Count == 1) {
            Raft raft = raftList[0];
            float len = 0;
            pathFinder.FindPath(G.goals[0].pos, raft.goal1.pos);
            len += pathFinder.totalLen;
            len += Vector3.Distance(raft.goal0.pos, raft.goal1.pos);
            pathFinder.FindPath(raft.goal0.pos, rescuer1.originPos);
            len += pathFinder.totalLen;
            return len;
        }
            
        if (caveList.Count == 2) {
            // Sorts by descending priority, so index 0 holds the highest priority.
            caveList.Sort((Cave a, Cave b) => {
                return b.priority.CompareTo(a.priority);
            });
            float len = 0;
            pathFinder.FindPath(G.goals[0].pos, caveList[1].transform.position);
            len += pathFinder.totalLen;
            pathFinder.FindPath(caveList[0].transform.position, rescuer1.originPos);
            len += pathFinder.totalLen;
            return len;
        }

        pathFinder.FindPath(G.goals[0].pos, rescuer1.originPos);
        return pathFinder.totalLen;
    }

    public void OnReachGoal (int idx)
    {
        if (idx == 0) {
            G.level.OnReachSuffer();
        }

        // Only idx 0 shows the word sign, at that goal's position.
        if (idx <= 0 || idx == G.goals.heliGaol.index) {
            if (idx == 0) {
                G.ui.ShowWordSign("太棒了!", G.goals[idx].pos);
            }
        }
        
        // Reaching a forward cave starts shrinking the gap, which leads to OnTwoRescuerClose.
        Cave cave = G.team.cave;
        if (cave && cave.isForward) {
            needCloserTwoRescuer = true; // 到达洞口的时候，调整脑长
        }

        Raft raft = G.team.raft;
        // An idle raft is boarded, and a ready raft sails with the team. Any other raft state does
        // nothing.
        if (raft) {
            if (raft.state == Raft.State.idle) {
                raft.OnBoard();
            }
            else if (raft.state == Raft.State.ready) {
                raft.Sail(G.team);
            }
        }

        // Goal indices 1 to 3 each trigger a fixed set of tutorUI.ShowByAnimIdx pairs.
        if (idx == 1) {
            G.ui.tutorUI.ShowByAnimIdx(51, 52); 
            G.ui.tutorUI.ShowByAnimIdx(55, 57); 
            G.ui.tutorUI.ShowByAnimIdx(68, 69); 
            G.ui.tutorUI.ShowByAnimIdx(73, 75); 
            G.ui.tutorUI.ShowByAnimIdx(101, 102); 
            G.ui.tutorUI.ShowByAnimIdx(103, 105); 
            G.ui.tutorUI.ShowByAnimIdx(109, 116); 
            G.ui.tutorUI.ShowByAnimIdx(145, 146); 
            G.ui.tutorUI.ShowByAnimIdx(163, 165); 
            G.ui.tutorUI.ShowByAnimIdx(168, 171); 
            G.ui.tutorUI.ShowByAnimIdx(178, 179); 
            G.ui.tutorUI.ShowByAnimIdx(187, 189); 
            G.ui.tutorUI.ShowByAnimIdx(223, 225);  
            G.ui.tutorUI.ShowByAnimIdx(262, 264); 
            G.ui.tutorUI.ShowByAnimIdx(258, 289); 
        } 

        if (idx == 2) {
            G.ui.tutorUI.ShowByAnimIdx(114, 125);
            G.ui.tutorUI.ShowByAnimIdx(262, 263);
        }

        if (idx == 3) {
            G.ui.tutorUI.ShowByAnimIdx(42, 43);
            G.ui.tutorUI.ShowByAnimIdx(199, 200);
        }
    }

    public void OnReachGoalBack (int idx) 
    {
        Cave cave = G.team.cave;
        // On the return trip the check is reversed: only a non-forward cave triggers the closing.
        if (cave && !cave.isForward) {
            needCloserTwoRescuer = true; // 到达洞口的时候，调整脑长
        }

        Raft raft = G.team.raft;
        if (raft) {
            if (raft.state == Raft.State.idle) {
                raft.OnBoard();
            }
            else if (raft.state == Raft.State.ready) {
                raft.Sail(G.team);
            }
        }

        // Reaching the first back goal ends the return.
        if (idx == 0) {
            G.level.BackToHelicopter();
        }
    }

    public void OnPickUpSufferer ()
    {
        G.goals.SetHeliGoalPos(1); // 设置直升机目标位置
        ClearPathRecorder();

        // Sets the return speed so the estimated length takes 0.8 s. For example, dis 12 gives 15
        // units/s. The floor of 1 keeps the speed at 1.25 or above.
        float dis = GetBackTotalLen();
        if (dis < 1) {
            dis = 1;
        }
        backSpeed = dis / 0.8f;
        RefreshPathBack();

        G.team.reachGoalIdx = int.MaxValue;
    }

    /// <summary>
    /// The look point sits one unit ahead at the same height, so the facing stays horizontal. At
    /// the path's end, both samples coincide. The point 0.1 behind is then mirrored through pos:
    /// pos (5,0,0) with (4.9,0,0) behind gives a look point of (5.1,0,0).
    /// </summary>
    public void GetPos (out Vector3 pos, out Vector3 lookPos, Mode _mode)
    {
        if (_mode == Mode.shortest) {
            bool isEnd;
            pos = pathFinder.GetPos(moveDis, out isEnd);
            lookPos = pathFinder.GetPos(moveDis + 1, out isEnd); // 小距离用于计算朝向
            lookPos.y = pos.y;
            if ((pos - lookPos).sqrMagnitude < Mathf.Epsilon) { // 如果两个位置基本上重合，说明是末尾了，只能获取末端前面的点，然后判断朝向了
                lookPos = pos - pathFinder.GetPos(moveDis - 0.1f, out isEnd) + pos;
            }
        }
        else {
            pos = pathDrawer.GetPos(moveDis);
            lookPos = pathDrawer.GetPos(moveDis + 1); // 小距离用于计算朝向
            lookPos.y = pos.y;
            if ((pos - lookPos).sqrMagnitude < Mathf.Epsilon) { // 如果两个位置基本上重合，说明是末尾了，只能获取末端前面的点，然后判断朝向了
                lookPos = pos - pathDrawer.GetPos(moveDis - 0.1f) + pos;
            }
        }
    }

    public Vector3 GetRecorderPos () // 获取两个实脑长度的那个录制的位置
    {
        // The offset is twoRescuerDis, so rescuer1 closes in or drops back as RefreshMoveDis
        // changes it.
        return pathRecorder.GetPos(twoRescuerDis, 1, true); // 获得运动当方向上，距目标位置固定距离的点的位置，即小矮人1的位置
    }
}
