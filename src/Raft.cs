/*
 * Moves a raft back and forth between two shore points, carrying either the rescuer team or
 * another component, and reports what can be reached from each shore. SetData fixes both shores
 * and ties each to its nearest existing goal. It also spawns a child goal whose position marks the
 * raft's active end. Update re-runs reachability probes from both shore goals every quarter
 * second, and GetPortalFind hands out the result for the shore the raft is not at. OnBoard marks
 * the raft ready and refreshes navigation. Sail starts the _Sail coroutine, which returns the
 * state to idle and flips currPosIdx on arrival.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[SelectionBase]
public class Raft : MonoBehaviour
{
    public GameObject forward;
    public GameObject back;

    public Goal goal0;
    public Goal goal1;

    public GameObject seat0;
    public GameObject seat1;

    private Vector3 pos0;
    private Vector3 pos1;

    internal PathFinder pathFinder;
    private Goal goal;

    /// <summary>
    /// 0 while the raft sits at pos0, its starting shore, and 1 at pos1; _Sail flips it only after
    /// the trip has finished.
    /// </summary>
    public int currPosIdx;
    public State state;
    public bool isSailing { get { return state == State.sailing; } }

    public enum State
    {
        idle = 0,
        ready = 1,
        sailing = 2,
    }

    /// <summary>
    /// Seconds since the last reachability probe; Update resets it once it reaches 0.25.
    /// </summary>
    private float findPathTick;
    /// <summary>
    /// Flag sets built by FindPath from the goal at shore 0 and at shore 1, rebuilt on every probe.
    /// </summary>
    public PortalFind portalFind0;
    public PortalFind portalFind1;

    public void SetData(TrapData data)
    {
        transform.position = data.pos;
        transform.localRotation = Quaternion.Euler(0, data.rotation, 0);

        // The starting pose is shore 0; the data's pos0 is shore 1, and each shore is tied to its
        // nearest existing goal.
        goal0 = G.goals.GetNearestGoal(transform.position);
        pos0 = transform.position;

        goal1 = G.goals.GetNearestGoal(data.pos0);
        pos1 = data.pos0;

        goal = Instantiate(G.prefab.goal);
        goal.transform.SetParent(transform, true);
        // The dynamic goal starts at the back end, matching currPosIdx 0.
        goal.transform.localPosition = back.transform.localPosition;
        // Priority midway between the two shores, e.g. shore goals at 2 and 6 give 4.
        goal.priority = (goal0.priority + goal1.priority) * 0.5f;
        goal.goalName = "Raft";
        G.goals.AddDynamicGoal(goal);

        state = State.idle;
    }

    private void Awake()
    {
        pathFinder = Instantiate(G.prefab.pathFinder);
        pathFinder.name = "FathFinder_" + name;
    }

    private void OnDestroy()
    {
        if (pathFinder)
        {
            Destroy(pathFinder.gameObject);
        }
    }

    private void Update()
    {
        if (G.level.delayStart)
            return;

        findPathTick += Time.deltaTime;
        // Limits the twelve path searches (six per shore) to about four runs a second.
        if (findPathTick >= 0.25f)
        {
            findPathTick = 0;
            FindPath(goal0.transform.position, out portalFind0);
            FindPath(goal1.transform.position, out portalFind1);
        }
    }

    /// <summary>
    /// Answers for the far shore: at currPosIdx 0 the raft leads to shore 1, so portalFind1 is
    /// returned.
    /// </summary>
    public PortalFind GetPortalFind()
    {
        if (currPosIdx == 0)
            return portalFind1;
        return portalFind0;
    }


    /// <summary>
    /// Starts from none and ORs in one flag per target group whose search from pos returns a
    /// non-negative result; each group is a single search over all of its positions. Hunters count
    /// only while alive, smoke only for beasts fighting with a smoke object, and beasts only while
    /// idle or running.
    /// </summary>
    private void FindPath(Vector3 pos, out PortalFind portalFind)
    {
        List<Vector3> poses = new List<Vector3>();

        portalFind = PortalFind.none;

        if (pathFinder.FindPath(pos, new Vector3[] { G.level.rescuer0.transform.position }) >= 0)
            portalFind |= PortalFind.rescuer;
        if (pathFinder.FindPath(pos, new Vector3[] { G.level.sufferer.transform.position }) >= 0)
            portalFind |= PortalFind.sufferer;

        poses.Clear();
        foreach (var t in G.level.traps)
        {
            var meat = t as Meat;
            if (meat)
                poses.Add(meat.transform.position);
        }
        if (pathFinder.FindPath(pos, poses.ToArray()) >= 0)
            portalFind |= PortalFind.meat;

        poses.Clear();
        foreach (var t in G.level.traps)
        {
            var hunter = t as Hunter;
            if (hunter && !hunter.isDead)
                poses.Add(hunter.transform.position);
        }
        if (pathFinder.FindPath(pos, poses.ToArray()) >= 0)
            portalFind |= PortalFind.hunter;

        poses.Clear();
        foreach (var t in G.level.traps)
        {
            var beast = t as Beast;
            if (beast && beast != this && beast.state == Beast.State.fight && beast.fightingSmoke != null)
                poses.Add(beast.fightingSmoke.transform.position);
        }
        if (pathFinder.FindPath(pos, poses.ToArray()) >= 0)
            portalFind |= PortalFind.smoke;

        poses.Clear();
        foreach (var t in G.level.traps)
        {
            var beast = t as Beast;
            if (beast && beast != this)
            {
                if (beast.state == Beast.State.idle || beast.state == Beast.State.run)
                    poses.Add(beast.transform.position);
            }
        }
        if (pathFinder.FindPath(pos, poses.ToArray()) >= 0)
            portalFind |= PortalFind.beast;
    }

    /// <summary>
    /// Puts the goal on the end away from the current shore (forward at shore 0, back at shore 1),
    /// advances G.team.reachGoalIdx, then refreshes the path suited to the current level state.
    /// </summary>
    public void OnBoard()
    {
        if (currPosIdx == 0)
            goal.transform.localPosition = forward.transform.localPosition;
        else
            goal.transform.localPosition = back.transform.localPosition;

        state = State.ready;

        ++G.team.reachGoalIdx;
        if (G.level.state == LevelState.rescue)
            G.nav.RefreshPath();
        else
            G.nav.RefreshPathBack();
    }

    public float backSpeed = 8;

    /// <summary>
    /// For the team, the seats are first placed on the two rescuers so the ride keeps their current
    /// spacing; a dir of +1 sails from pos0 to pos1 and -1 sails back.
    /// </summary>
    public void Sail(Component guest)
    {
        state = State.sailing;
        if (guest == G.team)
        {
            seat0.transform.position = G.level.rescuer0.transform.position;
            seat1.transform.position = G.level.rescuer1.transform.position;
        }

        if (currPosIdx == 0)
            StartCoroutine(_Sail(1, guest));
        else
            StartCoroutine(_Sail(-1, guest));
    }

    private IEnumerator _Sail(int dir, Component guest)
    {
        // Trip time is shore distance over speed: 12 units at 4 takes 3 s, and at backSpeed 8 it
        // takes 1.5 s.
        float speed = 4;
        if (G.level.state == LevelState.back)
            speed = backSpeed;
        float len = Vector3.Distance(pos0, pos1);
        float time = len / speed;
        float tick = 0;

        // Captured once so a non-team guest keeps its boarding facing for the whole ride.
        var rotation = guest.transform.rotation;

        while (tick < time)
        {
            if (guest == G.team)
            {
                // While delayStart is set the rescuers are not moved, yet the raft still advances.
                if (!G.level.delayStart)
                {
                    G.level.rescuer0.transform.position = seat0.transform.position;
                    G.level.rescuer1.transform.position = seat1.transform.position;
                }
            }
            else
            {
                guest.transform.position = (seat0.transform.position + seat1.transform.position) * 0.5f;
                guest.transform.rotation = rotation;
            }

            tick += Time.deltaTime;
            // t can pass 1 on the last frame; Vector3.Lerp clamps it, so the raft stops exactly on
            // the destination shore.
            float t = tick / time;
            if (dir > 0)
                transform.position = Vector3.Lerp(pos0, pos1, t);
            else
                transform.position = Vector3.Lerp(pos1, pos0, t);

            yield return null;
        }

        state = State.idle;
        if (dir > 0)
            currPosIdx = 1;
        else
            currPosIdx = 0;

        if (guest == G.team)
        {
            if (G.level.state == LevelState.rescue)
            {
                // Repeats once per frame, re-seating the rescuers and rebuilding the path, until
                // the navigator's findGoalIdx drops below this raft's goal index.
                do
                {
                    G.nav.ClearPathRecorder();
                    G.level.rescuer0.transform.position = seat0.transform.position;
                    G.level.rescuer1.transform.position = seat1.transform.position;
                    G.nav.RefreshPath();
                    yield return null;
                }
                while (G.nav.findGoalIdx >= goal.index);
            }
            else
            {
                // Same loop for the return phase: it forces reachGoalIdx to int.MaxValue on each
                // pass and ends only when findGoalIdx reaches 0 or below.
                do
                {
                    G.nav.ClearPathRecorder();
                    G.level.rescuer0.transform.position = seat0.transform.position;
                    G.level.rescuer1.transform.position = seat1.transform.position;
                    G.team.reachGoalIdx = int.MaxValue;
                    G.nav.RefreshPathBack();
                    yield return null;
                }
                while (G.nav.findGoalIdx > 0);
            }
        }

        // Leaves the goal at forward after arriving at shore 1 and at back after returning to
        // shore 0.
        if (dir > 0)
            goal.transform.localPosition = forward.transform.localPosition;
        else
            goal.transform.localPosition = back.transform.localPosition;
    }
}
