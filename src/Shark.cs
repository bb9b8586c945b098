/*
 * A shark trap that patrols until a rigidbody tagged Rescuer or Beast crosses a ray ahead of it,
 * then lunges once along a curved arc toward targetPos. SetData sets its start, lunge target, swim
 * route and speeds. Restart returns it to originPos and shows its attack range again. Pattern 0
 * swims between originPos and swimTarget, and pattern 1 circles originPos at areaRadius. A speed
 * of zero or less just faces the lunge target. Once targetObj is set, RefreshMove stops and Jump
 * owns the transform.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class Shark : MonoBehaviour, IRestart
{
    public float speed = 1;
    public float areaRadius;

    [System.NonSerialized]public Vector3 originPos;
    /// <summary>
    /// Accumulated degrees around originPos for pattern 1; Restart leaves it as it is.
    /// </summary>
    float angle;
    Vector3 targetPos;
    GameObject targetObj;

    public AnimationCurve jumpCurve;
    Vector3 startJumpPos;

    Animator anim;

    public AttackRange attackRange;
    [System.NonSerialized] public bool isDanger;

    [System.NonSerialized] public int pattern;

    /// <summary>
    /// Zero or positive heads to swimTarget; negative heads back to originPos.
    /// </summary>
    int swimDir;
    Vector3 swimTarget;

    public float radius;
    
    void Awake()
    {
        originPos = transform.position;
        anim = GetComponentInChildren<Animator>();
        anim.speed = 4;
    }

    void Start()
    {
        Restart();
    }
    
    public void Restart()
    {
        // Stops a lunge still running and puts the shark back where it started.
        StopAllCoroutines();
        transform.position = originPos;
        targetObj = null;
        isDanger = false;
        attackRange.gameObject.SetActive(true);
        attackRange.SetRange(30, radius);
        RefreshMove();
    }

    public void SetData(TrapData data)
    {
        // Overwrites the Awake position, so Restart returns to the configured spot.
        originPos = transform.position = data.pos;
        targetPos = data.pos0;
        areaRadius = data.swimRadius;
        speed = data.speed;
        pattern = data.pattern;
        swimTarget = data.pos1;
        radius = data.radius;
    }

    void Update()
    {
        if (G.level.delayStart)
            return;

        CheckTarget();
        RefreshMove();
    }

    void CheckTarget()
    {
        // Checks only in the rescue state and only before a target is locked; once locked, no more
        // checks happen until Restart clears targetObj.
        if (G.level.state == LevelState.rescue && !targetObj)
        {
            // The ray starts 1.5 units ahead and runs radius units further, both ends flattened to
            // height 0.5. For example, facing +z from the origin with radius 5, it runs from
            // (0,0.5,1.5) to (0,0.5,6.5).
            Vector3 startPos = this.transform.position + this.transform.forward.normalized * 1.5f;
            Vector3 endPos = startPos + this.transform.forward.normalized * this.radius;

            startPos.y = endPos.y = 0.5f;

            var hits = Physics.RaycastAll(new Ray(startPos, endPos - startPos), Vector3.Distance(startPos, endPos),
                LayerMask.GetMask("Default"));
            foreach (RaycastHit hit in hits)
            {
                Collider co = hit.collider;
                // Only colliders with an attached rigidbody count, and the tag is read from that
                // rigidbody; the first match in the hit array wins.
                Rigidbody body = co.attachedRigidbody;
                if (body)
                {
                    if (body.CompareTag("Rescuer"))
                    {
                        targetObj = (co.gameObject);
                        break;
                    }

                    if (body.CompareTag("Beast"))
                    {
                        targetObj = (co.gameObject);
                        break;
                    }
                }
            }

            if (targetObj)
            {
                isDanger = true;
                StartCoroutine(Jump());
            }
        }
    }

    void RefreshMove()
    {
        if (targetObj)
            return;
        if (speed <= 0)
        {
            // A still shark faces along the lunge line.
            transform.forward = targetPos - originPos;
            return;
        }
        if (pattern == 0)
        {
            if (swimDir >= 0)
            {
                transform.forward = swimTarget - originPos;
                var pos = transform.position;
                pos = Vector3.MoveTowards(pos, swimTarget, speed * Time.deltaTime);
                transform.position = pos;
                if (Vector3.Distance(pos, swimTarget) < 0.1f)
                {
                    swimDir = -1;
                }
            }
            else
            {
                transform.forward = originPos - swimTarget;
                var pos = transform.position;
                pos = Vector3.MoveTowards(pos, originPos, speed * Time.deltaTime);
                transform.position = pos;
                if (Vector3.Distance(pos, originPos) < 0.1f)
                {
                    swimDir = 1;
                }
            }
        }
        else if(pattern == 1)
        {
            // Degrees per second equal speed divided by the circumference, times 360; with speed 2
            // and areaRadius 1, that is about 114.6 degrees per second.
            float singleRound = speed / (areaRadius * 2 * Mathf.PI) * 360;
            angle += singleRound * Time.deltaTime;
            Vector3 relativeToOrigin = Quaternion.Euler(0, angle, 0) * Vector3.forward * areaRadius;

            transform.position = originPos + relativeToOrigin;
            // The extra 90 degrees makes it face along the circle's tangent.
            transform.forward = Quaternion.Euler(0, angle + 90, 0) * Vector3.forward;
        }
    }

    IEnumerator Jump()
    {
        // The lunge lasts 0.9 s, but f is the elapsed time over 0.6. It reaches targetPos at 0.6 s
        // and goes on to f = 1.5, past the target, because the lerp is unclamped.
        var attackTime = 0.6f + 0.3f;
        float jumpTick = 0;
        startJumpPos = transform.position;
        // First turns in 0.05 s toward the point 10% along the arc.
        yield return transform.DOLookAt(GetJumpPos(0.1f), 0.05f).WaitForCompletion();
        while (jumpTick < attackTime)
        {
            jumpTick += Time.deltaTime;
            var f = jumpTick / 0.6f;
            transform.position = GetJumpPos(f);
            transform.LookAt(GetJumpPos(f + 0.02f));
            yield return null;
        }
        // The attack range is hidden after one lunge until Restart shows it again.
        attackRange.gameObject.SetActive(false);
    }

    /// <summary>
    /// A straight line through startJumpPos and targetPos, raised by twice the curve value; the
    /// lunge aims at the fixed targetPos, not at targetObj.
    /// </summary>
    Vector3 GetJumpPos(float f)
    {
        var pos = Vector3.LerpUnclamped(startJumpPos, targetPos, f);
        pos.y += jumpCurve.Evaluate(f) * 2;
        return pos;
    }
    
    /// <summary>
    /// Draws the patrol line (pattern 0 only), the patrol circle and the lunge line.
    /// </summary>
    void OnRenderObject()
    {
        if (pattern == 0)
        {
            MyGizmos.DrawLine(originPos, swimTarget, Color.cyan);
        }

        MyGizmos.DrawCircle(originPos, areaRadius, Color.blue);
        
        MyGizmos.DrawLine(originPos, targetPos, Color.blue);
    }
}
