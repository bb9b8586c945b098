/*
 * A two-way portal. Every 0.25 s after the start delay, its own PathFinder checks which kinds of
 * target are reachable from here and stores the answer as portalFind flags. A beast lists a cave
 * as a target when the partner cave's flags are non-empty, and reaching it moves the beast to the
 * partner. Restart picks the partner from the level's traps.
 */
using System.Collections.Generic;
using UnityEngine;

[SelectionBase]
public class Cave : MonoBehaviour {
    public Cave other;
    public Goal goal;
    internal PathFinder pathFinder;
    public float priority => goal.priority;
    /// <summary>
    /// Compares the priorities of the two caves' nearest goals; it needs the partner to be set.
    /// </summary>
    public bool isForward => priority > other.priority;
    public PortalFind portalFind;
    private float findPathTick;

    public void SetData(TrapData data) {
        transform.position = data.pos;
        transform.localRotation = Quaternion.Euler(0f, data.rotation, 0f);
        // The goal is whichever goal is nearest to the placed position.
        goal = G.goals.GetNearestGoal(transform.position);
    }

    private void Awake() {
        // Each cave gets its own PathFinder instance, named after the cave and destroyed with it.
        pathFinder = Instantiate(G.prefab.pathFinder);
        pathFinder.name = "FathFinder_" + name;
    }

    private void OnDestroy() {
        if (pathFinder) {
            Destroy(pathFinder.gameObject);
        }
    }

    private void FindPath() {
        var list = new List<Vector3>();
        // Flags are rebuilt from none on every pass, so a kind that becomes unreachable drops out.
        portalFind = PortalFind.none;
        // A result of zero or more from FindPath counts as reachable.
        if (pathFinder.FindPath(transform.position, new Vector3[]{G.level.rescuer0.transform.position}) >= 0) {
            portalFind |= PortalFind.rescuer;
        }
        if (pathFinder.FindPath(transform.position, new Vector3[]{G.level.sufferer.transform.position}) >= 0) {
            portalFind |= PortalFind.sufferer;
        }
        list.Clear();
        // Every Meat counts here, even though hunter beasts don't target meat.
        foreach (Component trap in G.level.traps) {
            var meat = trap as Meat;
            if (meat) {
                list.Add(meat.transform.position);
            }
        }
        if (pathFinder.FindPath(transform.position, list.ToArray()) >= 0) {
            portalFind |= PortalFind.meat;
        }
        list.Clear();
        foreach (Component trap in G.level.traps) {
            var hunter = trap as Hunter;
            if (hunter && !hunter.isDead) {
                list.Add(hunter.transform.position);
            }
        }
        if (pathFinder.FindPath(transform.position, list.ToArray()) >= 0) {
            portalFind |= PortalFind.hunter;
        }
        list.Clear();
        foreach (Component trap in G.level.traps) {
            var beast = trap as Beast;
            if (beast && beast != this && beast.state == Beast.State.fight && beast.fightingSmoke != null) {
                list.Add(beast.fightingSmoke.transform.position);
            }
        }
        if (pathFinder.FindPath(transform.position, list.ToArray()) >= 0) {
            portalFind |= PortalFind.smoke;
        }
        list.Clear();
        foreach (Component trap in G.level.traps) {
            var beast = trap as Beast;
            if (beast && beast != this) {
                if (beast.state == Beast.State.idle || beast.state == Beast.State.run) {
                    list.Add(beast.transform.position);
                }
            }
        }
        if (pathFinder.FindPath(transform.position, list.ToArray()) >= 0) {
            portalFind |= PortalFind.beast;
        }
    }

    private void Update() {
        if (G.level.delayStart) return;
        findPathTick += Time.deltaTime;
        // The timer resets to zero rather than carrying over any excess time.
        if (findPathTick >= 0.25f) {
            findPathTick = 0f;
            FindPath();
        }
    }

    public void Start() {
        Restart();
    }

    public void Restart() {
        // With more than two caves in traps, the last other cave found becomes the partner.
        foreach (Component trap in G.level.traps) {
            if (trap is Cave && trap != this) {
                other = trap as Cave;
            }
        }
    }
}
