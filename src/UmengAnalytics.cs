/*
 * Reports level progress and play duration as custom events through TjManager, kept as one
 * instance that survives scene loads. A level timer in dt1 is restarted by LevelEnter and
 * LevelSucceed. LevelStatus with "1" or "-1" ends the level and sends the milliseconds elapsed
 * since that restart.
 */
using System;
using UnityEngine;
using Obdatec;
using Obdatec.Extend;

public class UmengAnalytics : MonoBehaviour
{
    //实例
    public static UmengAnalytics instance;
    private DateTime dt1 = DateTime.UtcNow, dt2 = DateTime.Now;
    void Awake()
    {
        // The first instance becomes the singleton. Later instances, from the scene loaded again,
        // are destroyed.
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(gameObject);
        }

        DontDestroyOnLoad(gameObject);


    }
    /// <summary>
    /// Overwrites dt2 on each call; for example, 2.5 s after the last restart it returns about
    /// 2500.
    /// </summary>
    public double TimeOff()
    {
        dt2 = DateTime.UtcNow;
        return (dt2 - dt1).TotalMilliseconds;
    }
    public void LevelEnter(int level)
    {
        TjManager.Instance.TJCustomEvent($"level_{level}", $"关卡{level}");
        TjManager.Instance.StartLevel($"level_{level}");


        // Status "0" sends only the status event and neither finishes nor fails a level.
        LevelStatus("0");
        LevelDurationInit("0");

        dt1 = DateTime.UtcNow;


    }
    public void LevelSucceed(int level)
    {
        TjManager.Instance.TJCustomEvent($"level_{level}", $"关卡{level}");

        LevelStatus("0");
        LevelDurationInit("0");
        dt1 = DateTime.UtcNow;
    }

    /// <summary>
    /// level is read only by the "1" and "-1" branches; left at its default it reports the id
    /// "level_0".
    /// </summary>
    public void LevelStatus(string status, int level = 0)
    {
        TjManager.Instance.TJCustomEvent("um_plus_game_level_game_status", (status));
        if (status == "1")
        {
            TjManager.Instance.FinishLevel($"level_{level}");
            LevelDurationEnd();
        }
        else if (status == "-1")
        {
            TjManager.Instance.FailLevel($"level_{level}");


            LevelDurationEnd();

        }
    }
    public void LevelDurationInit(string time)
    {
        TjManager.Instance.TJCustomEvent("um_plus_game_level_game_duration", (time));
    }
    public void LevelDurationEnd()
    {
        TjManager.Instance.TJCustomEvent("um_plus_game_level_game_duration", (TimeOff() + ""));
    }

}
