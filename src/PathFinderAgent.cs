/*
 * Moves an object along navmesh paths toward targets supplied through onRequestTargets, and falls
 * back to pacing between two wander points. Restart enables replanning after 0.4 s. From then on,
 * while canFindPath is set, Update replans every 0.5 s and moves at walkSpeed when idle or
 * runSpeed when running. Each replan restarts moveDis at 0 from the current position. onReachGoal
 * fires once at a path's end and is re-armed by a replan longer than 0.1.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;


public class PathFinderAgent : MonoBehaviour
{
    internal PathFinder pathFinder;
    public float walkSpeed = 2;
    public float runSpeed = 10.5f;
    private Transform originPosTarget;
    private Transform wanderPosTarget;
    private int wanderDir;

    /// <summary>
    /// Distance travelled along the current path since the last FindPath.
    /// </summary>
    private float moveDis;

    /// <summary>
    /// 外部访问这个组件的接口
    /// </summary>
    public System.Action<List<Component>> onRequestTargets;
    internal State state = State.idle;
    internal bool canFindPath;
    private bool delayCanFindPath;
    /// <summary>
    /// Restart sets this to float.MaxValue, so the first enabled Update replans at once.
    /// </summary>
    private float findPathTick; // 重新获取寻路计时
    private bool isReachGoal;
    public System.Action onReachGoal;

    #region 🔲 SYSTEM ════════════════════════════════════════════════════════════════════

    private List<Component> targetList = new List<Component>();
    public enum State { idle, run }

    void Awake ()
    {
        // Each agent gets its own PathFinder, which is destroyed in OnDestroy.
        pathFinder = Instantiate(G.prefab.pathFinder);
        pathFinder.name = "FathFinder_" + name;
    }

    void OnDestroy ()
    {
        if (pathFinder) {
            Destroy(pathFinder.gameObject);
        }
    }

    /// <summary>
    /// 运行初始化流程
    /// </summary>
    public void Restart ()
    {
        delayCanFindPath = false;
        findPathTick = float.MaxValue;
        wanderDir = 1; 
        Invoke(nameof(_DelayCanFindPath), 0.4f);
    }

    void _DelayCanFindPath ()
    {
        delayCanFindPath = true;
    }

    public void SetWanderPos (Vector3 pos0, Vector3 pos1)
    {
        if (!originPosTarget) {
            originPosTarget = new GameObject("originPosTarget").transform;
        }
        originPosTarget.transform.SetParent(G.level.trapParent);
        originPosTarget.transform.position = pos0;

        if (!wanderPosTarget) {
            wanderPosTarget = new GameObject("wanderPosTarget").transform;
        }
        wanderPosTarget.transform.SetParent(G.level.trapParent);
        wanderPosTarget.transform.position = pos1;
    }

    #endregion

    /// <summary>
    /// 每帧更新
    /// </summary>
    void Update()
    {
        if (canFindPath && delayCanFindPath) {
            findPathTick += Time.deltaTime;
            if (findPathTick >= 0.5f) {
                findPathTick = 0;
                FindPath(); // 重新寻路
            }

            // Movement happens only when the last search reached some target.
            if (pathFinder.targetIdx >= 0) {
                if (state == State.idle && HasWanderPos()) {
                    moveDis += walkSpeed * Time.deltaTime;
                    RefreshPos();

                    Vector3 targetPos = GetWanderPos().position;
                    targetPos.y = transform.position.y;
                    float dis = Vector3.Distance(transform.position, targetPos);
                    // Arriving within 0.01 of the wander point, measured at the same height, flips
                    // the direction. The timer is also set above 0.5, so the next frame replans
                    // toward the other point.
                    if (dis < 0.01f) {
                        wanderDir *= -1;
                        findPathTick = 1;
                    }
                }

                if (state == State.run) {
                    moveDis += runSpeed * Time.deltaTime;
                    RefreshPos();
                }
            }
        }
    }

    void RefreshPos ()
    {
        bool isEnd;
        var pos = pathFinder.GetPos(moveDis, out isEnd);
        transform.position = pos;
        bool lookIsEnd;
        Vector3 lookPos = pathFinder.GetPos(moveDis + 1, out lookIsEnd);
        lookPos.y = transform.position.y;
        transform.LookAt(lookPos);

        // Fires only on the first frame that reaches the end.
        if (!isReachGoal && isEnd) {
            isReachGoal = isEnd;
            onReachGoal?.Invoke();
        }
    }

    /// <summary>
    /// 重新寻路
    /// </summary>
    public void FindPath ()
    {
        targetList.Clear();
        // onRequestTargets is invoked without a null check, so it must be assigned before the
        // first replan.
        onRequestTargets(targetList);

        if (HasWanderPos()) {
            // The wander point is added last, so any reachable requested target takes priority
            // over it.
            targetList.Add(GetWanderPos());
        }

        Vector3[] targetPosArr = new Vector3[targetList.Count];
        for (int i = 0; i < targetPosArr.Length; i++) {
            targetPosArr[i] = targetList[i].transform.position;
        }

        int idx = pathFinder.FindPath(transform.position, targetPosArr);
        if (idx >= 0) {
            // Example: with two requested targets and the wander point at index 2, idx 2 gives
            // idle and idx 0 or 1 gives run. A failed search keeps the previous state.
            if (HasWanderPos() && idx == targetPosArr.Length - 1) {
                state = State.idle;
            }
            else {
                state = State.run;
            }
        }
        moveDis = 0;
        // A path of 0.1 or less counts as already reached, so it does not re-arm onReachGoal.
        if (pathFinder.totalLen > 0.1f) { // 太近了就认为已到达目标
            isReachGoal = false;
        }
    }

    bool HasWanderPos ()
    {
        return wanderPosTarget && originPosTarget;
    }

    Transform GetWanderPos ()
    {
        if (wanderDir < 0) {
            return originPosTarget;
        }
        return wanderPosTarget;
    }

}
