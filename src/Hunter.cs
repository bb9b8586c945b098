/*
 * A guard trap that, while the level is in rescue state, searches a fan or a single line in front
 * of it for bodies tagged Rescuer or Beast, then plays a shoot animation and throws its spear at
 * the first one found. SetData supplies the origin pose, weapon and scan shape that Restart
 * returns to; Start calls Restart, which resets pose, spear, animator flags and state. Each frame
 * Update searches for a target, aims while shooting, keeps an unthrown spear at the hand and,
 * while idle, steps through a four-phase patrol rotation. Touching a beast that is neither
 * fighting nor dead kills the hunter, knocks it over with an impulse and shrinks its model away,
 * while touching a rescuer makes that rescuer the target.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

public class Hunter : MonoBehaviour, IRestart
{
    /// <summary>
    /// Derived from state, so when Restart sets state back to idle the hunter is no longer dead.
    /// </summary>
    public bool isDead { get { return state == State.dead; } }

    public GameObject model;

    public Transform rotateLayer;

    public Transform hand;

    /// <summary>
    /// Set as soon as a target is acquired, so Update starts Shoot only once; only Restart clears
    /// it.
    /// </summary>
    internal bool hasShoot;

    internal Spear spear;

    /// <summary>
    /// Captured by SetData and restored by Restart; originScal, fixed in Awake, brings the model
    /// back after _Dead shrinks it to zero.
    /// </summary>
    internal Vector3 originPos;
    internal Quaternion originRot;
    internal float originScal;

    internal State state = State.idle;

    /// <summary>
    /// Once set, CheckTarget stops searching; it is set by a raycast hit or by touching a rescuer
    /// and cleared only by Restart.
    /// </summary>
    GameObject targetObj;

    Animator anim;
    Rigidbody rigid;

    internal TrapData data;

    /// <summary>
    /// Seconds into the current patrol cycle; RefreshRotate wraps it by subtracting the cycle
    /// length.
    /// </summary>
    internal float rotateTick;

    /// <summary>
    /// Lets only the first rescuer contact in a round become the target.
    /// </summary>
    private bool hasCollideRescuer;

    private void Awake()
    {
        anim = GetComponentInChildren<Animator>();
        rigid = GetComponent<Rigidbody>();

        originScal = 0.68f;
    }

    void Start()
    {
        Restart();
    }

    public void SetData(TrapData data)
    {
        originPos = transform.position = data.pos;
        originRot = Quaternion.Euler(0, data.rotation, 0);

        this.data = data;

        this.angleRange = data.angle;
        this.radiusRange = data.radius;

        // A radius of 0 is treated as unset and becomes 100, which RayCastEnemy trims to a ray of
        // 99.5.
        if (Mathf.Approximately(this.radiusRange, 0))
        {
            this.radiusRange = 100;
        }

        // An angle of 0 selects line mode: the indicator shows a line and CheckTarget casts a
        // single ray.
        if (Mathf.Approximately(this.angleRange, 0))
        {
            this.attackRange.SetAsLine(this.radiusRange);  //一定要调用！！！
        }
        else
        {
            this.attackRange.SetRange(this.angleRange, this.radiusRange);  //一定要调用！！！
        }
    }

    public void Restart()
    {
        // The spear is created once and reused across restarts; a new one is made only if none
        // exists.
        if (!spear)
            spear = Instantiate(G.prefab.spear);

        // The weapon is applied only once SetData has provided data.
        if (data != null)
            spear.SetWeapon(data.weapon);

        // Parented under the level's trap parent rather than the hunter, so Update places it at
        // the hand by hand each frame until it is thrown.
        spear.transform.parent = G.level.trapParent;

        transform.localRotation = originRot;
        model.transform.localScale = Vector3.one * originScal;
        transform.position = originPos;

        this.hasShoot = false;
        this.spear.Restart();
        this.targetObj = null;
        this.state = State.idle;
        this.rotateTick = 0;
        this.attackRange.gameObject.SetActive(true);

        anim.SetBool("isShoot", false);
        anim.SetBool("isDead", false);
        anim.SetBool("isRotate", false);
        // The body stays frozen in place until Dead releases the constraints.
        rigid.constraints = RigidbodyConstraints.FreezeAll;

        hasCollideRescuer = false;

        // Cancels any pending Shoot, rotate animation or _Dead left from the previous round.
        this.StopAllCoroutines();
    }

    void Update()
    {
        if (isDead)
            return;

        if (!spear)
            return;

        CheckTarget();

        //射击时，转向目标
        if (state == State.shooting && targetObj)
        {
            Vector3 p = targetObj.transform.position;
            // The target's height is replaced with the rotate layer's height before the layer is
            // turned to face it.
            p.y = rotateLayer.position.y;

            rotateLayer.forward = p - transform.position;
        }

        //武器控制
        if(!spear.isFlying)
        {
            // While not flying, the spear follows the hand and points along the hunter's forward.
            spear.transform.position = hand.transform.position;
            spear.transform.forward = transform.forward;

            if (spear.isDead)
            {
                // A dead spear is instead oriented by turning the hand's backward direction 90
                // degrees about the vertical axis.
                spear.transform.forward =
                    Quaternion.Euler(0, 90, 0) * -hand.transform.forward;
            }
        }

        //索敌
        if (targetObj && !hasShoot)
        {
            // Set before starting Shoot, so this branch runs once even though targetObj stays set.
            hasShoot = true;
            //索敌成功，发射
            spear.target = targetObj;
            // Targets within 1 unit are not thrown at: a rescuer touching the hunter at 0.8 units
            // gives throwOut false, so Shoot plays the animation but the spear never flies.
            bool throwOut =
                (Vector3.Distance(transform.position, targetObj.transform.position)) > 1;

            StartCoroutine(Shoot(throwOut));
        }

        //转向
        if (state == State.idle)
        {
            // The patrol rotation runs only while idle; once shooting, the aiming code above turns
            // the rotate layer.
            RefreshRotate();
        }
    }

    void CheckTarget()
    {
        if (G.level.state != LevelState.rescue)
            return;

        if (targetObj)
            return;

        if (Mathf.Approximately(this.angleRange, 0))
        {
            Vector3 p0 = this.transform.position;
            Vector3 p1 = this.transform.position + this.transform.forward;

            // Rays are cast horizontally at height 1, whatever the hunter's own height.
            p0.y = p1.y = 1;

            Ray ray = new Ray(p0, p1 - p0);
            this.targetObj = RayCastEnemy(ray, this.radiusRange);
        }
        else
        {
            // Fan mode spreads 24 rays evenly from -angle/2 to +angle/2; with angleRange 60, ray 0
            // is at -30 degrees, ray 23 at +30, about 2.6 degrees apart, and the first ray that
            // hits stops the search.
            int rayCount = 24;
            for (int i = 0; i < rayCount; i++)
            {
                float t = i / (float)(rayCount - 1);

                Vector3 p0 = this.transform.position;
                Vector3 p1 = this.transform.position + Quaternion.Euler(0, this.angleRange * (t - 0.5f), 0) * this.transform.forward;
                p0.y = p1.y = 1;

                Ray ray = new Ray(p0, p1 - p0);
                this.targetObj = RayCastEnemy(ray, this.radiusRange);
                if (this.targetObj)
                    break;
            }
        }
    }

    GameObject RayCastEnemy(Ray ray, float radius)
    {
        // Trimmed by 0.5, matching the length OnDrawGizmos draws.
        radius = radius - 0.5f;

        // RaycastAll does not sort its hits by distance, so the first matching hit in the array is
        // returned, not necessarily the nearest.
        RaycastHit[] hits = Physics.RaycastAll(ray, radius, LayerMask.GetMask(new string[] { "Default" }));
        foreach (RaycastHit hit in hits)
        {
            Collider collider = hit.collider;

            // Colliders without an attached rigidbody are skipped; the tag is read from the
            // rigidbody, but the collider's own object is returned.
            Rigidbody rigid = collider.attachedRigidbody;
            if (rigid)
            {
                if (rigid.CompareTag("Rescuer"))
                {
                    return collider.gameObject;
                }

                if (rigid.CompareTag("Beast"))
                {
                    Beast beast = collider.gameObject.GetComponent<Beast>();
                    return collider.gameObject;
                }
            }
        }

        return null;
    }

    void RefreshRotate()
    {
        // Cumulative phase ends: intervals 2, 1, 2, 1 give t0=2, t1=3, t2=5, t3=6, so yaw is the
        // origin for 0–2 s, rotation1 for 2–3, rotation2 for 3–5, rotation3 for 5–6, and then the
        // cycle repeats.
        float t0 = data.rotateInterval0;
        float t1 = t0 + data.rotateInterval1;
        float t2 = t1 + data.rotateInterval2;
        float t3 = t2 + data.rotateInterval3;

        // With all four intervals zero the hunter never turns.
        if (t3 > 0)
        {
            float last_rotateTick = rotateTick;
            rotateTick += Time.deltaTime;

            float newY;
            // The phase is picked from the tick before this frame's increment.
            if (last_rotateTick < t0)
            {
                newY = originRot.eulerAngles.y;
            }
            else if (last_rotateTick < t1)
            {
                newY = data.rotation1;
            }
            else if (last_rotateTick < t2)
            {
                newY = data.rotation2;
            }
            else if (last_rotateTick < t3)
            {
                newY = data.rotation3;
            }
            else
            {
                newY = originRot.eulerAngles.y;
            }

            float y = transform.eulerAngles.y;
            // Eases yaw toward the phase target by 5×deltaTime of the remaining gap, about 8% per
            // frame at 60 fps; LerpAngle takes the short way across 0/360.
            y = Mathf.LerpAngle(y, newY, 5 * Time.deltaTime);
            transform.localRotation = Quaternion.Euler(0, y, 0);

            // Crossing a phase boundary plays the 0.45 s rotate animation; the else-if chain
            // allows at most one per frame.
            if (last_rotateTick < t0 && rotateTick >= t0)
            {
                StartCoroutine(PlayRotateAnim());
            }
            else if (last_rotateTick < t1 && rotateTick >= t1)
            {
                StartCoroutine(PlayRotateAnim());
            }
            else if (last_rotateTick < t2 && rotateTick >= t2)
            {
                StartCoroutine(PlayRotateAnim());
            }
            else if (rotateTick >= t3)
            {
                StartCoroutine(PlayRotateAnim());
                // Subtracting t3 rather than zeroing keeps the overshoot: with t3=6, a tick of
                // 6.02 becomes 0.02.
                rotateTick -= t3;
            }
        }
    }

    IEnumerator PlayRotateAnim()
    {
        anim.SetBool("isRotate", true);
        yield return new WaitForSeconds(0.45f);
        anim.SetBool("isRotate", false);
    }

    IEnumerator Shoot(bool throwOut = true)
    {
        // The spear is marked dangerous as soon as the shot begins, even when it will not be
        // thrown.
        spear.isDanger = true;

        state = State.shooting;

        anim.SetBool("isShoot", true);

        // The spear leaves 0.05 s after the shoot animation starts.
        yield return new WaitForSeconds(0.05f);

        if (G.level.state == LevelState.rescue)
        {
            state = State.shooted;
            if (throwOut)
                spear.Fly();
        }
        else
        {
            state = State.shooted;
            if (throwOut)
                spear.Fly();
        }

        this.attackRange.gameObject.SetActive(false);
    }

    private void OnCollisionEnter(Collision collision)
    {
        // Collisions are ignored once dead, during the level's delayed start, and outside rescue
        // state.
        if (this.isDead)
            return;

        if (G.level.delayStart)
            return;

        if (G.level.state != LevelState.rescue)
            return;

        GameObject hitObj = collision.gameObject;

        //特殊的碰撞：猎人撞猛兽，就死了
        if (hitObj.CompareTag("Beast"))
        {
            Beast beast = hitObj.GetComponent<Beast>();
            // Only a beast that is neither fighting nor dead bites, and the bite kills the hunter.
            if (beast.state != Beast.State.fight && beast.state != Beast.State.dead)
            {
                beast.Bite();

                //显示
                GameObject hurtSmoke = Instantiate(G.prefab.biteSmoke);
                hurtSmoke.transform.SetParent(G.level.trapParent);
                // Smoke appears halfway between hunter and beast.
                hurtSmoke.transform.position = (transform.position + beast.transform.position) / 2;

                Dead();

                //物理效果
                Vector3 dir = transform.position - beast.transform.position;
                // A horizontal push away from the beast gives about 2 units sideways and 8 up;
                // applied at the beast's position, off the hunter's centre, it also adds spin.
                dir = (dir.normalized * 0.2f + Vector3.up * 0.8f) * 10;  //微笑的方向偏离，导致小人旋转
                rigid.AddForceAtPosition(dir, beast.transform.position, ForceMode.Impulse);
            }
        }

        if(hitObj.CompareTag("Rescuer"))
        {
            // The first touching rescuer becomes the target only if none was found yet; Update
            // then shoots, and within 1 unit the spear is not thrown.
            if(!hasCollideRescuer &&!targetObj)
            {
                hasCollideRescuer = true;

                targetObj = hitObj;
            }
        }
    }

    public void Dead()
    {
        // Repeated calls have no effect once dead.
        if (isDead)
            return;

        this.state = State.dead;

        // Stops a pending Shoot from throwing after death and stops any rotate animation.
        StopAllCoroutines();
        anim.SetBool("isRotate", false);

        //受击倒地
        rigid.constraints = RigidbodyConstraints.None;
        spear.OnHit(null);

        anim.SetBool("isDead", true);

        StartCoroutine(_Dead());

        //攻击范围
        this.attackRange.gameObject.SetActive(false);

        // Tutorial prompts are shown on death, and the last one depends on the tutorial step.
        G.ui.tutorUI.ShowByAnimIdx(26, 27);
        G.ui.tutorUI.ShowByAnimIdx(58, 59);
        G.ui.tutorUI.ShowByAnimIdx(61, 62);
        G.ui.tutorUI.ShowByAnimIdx(91, 92);

        if (G.ui.tutorUI.step == 2)
        {
            G.ui.tutorUI.ShowByAnimIdx(81, 83);
        }

        if (G.ui.tutorUI.step == 1)
        {
            G.ui.tutorUI.ShowByAnimIdx(81, 82);
        }
    }

    IEnumerator _Dead()
    {
        // After 1 s the model shrinks to zero over 0.2 s; Restart restores its scale.
        yield return new WaitForSeconds(1);

        yield return model.transform.DOScale(Vector3.zero, 0.2f).WaitForCompletion();
    }

    private void OnDrawGizmos()
    {
        // Draws the same rays CheckTarget casts, with the same 0.5 trim and height 1.
        float maxDis = this.radiusRange - 0.5f;
        if (Mathf.Approximately(this.angleRange, 0))
        {
            Vector3 p0 = this.transform.position;
            Vector3 p1 = this.transform.position + this.transform.forward * maxDis;

            p0.y = p1.y = 1;

            Gizmos.DrawLine(p0, p1);
        }
        else
        {
            int rayCount = 24;
            for (int i = 0; i < rayCount; i++)
            {
                float t = i / (float)(rayCount - 1);

                Vector3 p0 = this.transform.position;
                Vector3 p1 = this.transform.position + Quaternion.Euler(0, this.angleRange * (t - 0.5f), 0) * this.transform.forward * maxDis;
                p0.y = p1.y = 1;

                Gizmos.DrawLine(p0, p1);
            }
        }
    }

    #region STATE
    /// <summary>
    /// Moves idle → shooting when Shoot starts → shooted 0.05 s later; Dead sets dead, and Restart
    /// returns to idle.
    /// </summary>
    public enum State
    {
        idle,
        shooting,
        shooted,
        dead,
    } 
    #endregion

    public float angleRange;

    public float radiusRange;

    /// <summary>
    /// Scan-range indicator shaped by SetData, hidden after a shot or death and shown again by
    /// Restart.
    /// </summary>
    public AttackRange attackRange;
}
