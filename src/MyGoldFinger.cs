/*
 * Debug cheat keys on a persistent object that Setup creates and that survives scene loads.
 * Holding F and pressing 1 to 4 sets the time scale to 0.5, 1, 2 or 5. The arrow keys step to the
 * previous or next level, F2 restarts, and F9 wipes every PlayerPrefs key.
 */
using UnityEngine;

public class MyGoldFinger : MonoBehaviour {

    public static void Setup()
    {
        var go = new GameObject("GoldFinger");
        go.AddComponent<MyGoldFinger>();
        // DontDestroyOnLoad only works on root objects; this new GameObject has no parent, so it
        // qualifies.
        GameObject.DontDestroyOnLoad(go);
    }

    public void Update()
    {
        if (Input.GetKey(KeyCode.F))
        {
            // GetKeyDown fires only on the frame the key is pressed, so F must already be held
            // down.
            if(Input.GetKeyDown(KeyCode.Alpha1))
            {
                Time.timeScale = 0.5f;
            }

            if (Input.GetKeyDown(KeyCode.Alpha2))
            {
                Time.timeScale = 1;
            }

            if(Input.GetKeyDown(KeyCode.Alpha3))
            {
                Time.timeScale = 2f;
            }

            if (Input.GetKeyDown(KeyCode.Alpha4))
            {
                Time.timeScale = 5f;
            }
        }

        //上一关
        if (Input.GetKeyDown(KeyCode.LeftArrow))
        {
            G.levelManager.PrevRealLevel();
        }

        //下一关
        if (Input.GetKeyDown(KeyCode.RightArrow))
        {
            G.levelManager.NextRealLevel();
        }

        //重置
        if (Input.GetKeyDown(KeyCode.F2))
        {
            G.level.retryCount = 1;
            G.levelManager.RestartLevel(false);
        }

        if(Input.GetKeyDown(KeyCode.F9))
        {
            // Clears every key, including the paired copies that MyPlayerPrefs writes.
            PlayerPrefs.DeleteAll();
            Debug.Log("PlayerPrefs.DeleteAll");
        }
    }
}
