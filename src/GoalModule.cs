/*
 * Tracks the goals that rescuers path through: a pool of Goal objects placed at given positions as
 * static goals, one extra goal kept at a rescuer's origin, and dynamic goals added later.
 * SetStaticGoals must run before AddGoalDone, since it creates that extra goal and sets its
 * priority. AddGoalDone merges all three groups into one list sorted by priority. The indexer,
 * Length and the position-array getters then read that merged list. Clear drops only the dynamic
 * goals, so the pool and static placement carry over until the next SetStaticGoals.
 */
using System.Collections.Generic;
using UnityEngine;


public class GoalModule : MonoBehaviour
{
    /// <summary>
    /// Grows to the largest position count ever requested and never shrinks; unused entries are
    /// deactivated rather than destroyed.
    /// </summary>
    private List<Goal> goalPool = new List<Goal>();

    private List<Goal> staticGoals = new List<Goal>();
    private List<Goal> dynamicGoals = new List<Goal>();

    /// <summary>
    /// Merged, priority-sorted list rebuilt by AddGoalDone; the indexer and Length read this list,
    /// not the separate groups.
    /// </summary>
    private List<Goal> goals = new List<Goal>();

    internal Transform goalParent;
    internal Goal heliGaol;

    public Goal this[int index]
    {
        get { return goals[index]; }
        set { goals[index] = value; }
    }

    public int Length
    {
        get { return goals.Count; }
    }

    void Awake()
    {
        // Creates a holder object only when none was assigned, so all goal instances share one
        // parent in the hierarchy.
        if (!goalParent)
        {
            var go = new GameObject("Goals");
            goalParent = go.transform;
        }
    }

    public void Clear()
    {
        dynamicGoals.Clear();
    }

    public void SetStaticGoals(Vector3[] posArr)
    {
        // The extra goal is created once and reused across calls.
        if (heliGaol == null)
        {
            heliGaol = Instantiate(G.prefab.goal);
            heliGaol.transform.SetParent(goalParent.transform);
        }

        // Instantiates only the shortfall, e.g. a pool of 3 and 5 positions creates 2 more.
        for (int i = goalPool.Count; i < posArr.Length; i++)
        {
            var goal = Instantiate(G.prefab.goal);
            goal.transform.SetParent(goalParent.transform);
            goalPool.Add(goal);
        }

        staticGoals.Clear();

        for (int i = 0; i < goalPool.Count; i++)
        {
            var goal = goalPool[i];

            // Pool entries beyond posArr stay inactive and are left out of staticGoals, so they
            // never join the merged list.
            if (i < posArr.Length)
            {
                goal.goalName = "Goal" + i;
                goal.transform.position = posArr[i];
                goal.priority = i;
                goal.gameObject.SetActive(true);

                staticGoals.Add(goal);
            }
            else
            {
                goal.gameObject.SetActive(false);
            }
        }
        heliGaol.goalName = "Heli";
        // posArr must hold at least one position, because this reads the last static goal; with 3
        // positions the priorities are 0, 1, 2 and this goal gets 3, so it sorts last despite
        // being added first.
        heliGaol.priority = staticGoals[staticGoals.Count - 1].priority + 1;

        SetHeliGoalPos(0);
    }

    public void SetHeliGoalPos(int rescuerIdx)
    {
        if (rescuerIdx == 0)
        {
            heliGaol.transform.position = G.level.rescuer0.originPos;
        }
        else
        {
            heliGaol.transform.position = G.level.rescuer1.originPos;
        }
    }

    public void AddDynamicGoal(Goal goal)
    {
        dynamicGoals.Add(goal);
    }

    public void AddGoalDone()
    {
        // Order of insertion does not matter for the result, since SortGoals reorders by priority
        // afterwards.
        goals.Clear();
        goals.Add(heliGaol);
        goals.AddRange(staticGoals);
        goals.AddRange(dynamicGoals);

        SortGoals();
    }

    /// <summary>
    /// Searches static goals only and compares squared distances, which gives the same nearest goal
    /// without a square root; returns null when no static goals exist.
    /// </summary>
    public Goal GetNearestGoal(Vector3 pos)
    {
        Goal nearestGoal = null;
        float nearestDis = float.MaxValue;
        foreach (var item in staticGoals)
        {
            var dis = (item.transform.position - pos).sqrMagnitude;
            if (dis < nearestDis)
            {
                nearestDis = dis;
                nearestGoal = item;
            }
        }
        return nearestGoal;
    }

    public Vector3[] GetGoalPosArr()
    {
        SortGoals();

        Vector3[] posArr = new Vector3[Length];
        for (int i = 0; i < Length; i++)
        {
            // Entries come out in ascending priority order.
            posArr[i] = this[i].pos;
        }

        return posArr;
    }

    public Vector3[] GetBackGoalPosArr()
    {
        SortGoals();

        Vector3[] posArr = new Vector3[Length];
        for (int i = 0; i < Length; i++)
        {
            // Reverses the sorted order, e.g. with 4 goals slot 0 takes goals[3] and slot 3 takes
            // goals[0].
            posArr[i] = this[Length - i - 1].pos;
        }

        return posArr;
    }

    void SortGoals()
    {
        // List.Sort is not stable, so goals with equal priority may end up in either order.
        goals.Sort((a, b) => a.priority.CompareTo(b.priority));

        for (int i = 0; i < goals.Count; i++)
        {
            // Writes each goal's position in the sorted list back onto it, so goal.index matches
            // the indexer after every sort.
            goals[i].index = i;
        }
    }
}
