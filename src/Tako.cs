/*
 * Octopus trap that guards a circle around itself plus up to four extra circles. While idle,
 * Update looks at rescuer0 and then each Beast in the level's traps; the first one inside any
 * circle becomes the target and Emerge runs. Emerge turns toward the target over 0.2 s, triggers
 * Ready halfway, attacks for 1 s while tracking it, then turns back toward its areas and returns
 * to idle. Painting close to it calls Dead unless it is marked undead.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class Tako : MonoBehaviour
{
    /// <summary>
    /// Ready and attack keep Update from starting a second Emerge while one runs.
    /// </summary>
    public enum State { idle, ready, attack, dead }
    Animator anim;
    internal State state;
    public bool isDead { get { return state == State.dead; } }

    /// <summary>
    /// Parallel to radiusList: index i of each list describes the same area.
    /// </summary>
    List<Vector3> areaList = new List<Vector3>();
    internal List<float> radiusList = new List<float>();
    public GameObject deadFX;

    internal float areaRadius;

    public GameObject model;

    public MeshRenderer areaQuad;
    private Material areaQuadMat;
    internal bool doLookAtRange;
    GameObject currTarget;

    public bool isUndead;

    void Awake()
    {
        anim = GetComponentInChildren<Animator>();
        deadFX.SetActive(false);

        areaQuadMat = areaQuad.material;

        doLookAtRange = true;
    }

    public void SetData(TrapData data)
    {
        transform.position = data.pos;
        // Each slot is used only when its index is 0 or more; entries are appended, not replaced.
        if(data.posIdx0 >= 0)
        {
            areaList.Add(data.pos0);
            // A negative per-area radius falls back to the shared radius; e.g. radius1 -1 with
            // radius 2 gives 2.
            radiusList.Add(data.radius0>=0f ? data.radius0 : data.radius);
        }
        if (data.posIdx1 >= 0)
        {
            areaList.Add(data.pos1);
            radiusList.Add(data.radius1 >= 0f ? data.radius1 : data.radius);
        }
        if (data.posIdx2 >= 0)
        {
            areaList.Add(data.pos2);
            radiusList.Add(data.radius2 >= 0f ? data.radius2 : data.radius);
        }
        if (data.posIdx3 >= 0)
        {
            areaList.Add(data.pos3);
            radiusList.Add(data.radius3 >= 0f ? data.radius3 : data.radius);
        }
        areaRadius = data.radius;
        isUndead = data.isUndead;
    }

    void Update()
    {
        if (doLookAtRange && areaList.Count > 0)
        {
            Vector3 center = new Vector3();
            foreach (var area in areaList)
            {
                center += area;
            }
            center /= areaList.Count;

            Vector3 diff = transform.position - center;
            diff.y = 0f;
            // Faces along the direction from the areas' center to itself, the same convention
            // Emerge uses toward its target.
            transform.forward = diff;
        }

        if (state == State.idle)
        {
            {
                // The rescuer is checked before any beast, so it wins when both are in range.
                var rescuer = G.level.rescuer0;
                if (IsInAttackRange(rescuer.transform.position))
                {
                    currTarget = rescuer.gameObject;
                    state = State.ready;
                    StartCoroutine(Emerge());
                    // Returning keeps one Emerge per trigger, and the state change stops further
                    // checks until it ends.
                    return;
                }
            }

            foreach (var trap in G.level.traps)
            {
                var beast = trap as Beast;
                if (beast && IsInAttackRange(beast.transform.position))
                {
                    currTarget = beast.gameObject;
                    state = State.ready;
                    StartCoroutine(Emerge());
                    return;
                }                
            }
        }
    }

    bool IsInAttackRange(Vector3 pos)
    {
        // Strictly inside its own circle or any extra circle; the y difference counts too.
        if((transform.position - pos).sqrMagnitude < areaRadius*areaRadius)
        {
            return true;
        }

        for (int i = 0; i < areaList.Count; i++)
        {
            Vector3 p1 = areaList[i];
            float r = radiusList[i];

            if ((p1 - pos).sqrMagnitude < r*r)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// ペイントの更新に合わせて
    /// </summary>
    /// <param name="mouseWorldPos"></param>
    public void OnPaintUpdate(Vector3 mouseWorldPos)
    {
        //道の付近をクリックすると死ぬ
        if (isDead) return;
        if (isUndead) return;
        float colliderExtent = 0.5f;
        float brushRadius = 0.6f;
        mouseWorldPos.y = transform.position.y;
        // Horizontal distance below 1.1, the collider extent plus brush radius; e.g. a click 1.0
        // away kills, 1.2 away does not.
        bool isCollide = Vector3.Distance(transform.position, mouseWorldPos) < colliderExtent + brushRadius;

        if (isCollide)
        {
            Dead();
        }
    }

    public IEnumerator Emerge()
    {
        doLookAtRange = false;

        Vector3 originForward = transform.forward;

        float tick = 0f;
        float time = 0.2f;
        while (tick < time)
        {
            // p0 and p1 are progress before and after this frame, so the Ready trigger fires on
            // the single frame that crosses the halfway mark.
            float p0 = tick / time;
            tick += Time.deltaTime;
            float p1 = tick / time;

            //エサが吸い込まれてたら攻撃中断
            if(currTarget == null)
            {
                // A destroyed target compares equal to null, so the attack ends and Update may
                // pick a new one.
                doLookAtRange = true;
                state = State.idle;
                yield break;
            }

            //エサの方向を向く
            Vector3 attackDir = transform.position - currTarget.transform.position;
            attackDir.y = 0f;
            // Lerp clamps the progress, so overshooting 1 on the last frame lands on the target
            // direction.
            transform.forward = Vector3.Lerp(originForward, attackDir, p1);

            //浮上アニメーションを開始
            if (p0 < 0.5f && p1 >= 0.5f)
            {
                anim.SetTrigger("Ready");
            }

            yield return null;
        }

        tick = 0f;
        time = 1f;
        // Attack state and trigger are set once, before the 1 s tracking loop.
        state = State.attack;
        anim.SetTrigger("Attack");
        while (tick < time)
        {
            tick += Time.deltaTime;

            //エサが吸い込まれてたら攻撃中断
            if (currTarget == null)
            {
                doLookAtRange = true;
                state = State.idle;
                yield break;
            }

            Vector3 attackDir = transform.position - currTarget.transform.position;
            attackDir.y = 0f;
            transform.forward = attackDir;
            yield return null;
        }

        tick = 0f;
        time = 0.1f;

        originForward = transform.forward;
        Vector3 targetPos = new Vector3();
        foreach (var area in areaList)
        {
            targetPos += area;
        }
        // Turns back toward its areas over 0.1 s; with no areas it keeps its attack facing.
        targetPos = areaList.Count > 0 ? targetPos / areaList.Count : transform.position - originForward;

        while (tick < time)
        {
            tick += Time.deltaTime;

            Vector3 faceDir = transform.position - targetPos;
            faceDir.y = 0f;
            transform.forward = Vector3.Lerp(originForward, faceDir, tick / time);
            yield return null;
        }

        // Back to idle, so a target still in range starts a new Emerge on the next Update.
        doLookAtRange = true;
        state = State.idle;
    }

    public void Dead()
    {
        // Once dead, the octopus stays dead until something else resets state; Update idles no
        // more, and an emerge or attack still running is stopped.
        state = State.dead;
        StopAllCoroutines();

        //死亡エフェクト発生
        deadFX.SetActive(true);

        //触手縮小
        model.transform.DOScale(Vector3.zero, 0.4f);

        // Fades the material captured in Awake over the same 0.4 s as the shrink.
        areaQuadMat.DOFade(0, 0.4f);
    }

    void OnRenderObject()
    {
        MyGizmos.DrawCircle(transform.position, areaRadius, Color.blue);
        for(int i = 0; i < areaList.Count; i++)
        {
            Vector3 p = areaList[i];
            float r = radiusList[i];
            MyGizmos.DrawCircle(p, r, Color.blue);
        }
    }
}
