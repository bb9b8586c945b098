/*
 * Stores a polyline as points, per-segment lengths and their total, and samples a point by
 * distance along it. lenList[i] is the distance from posList[i] to posList[i+1], so it holds one
 * entry fewer than posList.
 */
using System.Collections.Generic;
using UnityEngine;


public class PathDrawer : MonoBehaviour
{
    internal List<Vector3> posList = new List<Vector3>();
    internal List<float> lenList = new List<float>();
    public float totalLen;
    
    public void Clear ()
    {
        posList.Clear();
        lenList.Clear();
        totalLen = 0;
    }

    /// <summary>
    /// Expects empty lists; ClearPathRecorder calls Clear first. The first point adds no segment.
    /// </summary>
    public void AddDefaultPos (Vector3[] posArr)
    {
        posList.Add(posArr[0]);
        for (int i = 1; i < posArr.Length; i++) {
            posList.Add(posArr[i]);
            float len = Vector3.Distance(posArr[i-1], posArr[i]);
            lenList.Add(len);
            totalLen += len;

            if (posList.Count != lenList.Count + 1) {
                Debug.Log("Error");
            }
        }
    }

    public void AddPoint (Vector3 pos)
    {
        float len = Vector3.Distance(posList[posList.Count-1], pos);
        posList.Add(pos);
        lenList.Add(len);
        totalLen += len;
    }

    /// <summary>
    /// Subtracts segment lengths until dis falls within one segment, then moves that far from the
    /// segment's start. For example, lengths [3,4] with dis 5 give 2 units past posList[1]. A
    /// negative dis is treated as 0, and a distance past the end returns the last point.
    /// </summary>
    public Vector3 GetPos (float dis)
    {
        for (int i = 1; i < posList.Count; i++) {
            float len = lenList[i-1];
            if (len < dis) {
                dis -= len; // 末端点还没到，继续往前移动
            }
            else {
                return Vector3.MoveTowards(posList[i-1], posList[i], Mathf.Max(dis, 0));
            }
        }

        return posList[posList.Count-1];
    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        for (int i = 0; i < posList.Count - 1; i++) {
            var p0 = posList[i];
            var p1 = posList[i+1];
            Gizmos.DrawLine(p0, p1);
        }
    }
}
