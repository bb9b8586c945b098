/*
 * Records the path a target travels as a polyline and answers distance queries along it. Update
 * appends the target's position once it is more than disGap from the last point. lenList[i-1]
 * holds the length from posList[i-1] to posList[i], so there is always one fewer length than
 * points. GetPos walks these lengths, and Restart clears both lists.
 */
using System.Collections.Generic;
using UnityEngine;

public class PathRecorder : MonoBehaviour, IRestart
{
    public const float disGap = 0.2f;

    internal GameObject target;
    
    internal List<Vector3> posList = new List<Vector3>();
    internal List<float> lenList = new List<float>();

    public void Restart()
    {
        Clear();
    }

    public void Clear()
    {
        posList.Clear();
        lenList.Clear();
    }

    public void AddDefaultPos(Vector3[] posArr)
    {
        posList.Add(posArr[0]);
        for (int i = 1; i < posArr.Length; i++)
        {
            posList.Add(posArr[i]);
            lenList.Add(Vector3.Distance(posArr[i - 1], posArr[i]));
            if (posList.Count != lenList.Count + 1)
            {
                Debug.Log("Error");
            }
        }
    }

    void Update()
    {
        if (!target)
            return;
        
        Vector3 pos = target.transform.position;
        // An empty path takes the current position as its start point; its distance to itself is
        // zero, so it is not added twice.
        if (posList.Count == 0)
        {
            posList.Add(pos);
        }
        Vector3 lastPos = posList[posList.Count - 1];
        float len = Vector3.Distance(pos, lastPos);
        if (len > disGap)
        {
            posList.Add(pos);
            lenList.Add(len);
            if (posList.Count != lenList.Count + 1)
            {
                Debug.Log("Error");
            }
        }
    }

    public Vector3 GetPos(float dis, int from, bool containTarget = true)
    {
        if (posList.Count < 2)
        {
            return Vector3.zero;
        }

        // When from is 0, dis is measured forward from the first point: with lengths [1, 1, 1] and
        // dis 1.5, the first segment uses up 1 and the result lands 0.5 along the second. Any
        // other from walks back from the end. Past either end, the result is the far endpoint.
        if (from == 0)
        {
            for (int i = 1; i < posList.Count; i++)
            {
                float len = lenList[i - 1];
                if (len < dis)
                {
                    dis -= len;
                    continue;
                }
                else
                {
                    return Vector3.MoveTowards(posList[i - 1], posList[i], dis);
                }
            }
            return posList[posList.Count - 1];
        }
        else
        {
            // The live target position can be appended as a temporary last point, so distance
            // counts back from where the target is now; it is removed before returning, and target
            // must be set.
            if (containTarget)
            {
                posList.Add(target.transform.position);
                lenList.Add(Vector3.Distance(posList[posList.Count - 2], posList[posList.Count - 1]));
                if (posList.Count != lenList.Count + 1)
                {
                    Debug.Log("Error");
                }
            }
            
            Vector3 ret = posList[0];
            for (int i = posList.Count - 1; i >= 1; i--)
            {
                float len = lenList[i - 1];
                if (len < dis)
                {
                    dis -= len;
                    continue;
                }
                else
                {
                    ret = Vector3.MoveTowards(posList[i], posList[i - 1], dis);
                    break;
                }
            }
            
            if (containTarget)
            {
                posList.RemoveAt(posList.Count - 1);
                lenList.RemoveAt(lenList.Count - 1);
            }
            
            return ret;
        }
    }

    public float GetTotalLen()
    {
        float len = 0;
        foreach (var l in lenList)
        {
            len += l;
        }
        return len;
    }

    void OnDrawGizmos()
    {
        if (posList != null)
        {
            foreach (var pos in posList)
            {
                Gizmos.DrawSphere(pos, 0.1f);
            }
        }
    }
}
