/*
 * Controls one hostile creature on a level. It picks one of six skin models from trap data, and a
 * PathFinderAgent steers it toward the targets it lists. It reacts to collisions and triggers by
 * fighting, eating, biting the sufferer or dying. Update copies the agent's idle or run state into
 * its own state, but only while the beast is free to move, and RefreshAnim turns that state and
 * per-frame movement into animator flags. Within this class only Dead sets the dead state, and
 * Restart undoes what a death changed so the level can be replayed.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.AI;
using Random = UnityEngine.Random;

public class Beast : MonoBehaviour, IRestart {
    /// <summary>
    /// The beast's own state. Idle and run follow the agent; fight, eat and dead switch off path
    /// finding in Update until something else changes the state.
    /// </summary>
    public enum State {
        idle,
        run,
        fight,
        eat,
        dead
    }

    /// <summary>
    /// True from the moment Dead runs, well before the model has shrunk away.
    /// </summary>
    public bool isDead => state == State.dead;

    /// <summary>
    /// Root of the visible body. _Dead scales it to zero and Restart restores the scale saved in
    /// Awake.
    /// </summary>
    public GameObject model;
    /// <summary>
    /// Skin objects. SetData activates exactly one of the six and takes the Animator from it.
    /// </summary>
    public GameObject wolf;
    public GameObject lion;
    public GameObject bear;
    public GameObject yeti;
    public GameObject hunter;
    public GameObject croco;

    /// <summary>
    /// Spawn point: taken in Awake, overwritten by SetData, and returned to by Restart.
    /// </summary>
    internal Vector3 originPos;
    private Vector3 originModelScale;
    private RigidbodyConstraints originConstraints;
    /// <summary>
    /// Smoke object marking a fight. The tornado branch finds fight partners by comparing this
    /// reference, and OnDestroy removes it.
    /// </summary>
    internal GameObject fightingSmoke;

    private Animator anim;
    private Vector3 lastPos;
    internal State state;
    private Rigidbody rigid;
    private Collider[] colls;

    /// <summary>
    /// Seconds left in the pause started by Bite. Update counts it down; while it is above zero the
    /// beast can't path and non-bear skins play the attack animation.
    /// </summary>
    private float biteBreakTick;

    internal PathFinderAgent agent;
    /// <summary>
    /// Set for the hunter skin. OnRequestTargets then leaves Meat out of the target list.
    /// </summary>
    internal bool isHunter;

    /// <summary>
    /// Cave and raft currently overlapped. OnTriggerEnter sets them and OnTriggerExit clears them
    /// only when leaving that same object.
    /// </summary>
    private Cave cave;
    private Raft raft;

    /// <summary>
    /// The Animator found here is a first guess from the children; SetData replaces it with the
    /// active skin's. The agent callbacks wire target listing and goal handling back into this
    /// class.
    /// </summary>
    private void Awake() {
        rigid = GetComponent<Rigidbody>();
        colls = GetComponentsInChildren<Collider>(true);
        originPos = transform.position;
        originModelScale = model.transform.localScale;
        originConstraints = rigid.constraints;
        anim = GetComponentInChildren<Animator>();
        agent = GetComponent<PathFinderAgent>();
        agent.onRequestTargets = OnRequestTargets;
        agent.onReachGoal = OnReachGoal;
    }

    /// <summary>
    /// The theme picks a default skin: theme 0 gives index 0 and theme 1 gives index 2. A known
    /// skinName overrides it, so theme 1 with "wani" gives 5. An unknown name keeps the theme
    /// default, and any other theme falls back to 0.
    /// </summary>
    public void SetData(TrapData data) {
        int skinIdx = 0;
        if (G.level.theme == 0) {
            skinIdx = 0;
        } else if (G.level.theme == 1) {
            skinIdx = 2;
        }

        if (data.skinName == "wolf") {
            skinIdx = 0;
        }
        if (data.skinName == "puma") {
            skinIdx = 1;
        }
        if (data.skinName == "bear") {
            skinIdx = 2;
        }
        if (data.skinName == "yeti") {
            skinIdx = 3;
        }
        if (data.skinName == "hunter") {
            skinIdx = 4;
        }
        if (data.skinName == "wani") {
            skinIdx = 5;
        }

        // Index order matches the skin fields below: 0 wolf, 1 lion, 2 bear, 3 yeti, 4 hunter, 5
        // croco.
        isHunter = skinIdx == 4;
        wolf.SetActive(skinIdx == 0);
        lion.SetActive(skinIdx == 1);
        bear.SetActive(skinIdx == 2);
        yeti.SetActive(skinIdx == 3);
        hunter.SetActive(skinIdx == 4);
        croco.SetActive(skinIdx == 5);
        if (skinIdx == 0) {
            anim = wolf.GetComponent<Animator>();
        }
        if (skinIdx == 1) {
            anim = lion.GetComponent<Animator>();
        }
        if (skinIdx == 2) {
            anim = bear.GetComponent<Animator>();
        }
        if (skinIdx == 3) {
            anim = yeti.GetComponent<Animator>();
        }
        if (skinIdx == 4) {
            anim = hunter.GetComponent<Animator>();
        }
        if (skinIdx == 5) {
            anim = croco.GetComponent<Animator>();
        }

        // Position and originPos are set together so that Restart brings the beast back to this
        // placed spot.
        originPos = transform.position = data.pos;
        // A rotation of zero is treated as unset and replaced by 90 degrees. The replacement is
        // written back into data, so reusing the same data sees 90.
        if (Mathf.Approximately(data.rotation, 0)) {
            data.rotation = 90f;
        }
        transform.localRotation = Quaternion.Euler(0f, data.rotation, 0f);

        // A negative posIdx0 means no wander point. Otherwise the agent wanders between the spawn
        // point and pos0.
        if (data.posIdx0 >= 0) {
            agent.SetWanderPos(originPos, data.pos0);
        }
    }

    private void Start() {
        Restart();
    }

    /// <summary>
    /// Resetting lastPos together with the position stops RefreshAnim from seeing the jump as
    /// movement on the first frame. What a death changed (shrink, freed body, swirl triggers) is
    /// undone too.
    /// </summary>
    public void Restart() {
        // Stops a pending _Dead so that a death in progress can't shrink the model after the
        // reset.
        StopAllCoroutines();
        lastPos = transform.position = originPos;
        state = State.idle;
        anim.SetBool("isDead", false);
        model.transform.localScale = originModelScale;
        rigid.constraints = originConstraints;
        foreach (var coll in colls) {
            coll.isTrigger = false;
        }
        agent.Restart();
    }

    private void OnDestroy() {
        if (fightingSmoke) {
            Destroy(fightingSmoke);
        }
    }

    /// <summary>
    /// Fills the agent's candidate list in a fixed order: rescuer0, sufferer, meat (skipped for
    /// hunters), living hunters, the smoke of other fighting beasts, other idle or running beasts,
    /// then portals.
    /// </summary>
    private void OnRequestTargets(List<Component> targetList) {
        targetList.Add(G.level.rescuer0);
        targetList.Add(G.level.sufferer);
        if (!isHunter) {
            foreach (Component trap in G.level.traps) {
                var meat = trap as Meat;
                if (meat) {
                    targetList.Add(meat);
                }
            }
        }
        foreach (Component trap in G.level.traps) {
            var hunter = trap as Hunter;
            if (hunter && !hunter.isDead) {
                targetList.Add(hunter);
            }
        }
        foreach (Component trap in G.level.traps) {
            var beast = trap as Beast;
            if (beast && beast != this && beast.state == State.fight && beast.fightingSmoke != null) {
                targetList.Add(beast.fightingSmoke.transform);
            }
        }
        foreach (Component trap in G.level.traps) {
            var beast = trap as Beast;
            if (beast && beast != this) {
                if (beast.state == State.idle || beast.state == State.run) {
                    targetList.Add(beast);
                }
            }
        }
        // A cave is listed only when its partner has a path to at least one of the six target
        // kinds. Cave refreshes those flags every 0.25 s.
        foreach (Component trap in G.level.traps) {
            var cave = trap as Cave;
            if (cave && cave.other) {
                var portalFind = cave.other.portalFind;
                if (portalFind.HasFlag(PortalFind.rescuer) ||
                    portalFind.HasFlag(PortalFind.sufferer) ||
                    portalFind.HasFlag(PortalFind.meat) ||
                    portalFind.HasFlag(PortalFind.hunter) ||
                    portalFind.HasFlag(PortalFind.smoke) ||
                    portalFind.HasFlag(PortalFind.beast)) {
                    targetList.Add(cave);
                }
            }
        }
        // Rafts are judged by their own GetPortalFind result, not by a partner.
        foreach (Component trap in G.level.traps) {
            var raft = trap as Raft;
            if (raft) {
                var portalFind = raft.GetPortalFind();
                if (portalFind.HasFlag(PortalFind.rescuer) ||
                    portalFind.HasFlag(PortalFind.sufferer) ||
                    portalFind.HasFlag(PortalFind.meat) ||
                    portalFind.HasFlag(PortalFind.hunter) ||
                    portalFind.HasFlag(PortalFind.smoke) ||
                    portalFind.HasFlag(PortalFind.beast)) {
                    targetList.Add(raft);
                }
            }
        }
    }

    private void Update() {
        // A dead beast skips all of this, so the death flags set in Dead stay on the animator.
        if (isDead) return;
        if (biteBreakTick > 0f) {
            biteBreakTick -= Time.deltaTime;
        }
        // Path finding is allowed only while idle or running and after any bite pause has ended.
        // Fight and eat persist until some other code changes the state.
        agent.canFindPath = (state == State.idle || state == State.run) && biteBreakTick <= 0f;
        // The state follows the agent only while path finding is allowed, so a fighting or eating
        // beast keeps that state.
        if (agent.canFindPath) {
            if (agent.state == PathFinderAgent.State.idle) {
                state = State.idle;
            }
            if (agent.state == PathFinderAgent.State.run) {
                state = State.run;
            }
        }
        RefreshAnim();
    }

    private void RefreshAnim() {
        var pos = transform.position;
        // Moving means travelling more than 0.01 units since the previous frame; lastPos is
        // updated at the end.
        var isMoving = Vector3.Distance(pos, lastPos) > 0.01f;
        // On a sailing raft, being carried does not count as walking.
        if (raft && raft.isSailing) {
            isMoving = false;
        }
        anim.SetBool("isWalking", state == State.idle && isMoving && biteBreakTick <= 0f);
        anim.SetBool("isRunning", state == State.run && isMoving && biteBreakTick <= 0f);
        // Only the bear has a separate eating animation. Other skins reuse the attack flag for
        // fighting, eating and the bite pause.
        if (bear.activeSelf) {
            anim.SetBool("isAttacking", state == State.fight);
            anim.SetBool("isEating", state == State.eat);
        } else {
            anim.SetBool("isAttacking", state == State.fight || state == State.eat || biteBreakTick > 0f);
        }
        lastPos = transform.position;
    }

    private void OnCollisionEnter(Collision collision) {
        if (isDead) return;
        // Contacts count only after the start delay and only during the rescue phase.
        if (G.level.delayStart) return;
        if (G.level.state == LevelState.rescue) {
            var go = collision.gameObject;
            if (go.CompareTag("Beast")) {
                var beast = go.GetComponent<Beast>();
                var isThisWalking = state == State.idle || state == State.run;
                var isOtherWalking = beast.state == State.idle || beast.state == State.run;
                // Both beasts must be free. A beast already fighting or eating does not start a
                // second fight.
                if (isThisWalking && isOtherWalking) {
                    state = State.fight;
                    beast.state = State.fight;
                    // The smoke goes at the midpoint, snapped to the navmesh within 20 units and
                    // raised by 0.5. Only this beast stores the new smoke.
                    var pos = (transform.position + beast.transform.position) / 2f;
                    NavMesh.SamplePosition(pos, out var hit, 20f, -1);
                    pos = hit.position;
                    pos.y += 0.5f;
                    fightingSmoke = Instantiate(G.prefab.fightingSmoke);
                    fightingSmoke.transform.SetParent(G.level.trapParent, true);
                    fightingSmoke.transform.position = pos;

                    G.ui.tutorUI.ShowByAnimIdx(48, 50);
                    G.ui.tutorUI.ShowByAnimIdx(55, 56);
                    G.ui.tutorUI.ShowByAnimIdx(61, 63);
                    G.ui.tutorUI.ShowByAnimIdx(73, 74);
                    G.ui.tutorUI.ShowByAnimIdx(111, 112);
                    G.ui.tutorUI.ShowByAnimIdx(113, 123);
                    G.ui.tutorUI.ShowByAnimIdx(131, 130);
                    G.ui.tutorUI.ShowByAnimIdx(137, 138);
                    G.ui.tutorUI.ShowByAnimIdx(151, 152);
                    G.ui.tutorUI.ShowByAnimIdx(168, 169);
                    G.ui.tutorUI.ShowByAnimIdx(181, 182);
                    G.ui.tutorUI.ShowByAnimIdx(204, 205);
                    G.ui.tutorUI.ShowByAnimIdx(228, 229);
                    G.ui.tutorUI.ShowByAnimIdx(237, 238);
                    G.ui.tutorUI.ShowByAnimIdx(242, 243);
                    G.ui.tutorUI.ShowByAnimIdx(258, 259);
                }
            }
            // Touching the sufferer ends the level: this beast shows fighting, the sufferer is
            // bitten and GameLose is called.
            if (go.CompareTag("Sufferer")) {
                state = State.fight;
                go.GetComponent<Sufferer>().Bitten(this);
                G.level.GameLose(true);
            }
            if (go.CompareTag("Spear")) {
                var spear = go.GetComponent<Spear>();
                // Only a flying spear kills. The shrink starts after 0.5 s instead of the default
                // 1 s.
                if (spear.isFlying) {
                    spear.OnHit(this);
                    Dead(0.5f);
                    var smoke = Instantiate(G.prefab.biteSmoke);
                    smoke.transform.SetParent(G.level.trapParent);
                    smoke.transform.position = (transform.position + spear.transform.position) / 2f;
                    var dir = transform.position - spear.transform.position;
                    // The knock-back is mostly upward. For a spear due west on level ground the
                    // direction (1,0,0) becomes (0.2,0.8,0)·10 = (2,8,0) as an impulse.
                    dir = (dir.normalized * 0.2f + Vector3.up * 0.8f) * 10f;
                    rigid.AddForceAtPosition(dir, spear.transform.position, ForceMode.Impulse);
                }
            }
            if (go.CompareTag("Shark")) {
                var shark = go.GetComponent<Shark>();
                // A shark kills only while isDanger is set, using the same 20/80 sideways/up
                // impulse as the spear.
                if (shark.isDanger) {
                    var smoke = Instantiate(G.prefab.biteSmoke);
                    smoke.transform.SetParent(G.level.trapParent);
                    smoke.transform.position = (transform.position + shark.transform.position) / 2f;
                    Dead();
                    var dir = transform.position - shark.transform.position;
                    dir = (dir.normalized * 0.2f + Vector3.up * 0.8f) * 10f;
                    rigid.AddForceAtPosition(dir, shark.transform.position, ForceMode.Impulse);
                }
            }
        }
    }

    /// <summary>
    /// Starts a one-second pause in which the beast stops path finding and shows its attack
    /// animation.
    /// </summary>
    public void Bite() {
        biteBreakTick = 1f;
    }

    private void OnTriggerEnter(Collider other) {
        if (G.level.delayStart) return;
        if (isDead) return;
        var go = other.gameObject;
        // Cave and raft tracking runs in any level phase; the hazard checks below run only during
        // rescue.
        if (go.CompareTag("Cave")) {
            var cave = go.GetComponent<Cave>();
            if (cave) {
                this.cave = cave;
            }
        }
        if (go.CompareTag("Raft")) {
            var raft = go.GetComponent<Raft>();
            if (raft) {
                this.raft = raft;
            }
        }
        if (G.level.state == LevelState.rescue) {
            if (go.CompareTag("Tornado")) {
                var tornado = go.GetComponent<Tornado>();
                if (tornado.isDanger) {
                    // A fighting beast takes its whole fight with it. Every fighting beast holding
                    // the same smoke, this one included, is killed and passed to the tornado
                    // together, and then the smoke is removed.
                    if (state == State.fight) {
                        var rigids = new List<Rigidbody>();
                        foreach (Component trap in G.level.traps) {
                            var beast = trap as Beast;
                            if (beast && beast.state == State.fight
                                && beast.fightingSmoke == fightingSmoke) {
                                rigids.Add(beast.rigid);
                                beast.Dead();
                            }
                        }
                        tornado.Active(rigids.ToArray());
                        Destroy(fightingSmoke);
                    } else {
                        Dead();
                        tornado.Active(new Rigidbody[]{rigid});
                    }
                }
            }
            // Entering a fight's smoke makes this beast join that fight and adopt the same smoke
            // object. The tutorial calls run only when it wasn't already fighting.
            if (go.CompareTag("Fighting")) {
                if (state != State.fight) {
                    if (G.ui.tutorUI.step == 2) {
                        G.ui.tutorUI.ShowByAnimIdx(151, 153);
                    }
                    if (G.ui.tutorUI.step == 2) {
                        G.ui.tutorUI.ShowByAnimIdx(113, 124);
                    }
                    if (G.ui.tutorUI.step == 2) {
                        G.ui.tutorUI.ShowByAnimIdx(168, 170);
                    }
                }
                state = State.fight;
                fightingSmoke = go;
            }
            if (go.CompareTag("Meat")) {
                // Eating holds the beast in place, because Update won't turn path finding back on.
                state = State.eat;
                go.GetComponent<Meat>().OnEaten(this);
                G.ui.tutorUI.ShowByAnimIdx(44, 45);
                G.ui.tutorUI.ShowByAnimIdx(71, 72);
                G.ui.tutorUI.ShowByAnimIdx(86, 87);
                G.ui.tutorUI.ShowByAnimIdx(103, 104);
                G.ui.tutorUI.ShowByAnimIdx(135, 136);
                G.ui.tutorUI.ShowByAnimIdx(156, 157);
                G.ui.tutorUI.ShowByAnimIdx(163, 164);
                G.ui.tutorUI.ShowByAnimIdx(166, 167);
                G.ui.tutorUI.ShowByAnimIdx(187, 188);
                G.ui.tutorUI.ShowByAnimIdx(219, 220);
                G.ui.tutorUI.ShowByAnimIdx(221, 222);
                G.ui.tutorUI.ShowByAnimIdx(223, 224);
                G.ui.tutorUI.ShowByAnimIdx(226, 227);

                // Which extra tutorial calls run depends on the current tutorial step.
                if (G.ui.tutorUI.step == 4) {
                    G.ui.tutorUI.ShowByAnimIdx(271, 275);
                }
                if (G.ui.tutorUI.step == 3) {
                    G.ui.tutorUI.ShowByAnimIdx(271, 274);
                    G.ui.tutorUI.ShowByAnimIdx(276, 279);
                    G.ui.tutorUI.ShowByAnimIdx(280, 283);
                }
                if (G.ui.tutorUI.step == 2) {
                    G.ui.tutorUI.ShowByAnimIdx(271, 273);
                    G.ui.tutorUI.ShowByAnimIdx(276, 278);
                    G.ui.tutorUI.ShowByAnimIdx(280, 282);
                }
                if (G.ui.tutorUI.step == 1) {
                    G.ui.tutorUI.ShowByAnimIdx(276, 277);
                    G.ui.tutorUI.ShowByAnimIdx(280, 281);
                }
            }
            // Both positions belong to this object, so dist is 0, the multiplier is 1 and the full
            // (0,500,0) is applied as a continuous force.
            if (go.CompareTag("Steam")) {
                var steamHole = go.GetComponent<SteamHole>();
                if (steamHole) {
                    steamHole.Explode();
                }
                // Death here waits 1.5 s before the model shrinks.
                Dead(1.5f);
                var force = Vector3.up * 500;
                var range = 3f;
                var pos = transform.position;
                var dist = Vector3.Distance(rigid.transform.position, pos);
                if (dist < range) {
                    var mutiply = (1 - dist / range);
                    rigid.AddForceAtPosition(force * mutiply, pos);
                }
            }
            if (go.CompareTag("TakoHand")) {
                var tako = go.GetComponentInParent<Tako>();
                if (tako) {
                    var smoke = Instantiate(G.prefab.biteSmoke);
                    smoke.transform.SetParent(G.level.trapParent);
                    smoke.transform.position = (transform.position + go.transform.position) / 2f;
                    Dead();
                    var dir = transform.position - tako.transform.position;
                    // The tentacle throws the body more sideways: 70% away from the creature and
                    // 30% up, scaled by 10.
                    dir = (dir.normalized * 0.7f + Vector3.up * 0.3f) * 10f;
                    rigid.AddForceAtPosition(dir, tako.transform.position, ForceMode.Impulse);
                }
            }
            if (go.CompareTag("Bomb")) {
                var bomb = go.GetComponent<Bomb>();
                // Only an unexploded bomb triggers. Explode marks it spent, so a second beast
                // walks over it unharmed.
                if (!bomb.hasExploded) {
                    bomb.Explode();
                    Dead();
                    var force = Vector3.up * 500;
                    var range = 3f;
                    var pos = transform.position;
                    var dist = Vector3.Distance(rigid.transform.position, pos);
                    if (dist < range) {
                        var mutiply = (1 - dist / range);
                        rigid.AddForceAtPosition(force * mutiply, pos);
                    }
                }
            }
            if (go.CompareTag("Swirl")) {
                Debug.Log("Swirl");
                var swirl = go.GetComponent<Swirl>();
                Dead();
                // All colliders become triggers before the swirl takes the body; Restart turns
                // them back to solid colliders.
                foreach (var coll in colls) {
                    coll.isTrigger = true;
                }
                swirl.Active(new Rigidbody[]{rigid});
            }
        }
    }

    private void OnTriggerExit(Collider other) {
        if (G.level.delayStart) return;
        // A dead beast keeps whatever cave or raft it last had.
        if (isDead) return;
        var go = other.gameObject;
        if (go.CompareTag("Cave")) {
            var cave = go.GetComponent<Cave>();
            if (cave && this.cave == cave) {
                this.cave = null;
            }
        }
        if (go.CompareTag("Raft")) {
            var raft = go.GetComponent<Raft>();
            if (raft && this.raft == raft) {
                this.raft = null;
            }
        }
    }

    /// <summary>
    /// Runs only for a running beast. A cave with a partner moves the beast to the partner and
    /// paths again; an idle raft starts sailing with the beast on it. Both can happen in one call.
    /// </summary>
    private void OnReachGoal() {
        if (state == State.run) {
            if (cave && cave.other) {
                transform.position = cave.other.transform.position;
                agent.FindPath();
            }
            if (raft && raft.state == Raft.State.idle) {
                raft.Sail(this);
            }
        }
    }

    /// <summary>
    /// Repeat calls do nothing. Clearing the constraints lets the impulses applied after a call
    /// tumble the body freely. The delay before shrinking is disappearTime seconds, 1 by default.
    /// </summary>
    public void Dead(float disappearTime = 1f) {
        if (state == State.dead) return;
        state = State.dead;
        rigid.constraints = RigidbodyConstraints.None;
        anim.SetBool("isDead", true);
        anim.SetBool("isWalking", false);
        anim.SetBool("isRunning", false);
        anim.SetBool("isAttacking", false);
        agent.canFindPath = false;
        StartCoroutine(_Dead(disappearTime));
    }

    /// <summary>
    /// Waits, shrinks the model to zero over 0.2 s with DOTween, and only then runs the tutorial
    /// calls. A Restart before the end cancels all of this.
    /// </summary>
    private IEnumerator _Dead(float disappearTime) {
        yield return new WaitForSeconds(disappearTime);
        var tween = model.transform.DOScale(Vector3.zero, 0.2f);
        yield return tween.WaitForCompletion();

        G.ui.tutorUI.ShowByAnimIdx(40, 41);
        G.ui.tutorUI.ShowByAnimIdx(24, 46);
        G.ui.tutorUI.ShowByAnimIdx(20, 47);
        G.ui.tutorUI.ShowByAnimIdx(64, 65);
        G.ui.tutorUI.ShowByAnimIdx(76, 77);
        G.ui.tutorUI.ShowByAnimIdx(78, 79);
        G.ui.tutorUI.ShowByAnimIdx(95, 96);
        G.ui.tutorUI.ShowByAnimIdx(99, 100);
        G.ui.tutorUI.ShowByAnimIdx(106, 107);
        G.ui.tutorUI.ShowByAnimIdx(109, 110);
        G.ui.tutorUI.ShowByAnimIdx(149, 150);
        G.ui.tutorUI.ShowByAnimIdx(160, 161);
        G.ui.tutorUI.ShowByAnimIdx(184, 185);
        G.ui.tutorUI.ShowByAnimIdx(191, 192);
        G.ui.tutorUI.ShowByAnimIdx(193, 194);
        G.ui.tutorUI.ShowByAnimIdx(249, 250);
        G.ui.tutorUI.ShowByAnimIdx(251, 252);
        G.ui.tutorUI.ShowByAnimIdx(254, 255);
        G.ui.tutorUI.ShowByAnimIdx(256, 257);
        G.ui.tutorUI.ShowByAnimIdx(285, 286);
        G.ui.tutorUI.ShowByAnimIdx(287, 288);
        G.ui.tutorUI.ShowByAnimIdx(293, 294);
    }
}
