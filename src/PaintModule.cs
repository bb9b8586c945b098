/*
 * Handles painting gestures. Each update can move the finger camera target, passes the pointer to
 * every Tako trap, and checks whether the pointer is near a tutorial spot. Ending a stroke during
 * rescue asks for a path refresh, which runs on the second navmesh update reported through the
 * callback set in Awake. It also shows any tutorial animation that was marked during the stroke.
 */
using UnityEngine;


public class PaintModule : MonoBehaviour
{
    internal bool hasStartPaint = false;

    /// <summary>
    /// The number of navmesh updates still to wait before G.nav.RefreshPath runs; 0 means no
    /// refresh is pending.
    /// </summary>
    internal int needRefreshPathCount = 0;

    private int prepareTutorIdx;
    private int prepareAnimIdx;
    private Vector3 tempMouseWorldPos;

    void Awake()
    {
        G.level.lnmb.onNavMeshUpdate = OnNavMeshUpdate;
    }

    public void GameStart ()
    {
        needRefreshPathCount = 0;
        // Retries keep hasStartPaint, so it is cleared only on the first attempt.
        if (G.level.retryCount == 0) {
            hasStartPaint = false;
        }
    }

    public void OnPaintStart ()
    {
        if (!hasStartPaint) {
            hasStartPaint = true;
        }

        G.ui.tutorUI.Stop();
    }

    public void OnPaintUpdate (Vector2 screenPosPercent, Vector3 mouseWorldPos)
    {
        if (G.level.camFollower.pattern == CameraFollower.Pattern.finger) {
            // The camera follows only when the pointer lies outside the 0.4 to 0.8 band of screen
            // height. The x value is pinned to 8 like the other camera points.
            if (screenPosPercent.y < 0.4f || screenPosPercent.y >= 0.8f) {
                Vector3 mapPos = mouseWorldPos;
                mapPos.x = 8;
                G.level.camFollower.fingerObj1 = mapPos; // 摄像机视角(调整1)
            }
        }

        foreach (var item in G.level.traps) {
            Tako tako = item as Tako;
            if (tako) {
                tako.OnPaintUpdate (mouseWorldPos);
            }
        }

        tempMouseWorldPos = mouseWorldPos;

        TutorPaintOver(271, 272, new Vector2(6.62f, 2.79f), 1);
        TutorPaintOver(260, 290, new Vector2(5.68f, 11.9f));
        TutorPaintOver(261, 291, new Vector2(7.83f, 10.53f));
        TutorPaintOver(265, 292, new Vector2(7.79f, 10.12f));
    }

    /// <summary>
    /// Marks an animation as pending when the current tutorial matches, the step matches if one is
    /// given, and the pointer lies within about 1.41 units (squared distance under 2) of pos on the
    /// x/z plane. A later match in the same update overwrites an earlier one.
    /// </summary>
    void TutorPaintOver (int tutorIdx, int animIdx, Vector2 pos, int step = -1)
    {
        if (G.levelManager.GetCurrentTutorIdx() == tutorIdx) {
            Debug.Log(G.ui.tutorUI.step); 
            if (step >= 0 && step != G.ui.tutorUI.step) {
                return;
            }
            
            var p0 = new Vector2(tempMouseWorldPos.x, tempMouseWorldPos.z);
            if (Vector2.SqrMagnitude(p0 - pos) < 2f) {
                prepareTutorIdx = tutorIdx;
                prepareAnimIdx = animIdx;
            }
        }
    }

    public void OnPaintEnd ()
    {
        if (G.level.state == LevelState.rescue) {
            NeedRefreshPath();
        }

        if (prepareTutorIdx > 0 && prepareAnimIdx > 0) {
            G.ui.tutorUI.ShowByAnimIdx(prepareTutorIdx, prepareAnimIdx);
        }
        // Clearing both indices stops a stale mark from showing after the next stroke.
        prepareTutorIdx = prepareAnimIdx = 0;
    }

    void NeedRefreshPath ()
    {
        needRefreshPathCount = 2;
    }

    void OnNavMeshUpdate ()
    {
        // The path refresh waits two updates. NeedRefreshPath sets 2; the first update lowers it
        // to 1, and the second lowers it to 0 and replans.
        if (needRefreshPathCount > 0) {
            needRefreshPathCount--;
            if (needRefreshPathCount <= 0) {
                G.nav.RefreshPath();
            }
        }
    }
}
