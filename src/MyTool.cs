/*
 * Static helpers: turning grid coordinates into a row-major index, destroying every child of a
 * transform, and shuffling arrays and lists in place.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class MyTool
{
    public static int PosToIdx(int x, int y, int width)
    {
        // Example: x 3, y 2 and width 10 give 23.
        return y * width + x;
    }

    public static void DestroyChildren(Transform trans)
    {
        // Walks backward, and because Destroy is deferred to the end of the frame, childCount is
        // still unchanged right after this loop.
        for (int i = trans.childCount - 1; i >= 0; i--)
        {
            GameObject.Destroy(trans.GetChild(i).gameObject);
        }
    }

    public static void Shuffle<T>(T[] arr)
    {
        for (int i = 0; i < arr.Length; i++)
        {
            int left = i;
            // The integer Range excludes its maximum, so right is always a valid index; empty
            // collections skip the loop.
            int right = UnityEngine.Random.Range(0, arr.Length);
            var tmp = arr[left];
            arr[left] = arr[right];
            arr[right] = tmp;
        }
    }

    public static void Shuffle<T>(List<T> arr)
    {
        for (int i = 0; i < arr.Count; i++)
        {
            int left = i;
            int right = UnityEngine.Random.Range(0, arr.Count);
            var tmp = arr[left];
            arr[left] = arr[right];
            arr[right] = tmp;
        }
    }
}
