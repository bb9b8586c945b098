/*
 * Drives one of the two characters that carry the stretcher; isLeader tells the leader from the
 * follower. Awake caches components and the starting pose. Start binds the character's pair of
 * stretcher handles, links a follower to its leader and applies the recorded skin. Each LateUpdate
 * then bends the arm bones toward those handles. During the rescue state, collision and trigger
 * callbacks kill the character on hazards: they call Dead and GameLose and throw the body with a
 * physics push. The leader also records which cave or raft the team is standing in. Restart
 * freezes the body and puts it back at its origin.
 */
using UnityEngine;

/// <summary>
/// Transforms of one character model that RefreshBonePos aims at the stretcher; spin gives
/// GetSpinPos its point.
/// </summary>
[System.Serializable]
public class Bones
{
    public Transform spin;
    public Transform upperArmL;
    public Transform lowerArmL;
    public Transform upperArmR;
    public Transform lowerArmR;
}


public class Rescuer : MonoBehaviour
{
    public bool isLeader;
    /// <summary>
    /// Set only on the follower, in Start; a dead follower drives this leader's animation instead
    /// of its own.
    /// </summary>
    private Rescuer leader;

    private Animator anim;
    /// <summary>
    /// Captured in Awake; Restart teleports back to this pose.
    /// </summary>
    internal Vector3 originPos;
    internal Quaternion originRot;
    internal bool isDead;
    internal Collider coll;
    internal Rigidbody rigid;

    public Bones bones0;
    public Bones bones1;
    public GameObject model0;
    public GameObject model1;

    /// <summary>
    /// Chosen by SetSkin, which Start calls, and read every LateUpdate by RefreshBonePos.
    /// </summary>
    private Bones currBone;
    internal Transform stretcherL;
    internal Transform stretcherR;

    public GameObject exclamation;
    public GameObject charm;
    public GameObject blood;

    public RescuerTeam team;

    internal Swirl swirl;

    private void Awake()
    {
        anim = GetComponentInChildren<Animator>();
        rigid = GetComponent<Rigidbody>();
        coll = GetComponent<Collider>();
        originPos = transform.position;
        originRot = transform.rotation;

        exclamation.SetActive(false);
        charm.SetActive(false);
        blood.SetActive(false);
    }

    /// <summary>
    /// The list index is the skin index, so only list[skinIdx] stays active and null entries are
    /// skipped. modelIdx becomes 1 only for skinIdx 1 and stays 0 otherwise, including any index
    /// above 3. For example, skinIdx 1 shows the model1 child and uses bones1, while skinIdx 4
    /// shows the fifth model0 child with bones0. skinIdx 9 hits the null entry and hides every
    /// listed child.
    /// </summary>
    public void SetSkin(int skinIdx)
    {
        int modelIdx = 0;
        var list = new GameObject[]
        {
            model0.transform.Find("CH_FireFighter").gameObject,
            model1.transform.Find("MS_FemaleMedic").gameObject,
            model0.transform.Find("CH_Policeman").gameObject,
            model0.transform.Find("CH_StreetMan").gameObject,
            model0.transform.Find("CH_Prostitute").gameObject,
            model0.transform.Find("CH_RiotCop").gameObject,
            model0.transform.Find("CH_Pimp").gameObject,
            model0.transform.Find("CH_Robber").gameObject,
            model0.transform.Find("CH_Woman").gameObject,
            null,
        };

        switch (skinIdx)
        {
            case 0: modelIdx = 0; break;
            case 1: modelIdx = 1; break;
            case 2: modelIdx = 0; break;
            case 3: modelIdx = 0; break;
        }

        for (int i = 0; i < list.Length; ++i)
        {
            if (list[i] == null)
                continue;

            list[i].SetActive(i == skinIdx);
        }

        // Both are switched off before one is switched on, and modelIdx is only 0 or 1, so exactly
        // one model ends up active.
        model0.SetActive(false);
        model1.SetActive(false);

        model0.SetActive(modelIdx == 0);
        model1.SetActive(modelIdx == 1);

        // The animator is swapped along with the bones so later SetFloat and speed calls reach the
        // visible model.
        if (modelIdx == 0)
        {
            currBone = bones0;
            anim = model0.GetComponent<Animator>();
        }
        if (modelIdx == 1)
        {
            currBone = bones1;
            anim = model1.GetComponent<Animator>();
        }      
    }

    public void SetData(EntityData data)
    {
        transform.localScale = Vector3.one * data.scale;
        // Only the leader takes its restart rotation from the data; the follower keeps the
        // rotation it had at Awake.
        if (isLeader)
            originRot = Quaternion.Euler(0, data.rotation, 0);
    }

    private void Start()
    {
        ApplyStretcher(G.level.stretcher);
        if (!isLeader)
            leader = G.level.rescuer0;
        SetSkin(G.record.rescuerSkin);
    }

    /// <summary>
    /// The leader grips handle01 with its left arm and handle00 with its right; the follower uses
    /// handle11 and handle10.
    /// </summary>
    private void ApplyStretcher(Stretcher stretcher)
    {
        if (isLeader)
        {
            stretcherL = stretcher.handle01;
            stretcherR = stretcher.handle00;
        }
        else
        {
            stretcherL = stretcher.handle11;
            stretcherR = stretcher.handle10;
        }
    }

    /// <summary>
    /// Freezing every constraint keeps the body still until Dead releases it. StopAllCoroutines and
    /// the teleport to the origin pose follow, and 0.2 s later DelayFindPath clears any velocity
    /// left over.
    /// </summary>
    public void Restart()
    {
        rigid.constraints = RigidbodyConstraints.FreezeAll;
        coll.isTrigger = false;
        swirl = null;

        isDead = false;
        Invoke("DelayFindPath", 0.2f);

        StopAllCoroutines();

        exclamation.SetActive(false);
        charm.SetActive(false);
        blood.SetActive(false);

        transform.position = originPos;
        transform.rotation = originRot;

        SetSkin(G.record.rescuerSkin);
    }

    /// <summary>
    /// Zeroes linear and angular velocity; the rigidbody check lets it run harmlessly if the body
    /// is gone.
    /// </summary>
    private void DelayFindPath()
    {
        if (rigid)
        {
            rigid.velocity = Vector3.zero;
            rigid.angularVelocity = Vector3.zero;
        }
    }

    private void Update()
    {
        // Written every frame, so the head pose holds at 0.6 whatever the animation does.
        anim.SetFloat("Head_Vertical_f", 0.6f);
    }

    /// <summary>
    /// Falls back to the root position when no skin has been applied or the model has no spin bone.
    /// </summary>
    public Vector3 GetSpinPos()
    {
        if (currBone != null && currBone.spin)
            return currBone.spin.transform.position;
        return transform.position;
    }

    /// <summary>
    /// Unity evaluates the Animator before LateUpdate, so the arm aiming here overrides the
    /// animated arm pose each frame.
    /// </summary>
    private void LateUpdate()
    {
        RefreshBonePos();
    }

    /// <summary>
    /// Each arm bone is aimed at its handle with LookAt and then given a fixed local offset. The
    /// right arm's offset is rolled a further 180 degrees about Z compared with the left. Once
    /// dead, the arms stop tracking and keep their animated pose.
    /// </summary>
    private void RefreshBonePos()
    {
        if (isDead)
            return;

        Transform bone;

        Transform target = stretcherL;
        bone = currBone.upperArmL;
        if (bone && target)
        {
            bone.LookAt(target.transform.position);
            bone.localRotation *= Quaternion.Euler(180, -90, 0);
        }
        bone = currBone.lowerArmL;
        if (bone && target)
        {
            bone.LookAt(target.transform.position);
            bone.localRotation *= Quaternion.Euler(180, -90, 0);
        }

        target = stretcherR;
        bone = currBone.upperArmR;
        if (bone && target)
        {
            bone.LookAt(target.transform.position);
            bone.localRotation *= Quaternion.Euler(180, -90, 180);
        }
        bone = currBone.lowerArmR;
        if (bone && target)
        {
            bone.LookAt(target.transform.position);
            bone.localRotation *= Quaternion.Euler(180, -90, 180);
        }
    }

    /// <summary>
    /// Below 0.1 the character idles at normal playback; otherwise it walks, and playback scales
    /// with speed only above 1. So 0.05 idles, 0.5 walks at speed 1, and 2.5 walks at anim.speed
    /// 2.5.
    /// </summary>
    public void SetMoveAnimSpeed(float speed)
    {
        if (speed < 0.1f)
        {
            anim.SetFloat("Speed_f", 0);
            anim.speed = 1;
        }
        else
        {
            anim.SetFloat("Speed_f", 1);
            if (speed > 1)
                anim.speed = speed;
            else
                anim.speed = 1f;
        }
    }

    /// <summary>
    /// A follower sets the leader's animation rather than its own. Releasing all constraints lets
    /// the death pushes and blasts move the body.
    /// </summary>
    public void Dead(float finalWalkSpeed = 0.5f)
    {
        isDead = true;
        if (isLeader)
            SetMoveAnimSpeed(finalWalkSpeed);
        else
            leader.SetMoveAnimSpeed(finalWalkSpeed);
        rigid.constraints = RigidbodyConstraints.None;
    }

    /// <summary>
    /// Ignored once dead or while delayStart is set, and hazards kill only in the rescue state. A
    /// GameObject has one tag, so at most one branch below runs per contact. Each branch calls
    /// Dead, then GameLose, then adds a velocity change that throws the body.
    /// </summary>
    private void OnCollisionEnter(Collision collision)
    {
        if (isDead)
            return;

        if (G.level.delayStart)
            return;

        if (G.level.state == LevelState.rescue)
        {
            var go = collision.gameObject;

            if (go.CompareTag("FireRock"))
            {
                Dead(0.5f);
                G.level.GameLose(true);
                var pushDir = transform.position - go.transform.position;
                // Mostly sideways away from the rock: a unit away direction of (1,0,0) gives a
                // push of (7,3,0).
                pushDir = (pushDir.normalized * 0.7f + Vector3.up * 0.3f) * 10;
                var pos = go.transform.position;
                // The push is applied at the rock's position lifted to the rescuer's height.
                pos.y = transform.position.y;
                rigid.AddForceAtPosition(pushDir, pos, ForceMode.VelocityChange);
            }

            if (go.CompareTag("Beast"))
            {
                var beast = go.GetComponent<Beast>();
                // Only an idle or running beast bites; beasts in other states are harmless on
                // contact.
                if (beast.state == Beast.State.idle || beast.state == Beast.State.run)
                {
                    beast.Bite();
                    var fx = Instantiate(G.prefab.biteSmoke);
                    fx.transform.SetParent(G.level.trapParent);
                    fx.transform.position = (transform.position + beast.transform.position) / 2;
                    Dead(0.5f);
                    G.level.GameLose(true);
                    var pushDir = transform.position - beast.transform.position;
                    // Mostly upward: a unit away direction of (1,0,0) gives (2,8,0); the same mix
                    // is used for the shark, monkey, spear, fighting and tentacle cases.
                    pushDir = (pushDir.normalized * 0.2f + Vector3.up * 0.8f) * 10;
                    rigid.AddForceAtPosition(pushDir, beast.transform.position, ForceMode.VelocityChange);
                }
            }

            if (go.CompareTag("Shark"))
            {
                var shark = go.GetComponent<Shark>();
                if (shark.isDanger)
                {
                    var fx = Instantiate(G.prefab.biteSmoke);
                    fx.transform.SetParent(G.level.trapParent);
                    fx.transform.position = (transform.position + shark.transform.position) / 2;
                    Dead(0.5f);
                    G.level.GameLose(true);
                    var pushDir = transform.position - shark.transform.position;
                    pushDir = (pushDir.normalized * 0.2f + Vector3.up * 0.8f) * 10;
                    rigid.AddForceAtPosition(pushDir, shark.transform.position, ForceMode.VelocityChange);
                }
            }

            if (go.CompareTag("Monkey"))
            {
                var fx = Instantiate(G.prefab.biteSmoke);
                fx.transform.SetParent(G.level.trapParent);
                fx.transform.position = (transform.position + go.transform.position) / 2;
                Dead(0.5f);
                G.level.GameLose(true);
                var pushDir = transform.position - go.transform.position;
                pushDir = (pushDir.normalized * 0.2f + Vector3.up * 0.8f) * 10;
                rigid.AddForceAtPosition(pushDir, go.transform.position, ForceMode.VelocityChange);
            }

            if (go.CompareTag("MonkeyStone"))
            {
                go.GetComponent<MonkeyStone>().OnHit();
                var fx = Instantiate(G.prefab.biteSmoke);
                fx.transform.SetParent(G.level.trapParent);
                fx.transform.position = (transform.position + go.transform.position) / 2;
                Dead(0.5f);
                G.level.GameLose(true);
                var pushDir = transform.position - go.transform.position;
                // Half strength: a unit away direction of (1,0,0) gives (1,4,0).
                pushDir = (pushDir.normalized * 0.2f + Vector3.up * 0.8f) * 5;
                rigid.AddForceAtPosition(pushDir, go.transform.position, ForceMode.VelocityChange);
            }
        }
    }

    /// <summary>
    /// Checked on every frame of contact, so a spear that turns dangerous while already touching
    /// still kills. Outside the rescue state a dangerous spear only gets OnHit, with no death.
    /// </summary>
    private void OnCollisionStay(Collision collision)
    {
        if (isDead)
            return;

        if (G.level.delayStart)
            return;

        if (G.level.state == LevelState.rescue)
        {
            var go = collision.gameObject;
            if (go.CompareTag("Spear"))
            {
                var spear = go.GetComponent<Spear>();
                if (spear.isDanger)
                {
                    spear.OnHit(this);
                    Dead(0.5f);
                    G.level.GameLose(true);
                    var fx = Instantiate(G.prefab.biteSmoke);
                    fx.transform.SetParent(G.level.trapParent);
                    fx.transform.position = (transform.position + spear.transform.position) / 2;
                    var pushDir = transform.position - spear.transform.position;
                    pushDir = (pushDir.normalized * 0.2f + Vector3.up * 0.8f) * 10;
                    rigid.AddForceAtPosition(pushDir, spear.transform.position, ForceMode.VelocityChange);
                }
            }
        }
        else
        {
            var go = collision.gameObject;
            if (go.CompareTag("Spear"))
            {
                var spear = go.GetComponent<Spear>();
                if (spear.isDanger)
                {
                    spear.OnHit(this);
                }
            }
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (G.level.delayStart)
            return;

        if (isDead)
            return;

        var go = other.gameObject;

        // Cave and raft registration is leader-only and happens in any level state; every hazard
        // below needs the rescue state.
        if (isLeader)
        {
            if (go.CompareTag("Cave"))
            {
                team.cave = go.GetComponent<Cave>();
            }

            if (go.CompareTag("Raft"))
            {
                team.raft = go.GetComponent<Raft>();
            }
        }

        if (G.level.state == LevelState.rescue)
        {
            if (go.CompareTag("Tornado"))
            {
                var tornado = go.GetComponent<Tornado>();
                if (tornado.isDanger)
                {
                    // Hands the tornado both rescuers and the stretcher so it acts on the whole
                    // group.
                    tornado.Active(new Rigidbody[] { G.level.rescuer0.rigid, G.level.rescuer1.rigid, G.level.stretcher.rigid });
                    Dead(0.5f);
                    G.level.GameLose(true);
                }
            }

            if (go.CompareTag("Fighting"))
            {
                Dead(0.5f);
                G.level.GameLose(true);
                var pushDir = transform.position - go.transform.position;
                pushDir = (pushDir.normalized * 0.2f + Vector3.up * 0.8f) * 10;
                rigid.AddForceAtPosition(pushDir, go.transform.position, ForceMode.VelocityChange);
            }

            if (go.CompareTag("Steam"))
            {
                var hole = go.GetComponent<SteamHole>();
                if (hole)
                    hole.Explode();
                // GameLose calls Dead on both rescuers, which frees them for the blast below.
                G.level.GameLose(true);
                AddDeadForce(Vector3.up * 500, hole.transform.position, 3);
            }

            if (go.CompareTag("Fruit"))
            {
                var fruit = go.GetComponent<Fruit>();
                if (fruit)
                {
                    // The tutorial hints show only when the stretcher was carrying nothing; the
                    // fruit then replaces whatever was carried.
                    if (!G.level.stretcher.carriedObj)
                    {
                        G.ui.tutorUI.ShowByAnimIdx(53, 54);
                        G.ui.tutorUI.ShowByAnimIdx(118, 119);
                        G.ui.tutorUI.ShowByAnimIdx(127, 128);
                    }
                    G.level.stretcher.carriedObj = fruit.gameObject;
                }
            }

            if (go.CompareTag("Star"))
            {
                var star = go.GetComponent<Star>();
                if (star && !star.isDead)
                {
                    star.Trigger();
                }
            }

            if (go.CompareTag("TakoHand"))
            {
                var tako = go.GetComponentInParent<Tako>();
                if (tako)
                {
                    var fx = Instantiate(G.prefab.biteSmoke);
                    fx.transform.SetParent(G.level.trapParent);
                    fx.transform.position = (transform.position + go.transform.position) / 2;
                    Dead(0.5f);
                    G.level.GameLose(true);
                    var pushDir = transform.position - tako.transform.position;
                    pushDir = (pushDir.normalized * 0.7f + Vector3.up * 0.3f) * 10;
                    rigid.AddForceAtPosition(pushDir, tako.transform.position, ForceMode.VelocityChange);
                }
            }

            if (go.CompareTag("MermaidHeart"))
            {
                var heart = go.GetComponent<MermaidHeart>();
                // Only the first heart met counts, while the team has no mermaid yet.
                if (team.mermaid == null && heart)
                {
                    team.OnSawMermaid(heart.mermaid);
                    heart.OnHit();
                }
            }

            if (go.CompareTag("Bomb"))
            {
                var bomb = go.GetComponent<Bomb>();
                // hasExploded makes each bomb kill at most once.
                if (!bomb.hasExploded)
                {
                    bomb.Explode();
                    Dead(0.5f);
                    G.level.GameLose(true);
                    AddDeadForce(Vector3.up * 500, bomb.transform.position, 3);
                }
            }

            // The swirl is stored on this character before the team checks it.
            if (go.CompareTag("Swirl"))
            {
                this.swirl = go.GetComponent<Swirl>();
                team.CheckSwirl();
            }
        }
    }

    /// <summary>
    /// Pushes each of the three bodies within range with linear falloff. With range 3 and a 500
    /// upward force, a body 1 unit away gets about 333, and a body 3 or more units away gets
    /// nothing.
    /// </summary>
    private void AddDeadForce(Vector3 force, Vector3 pos, float range)
    {
        foreach (var t in new Rigidbody[] { G.level.rescuer0.rigid, G.level.rescuer1.rigid, G.level.stretcher.rigid })
        {
            float dist = Vector3.Distance(t.transform.position, pos);
            if (dist < range)
            {
                float factor = (1 - dist / range);
                t.AddForceAtPosition(force * factor, pos);
            }
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (G.level.delayStart)
            return;

        if (isDead)
            return;

        var go = other.gameObject;
        if (isLeader)
        {
            // Clears only when leaving the cave currently recorded, so exiting an older
            // overlapping cave keeps a newer one.
            if (go.CompareTag("Cave"))
            {
                Cave cave = go.GetComponent<Cave>();
                if (team.cave == cave)
                    team.cave = null;
            }

            if (go.CompareTag("Raft"))
            {
                Raft raft = go.GetComponent<Raft>();
                if (team.raft == raft)
                    team.raft = null;
            }
        }
    }

    /// <summary>
    /// Draws the facing as an 8-unit line at height 1 in the editor.
    /// </summary>
    public void OnDrawGizmos()
    {
        var pos = transform.position;
        pos.y = 1;
        Gizmos.DrawLine(pos, pos + transform.forward * 8);
    }
}
