/*
 * Uses a NavMeshAgent only to compute paths. FindPath places the agent at the origin, tries the
 * targets in order, keeps the first complete path and its length, and GetPos samples points along
 * that path by distance. There is one NavMeshPath, so each FindPath call replaces what GetPos and
 * totalLen describe.
 */
using UnityEngine;
using UnityEngine.AI;

public class PathFinder : MonoBehaviour, IRestart
{
    private NavMeshAgent agent;
    private NavMeshPath path;
    internal float totalLen;
    internal int targetIdx = -1;

    void Awake ()
    {
        agent = GetComponent<NavMeshAgent>();
        path = new NavMeshPath();
    }

    public void Restart ()
    {
        targetIdx = -1;
        path.ClearCorners();
    }

    public int FindPath (Vector3 origin, params Vector3[] targets)
    {
        if (targets.Length == 0) {
            return -1;
        }

        // The agent is disabled while its transform is moved, so it plans from the new origin. It
        // is disabled again at the end so it does not steer between calls.
        agent.enabled = false;
        transform.position = origin;
        targetIdx = -1;
        agent.enabled = true;
        
        // The first complete path wins. For targets [A, B, C], where A is partial and B is
        // complete, the result is 1 and C is never tried.
        for (int i = 0; i < targets.Length; i++) {
            agent.CalculatePath(targets[i], path);
            if (path.status == NavMeshPathStatus.PathComplete) {
                targetIdx = i;
                break; // 遍历dest列表, 贪心寻找可到达的dest
            }
        }
        
        // totalLen changes only when a path is complete; otherwise it keeps the previous search's
        // value while -1 is returned.
        if (path.status == NavMeshPathStatus.PathComplete) {
            totalLen = 0;
            Vector3[] arr = path.corners;
            for (int i = 1; i < arr.Length; i++) {
                float len = Vector3.Distance(arr[i-1], arr[i]);
                totalLen += len;
            }
        }

        agent.enabled = false;
        return targetIdx;
    }

    /// <summary>
    /// Walks the path corners the same way PathDrawer does. isEnd is set when dis reaches past the
    /// last corner. Without a complete path, the result is Vector3.zero.
    /// </summary>
    public Vector3 GetPos (float dis, out bool isEnd)
    {
        isEnd = false;
        if (path.status == NavMeshPathStatus.PathComplete) {
            Vector3[] arr = path.corners;
            for (int i = 1; i < arr.Length; i++) {
                float len = Vector3.Distance(arr[i-1], arr[i]);
                if (len < dis) {
                    dis -= len; // 末端点还没到，继续往前移动
                }
                else {
                    return Vector3.MoveTowards(arr[i-1], arr[i], dis);
                }
            }

            isEnd = true;
            return arr[arr.Length-1];
        }

        return Vector3.zero;
    }

    void OnDrawGizmos() {
        if (path != null) {
            if (path.status == NavMeshPathStatus.PathComplete) {
                Gizmos.color = Color.green;
            }
            else {
                Gizmos.color = Color.red;
            }


            Vector3[] arr = path.corners;
            if (arr.Length >= 2) {
                for (int i = 1; i < arr.Length; i++) {
                    Gizmos.DrawLine(arr[i-1], arr[i]);
                }
            }

            foreach (var p in arr) {
                Gizmos.DrawSphere(p, 0.1f);
            }
        }
    }
}
