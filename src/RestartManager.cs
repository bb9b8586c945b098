/*
 * Resets the scene by calling Restart on an IRestart component of each active GameObject. All of
 * them are gathered before any Restart runs, and GetComponent finds at most one per object.
 */
using System.Collections.Generic;
using UnityEngine;

public static class RestartManager
{
    public static void Restart()
    {
        GameObject[] gameObjects = GameObject.FindObjectsOfType<GameObject>();
        List<IRestart> restartList = new List<IRestart>();
        foreach (var go in gameObjects)
        {
            var restart = go.GetComponent<IRestart>();
            if (restart != null)
            {
                restartList.Add(restart);
            }
        }
        foreach (var r in restartList)
        {
            r.Restart();
        }
    }
}
