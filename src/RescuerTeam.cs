/*
 * Drives the two rescuers every frame. rescuer0 leads and is placed at positions read from G.nav.
 * rescuer1 is placed at G.nav's recorder position and turned to face the leader. In the rescue or
 * none state, the leader follows either the shortest route to the goal G.nav has found or the
 * finger-drawn path, and reports arrivals through OnReachGoal. In the back state it heads for
 * goals counted from the far end of G.goals. Once a mermaid is assigned, path following stops;
 * after _SawMermaid's half-second charm, both rescuers walk toward her and die if they leave the
 * floor.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class RescuerTeam : MonoBehaviour
{
    public Rescuer rescuer0;
    public Rescuer rescuer1;
    public float moveSpeed = 10;
    public float backSpeed;

    /// <summary>
    /// Starts at int.MaxValue so the first goal index reported always passes the `i &lt;
    /// reachGoalIdx` test; afterwards only lower indices pass.
    /// </summary>
    [System.NonSerialized] public int reachGoalIdx;

    public Cave cave;
    public Raft raft;
    [System.NonSerialized] public bool isCharmed;
    [System.NonSerialized] public Mermaid mermaid;

    public float animWalkSpeed;

    void Awake()
    {
        // Takes the pair from G.level and gives each a back-reference to this team.
        rescuer0 = G.level.rescuer0;
        rescuer1 = G.level.rescuer1;
        rescuer0.team = this;
        rescuer1.team = this;
    }

    void Start()
    {
        reachGoalIdx = int.MaxValue;    
    }

    public void SetSkin(int skinIdx)
    {
        rescuer0.SetSkin(skinIdx);
        rescuer1.SetSkin(skinIdx);
    }

    public void Restart()
    {
        reachGoalIdx = int.MaxValue;
        isCharmed = false;
        mermaid = null;
        rescuer0.Restart();
        rescuer1.Restart();
        // Cancels a _SawMermaid or _DelayOnReachGoal that is still waiting, so a charm or a
        // pick-up started before the restart cannot land after it.
        StopAllCoroutines();
        SetMoveAnimSpeed(0);
    }

    void Update()
    {
        RefreshMove();
    }

    /// <summary>
    /// Reused buffer for the overlap test; only whether the count is above zero matters.
    /// </summary>
    Collider[] floorColliders = new Collider[10];
    bool IsOnFloor(Vector3 pos)
    {
        // Samples a sphere of radius 1 centred 0.2 below the position against the "Floor" layer;
        // any overlap counts as standing on floor.
        pos.y -= 0.2f;
        string[] names = {"Floor"};
        int mask = LayerMask.GetMask(names);
        int cnt = Physics.OverlapSphereNonAlloc(pos, 1, floorColliders, mask);
        return cnt > 0;
    }

    void RefreshSawMermaid()
    {
        // Returns early when the leader is dead or a mermaid is already set, so a charm starts at
        // most once until Restart clears the mermaid.
        if (rescuer0.isDead)
            return;
        if (mermaid)
            return;

        var traps = G.level.traps;

        foreach(var comp in traps)
        {
            var m = comp as Mermaid;
            if(m)
            {
                var dis = m.transform.position - rescuer0.transform.position;
                // Squared distance 64 means within 8 units; the first Mermaid in the trap list
                // that is also within 30 degrees of the leader's facing is taken.
                if(dis.sqrMagnitude < 64)
                {
                    var angle = Vector3.Angle(rescuer0.transform.forward, m.transform.position - rescuer0.transform.position);
                    if(angle < 30)
                    {
                        mermaid = m;
                        StartCoroutine(_SawMermaid());
                        return;
                    }
                }
            }
        }
        
    }

    /// <summary>
    /// Assigns the mermaid directly and starts the charm; unlike RefreshSawMermaid it checks
    /// neither distance, angle nor an existing mermaid.
    /// </summary>
    public void OnSawMermaid(Mermaid mermaid)
    {
        this.mermaid = mermaid;
        StartCoroutine(_SawMermaid());
    }

    /// <summary>
    /// Stops the walk animation, turns the leader toward the mermaid over 0.2 s, makes her sing and
    /// shows the charm markers for 0.5 s. Only then is isCharmed set. Until that point RefreshMove
    /// leaves both rescuers standing, because a mermaid is set but the charm flag is still false.
    /// </summary>
    IEnumerator _SawMermaid()
    {
        SetMoveAnimSpeed(0);
        yield return rescuer0.transform.DOLookAt(mermaid.transform.position, 0.2f).WaitForCompletion();
        mermaid.Sing();
        rescuer0.charm.SetActive(true);
        rescuer1.charm.SetActive(true);
        yield return new WaitForSeconds(0.5f);
        rescuer0.charm.SetActive(false);
        rescuer1.charm.SetActive(false);
        isCharmed = true;
        SetMoveAnimSpeed(0.5f);
    }

    void RefreshMove()
    {
        if (G.level.delayStart)
            return;

        if (G.level.state == LevelState.rescue || G.level.state == LevelState.none)
        {
            // While a mermaid is set, all path following below is skipped; movement resumes only
            // through the charmed walk.
            if(mermaid)
            {
                if(isCharmed)
                {
                    if (!rescuer0.isDead)
                    {
                        var pos = rescuer0.transform.position;
                        // Charmed rescuers walk straight at the mermaid at half moveSpeed; with
                        // moveSpeed 10, that is 5 units per second.
                        pos = Vector3.MoveTowards(pos, mermaid.transform.position, moveSpeed * 0.5f * Time.deltaTime);
                        rescuer0.transform.position = pos;
                        if (!IsOnFloor(pos))
                        {
                            // The leader's death alone does not end the game; only rescuer1
                            // leaving the floor calls GameLose and stops this frame's update.
                            rescuer0.Dead(0.5f);
                        }
                    }
                    if (!rescuer1.isDead)
                    {
                        var pos = rescuer1.transform.position;
                        pos = Vector3.MoveTowards(pos, mermaid.transform.position, moveSpeed * 0.5f * Time.deltaTime);
                        rescuer1.transform.position = pos;
                        if (!IsOnFloor(pos))
                        {
                            rescuer1.Dead(0.5f);
                            G.level.GameLose(false);
                            return;
                        }
                    }
                }
            }
            else
            {
                // A sailing raft holds the team still with the walk animation off.
                if (raft && raft.isSailing)
                {
                    SetMoveAnimSpeed(0);
                    return;
                }
                if (!rescuer0.isDead)
                {
                    if (G.nav.mode == NavModule.Mode.shortest)
                    {
                        // A negative findGoalIdx means no goal was found, and the leader stays
                        // where it is.
                        if (G.nav.findGoalIdx >= 0)
                        {
                            var goal = G.goals[G.nav.findGoalIdx];
                            Vector3 dir = goal.pos - rescuer0.transform.position;
                            // 0.04 is 0.2 squared: the leader is driven by G.nav until it is
                            // within 0.2 units of the goal.
                            if (dir.sqrMagnitude > 0.04f)
                            {
                                G.nav.GetPos(out var pos, out var lookpos, G.nav.mode);
                                rescuer0.transform.position = pos;
                                rescuer0.transform.LookAt(lookpos);
                                SetMoveAnimSpeed(1);
                            }
                            else
                            {
                                SetMoveAnimSpeed(0);
                                // Called every frame the leader stands at the goal; OnReachGoal's
                                // index guard keeps the repeat calls from doing anything.
                                OnReachGoal(G.nav.findGoalIdx);
                            }
                        }
                    }
                    else
                    {
                        G.nav.GetPos(out var pos, out var lookpos, G.nav.mode);
                        rescuer0.transform.position = pos;
                        rescuer0.transform.LookAt(lookpos);

                        // In finger mode, goal 0 is reported once the path reached a goal and the
                        // moved distance is within 0.2 of the drawn length. Otherwise the walk
                        // animation plays only in frames where moveDis changed.
                        if(G.nav.hasFollowFingerFindGoal 
                            && G.nav.moveDis >= G.nav.pathDrawer.totalLen - 0.2f)
                        {
                            SetMoveAnimSpeed(0);
                            OnReachGoal(0);
                        }
                        else if(G.nav.lastMoveDis != G.nav.moveDis)
                        {
                            SetMoveAnimSpeed(1);
                        }
                        else
                        {
                            SetMoveAnimSpeed(0);
                        }
                    }
                }
                if (!rescuer1.isDead)
                {
                    var recorderPos = G.nav.GetRecorderPos();
                    // A zero vector from the recorder is treated as "nothing recorded", leaving
                    // rescuer1 where it is.
                    if (recorderPos != Vector3.zero)
                    {
                        rescuer1.transform.position = recorderPos;
                        rescuer1.transform.LookAt(rescuer0.transform.position);
                    }
                }
            }
        }
        else if (G.level.state == LevelState.back)
        {
            if (raft && raft.isSailing)
            {
                SetMoveAnimSpeed(0);
                return;
            }
            if (!rescuer0.isDead)
            {
                {
                    Vector3 findPos;
                    {
                        int idx = G.nav.findGoalIdx;
                        // Goals are mirrored for the return trip: with 3 goals and findGoalIdx 0,
                        // the target is G.goals[2].
                        findPos = G.goals[G.goals.Length - idx - 1].pos;
                    }

                    Vector3 dir = findPos - rescuer0.transform.position;
                    if (dir.sqrMagnitude > 0.04f)
                    {
                        // Always uses shortest mode here, whatever G.nav.mode is, and plays the
                        // walk animation at speed 2.
                        G.nav.GetPos(out var pos, out var lookpos, NavModule.Mode.shortest);
                        rescuer0.transform.position = pos;
                        rescuer0.transform.LookAt(lookpos);
                        SetMoveAnimSpeed(2);
                    }
                    else
                    {
                        SetMoveAnimSpeed(0);
                        OnReachGoalBack(G.nav.findGoalIdx);
                    }
                }
            }
            if (!rescuer1.isDead)
            {
                var recorderPos = G.nav.GetRecorderPos();
                if (recorderPos != Vector3.zero)
                {
                    rescuer1.transform.position = recorderPos;
                    rescuer1.transform.LookAt(rescuer0.transform.position);
                }
            }
        }
    }

    /// <summary>
    /// animWalkSpeed is stored even when both rescuers are dead; only living rescuers' animators
    /// are updated.
    /// </summary>
    void SetMoveAnimSpeed(float speed)
    {
        animWalkSpeed = speed;
        if (!rescuer0.isDead)
        {
            rescuer0.SetMoveAnimSpeed(speed);
        }
        if (!rescuer1.isDead)
        {
            rescuer1.SetMoveAnimSpeed(speed);
        }
    }

    /// <summary>
    /// Forwards only indices lower than any recorded so far. Index 0 also schedules PickUpSufferer
    /// 0.4 s later; the guard lets 0 through at most once until reachGoalIdx is reset.
    /// </summary>
    void OnReachGoal(int i)
    {
        if (i < reachGoalIdx)
        {
            reachGoalIdx = i;
            G.nav.OnReachGoal(i);
            if (i == 0)
            {
                StartCoroutine(_DelayOnReachGoal(i));
            }
        }
    }

    IEnumerator _DelayOnReachGoal(int i)
    {
        yield return new WaitForSeconds(0.4f);
        G.level.PickUpSufferer();
    }

    /// <summary>
    /// Shares reachGoalIdx with OnReachGoal, so an index passes only if it is lower than every
    /// index either method has recorded so far.
    /// </summary>
    void OnReachGoalBack(int i)
    {
        if (i < reachGoalIdx)
        {
            reachGoalIdx = i;
            G.nav.OnReachGoalBack(i);
        }
    }

    public void CheckSwirl()
    {
        // The game is lost only when both rescuers are in the same non-null swirl. Their colliders
        // and the stretcher's become triggers, and the three rigidbodies are handed to that swirl.
        if (rescuer0.swirl != null && rescuer0.swirl == rescuer1.swirl)
        {
            G.level.GameLose(true);
            var sw = rescuer0.swirl;

            rescuer0.coll.isTrigger = true;
            rescuer1.coll.isTrigger = true;
            G.level.stretcher.coll.isTrigger = true;

            {
                Rigidbody[] rigids = new Rigidbody[] { rescuer0.rigid, rescuer1.rigid, G.level.stretcher.rigid };
                sw.Active(rigids);
            }
        }
    }
}
