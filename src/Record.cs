/*
 * Holds the player's progress and persists it with MyPlayerPrefs. Currency is split into saved
 * game counts and in-memory level counts; skins are kept as a selected index plus an unlock bit
 * mask, alongside free-unlock timestamps and flags. Start must be called to load saved values.
 * Each Save method writes only its own keys, so callers save after changing a field directly.
 */
using System;
using UnityEngine;

public class Record
{
    /// <summary>
    /// Only the game counts are saved; the level counts stay in memory until AddLevelDCToGameDC
    /// folds them in or a Clear method zeroes them.
    /// </summary>
    public int gameCoinCount;
    public int gameDiamondCount;
    public int levelCoinCount;
    public int levelDiamondCount;

    public int coinCount
    {
        get { return gameCoinCount + levelCoinCount; }
    }

    public int diamondCount
    {
        get { return gameDiamondCount + levelDiamondCount; }
    }

    public int rescuerSkin;
    /// <summary>
    /// Bit i set means skin i is unlocked: the loaded default of 1 unlocks skin 0 only, and a mask
    /// of 5 (binary 101) means skins 0 and 2.
    /// </summary>
    public int unlockRescuerSkin;

    public int heliSkin;
    public int unlockHeliSkin;

    public bool hasOpenSkin;

    /// <summary>
    /// A default DateTime lies far in the past, so the free unlock counts as available at once.
    /// </summary>
    public DateTime freeRescurerTime;
    public DateTime freeHeliTime;

    public bool hasReviewed;


    public void Start()
    {
        LoadAll();
    }

    void LoadAll()
    {
        gameDiamondCount = MyPlayerPrefs.GetInt("DiamondCount", 0);
        gameCoinCount = MyPlayerPrefs.GetInt("CoinCount", 0);

        unlockRescuerSkin = MyPlayerPrefs.GetInt("UnlockRescuerSkin", 1);
        rescuerSkin = MyPlayerPrefs.GetInt("RescuerSkin", 0);
        unlockHeliSkin = MyPlayerPrefs.GetInt("UnlockHeliSkin", 1);
        heliSkin = MyPlayerPrefs.GetInt("HeliSkin", 0);
        hasOpenSkin = MyPlayerPrefs.GetInt("HasOpenSkin", 0) == 1;

        // An empty or missing string skips parsing; a string that fails to parse leaves
        // DateTime.MinValue, which TryParse writes on failure.
        string freeRescueTimeStr = MyPlayerPrefs.GetString("FreeRescurerTime", null);

        if (!string.IsNullOrEmpty(freeRescueTimeStr))
        {
            DateTime.TryParse(freeRescueTimeStr, out freeRescurerTime);
        }

        string freeHeliTimeStr = MyPlayerPrefs.GetString("FreeHeliTime", null);
        if (!string.IsNullOrEmpty(freeHeliTimeStr))
        {
            DateTime.TryParse(freeHeliTimeStr, out freeHeliTime);
        }

        hasReviewed = MyPlayerPrefs.GetInt("HasReviewed", 0) == 1;
    }
    
    public void SaveDiamondsAndCoins()
    {
        MyPlayerPrefs.SetInt("DiamondCount", gameDiamondCount);
        MyPlayerPrefs.SetInt("CoinCount", gameCoinCount);
    }

    public void SaveRescuerSkin()
    {
        MyPlayerPrefs.SetInt("UnlockRescuerSkin", unlockRescuerSkin);
        MyPlayerPrefs.SetInt("RescuerSkin", rescuerSkin);
    }

    public void SaveHeliSkin()
    {
        MyPlayerPrefs.SetInt("UnlockHeliSkin", unlockHeliSkin);
        MyPlayerPrefs.SetInt("HeliSkin", heliSkin);
    }

    public void SaveFreeRescuerTime()
    {
        MyPlayerPrefs.SetString("FreeRescurerTime", freeRescurerTime.ToString());
    }

    public void SaveFreeHeliTime()
    {
        MyPlayerPrefs.SetString("FreeHeliTime", freeHeliTime.ToString());
    }

    /// <summary>
    /// Whether bit index of the unlock mask is set.
    /// </summary>
    public bool IsUnlockRescuerSkin(int index)
    {
        return (unlockRescuerSkin & (1 << index)) != 0;
    }

    public bool IsUnlockHeliSkin(int index)
    {
        return (unlockHeliSkin & (1 << index)) != 0;
    }

    public int GetUnlockRescuerSkinCount()
    {
        int count = 0;
        // Counts set bits among the first nine and reports at least 1 even for an empty mask, so
        // prices built on it never drop to zero.
        for (int i = 0; i < 9; i++)
        {
            if (IsUnlockRescuerSkin(i))
            {
                count++;
            }
        }

        if (count < 1)
        {
            count = 1;
        }

        return count;
    }

    public int GetUnlockHeliSkinCount()
    {
        int count = 0;
        for (int i = 0; i < 9; i++)
        {
            if (IsUnlockHeliSkin(i))
            {
                count++;
            }
        }

        if (count < 1)
        {
            count = 1;
        }

        return count;
    }

    public void UnlockRescuerSkin(int index)
    {
        unlockRescuerSkin |= (1 << index);
        SaveRescuerSkin();
    }

    public void UnlockHeliSkin(int index)
    {
        unlockHeliSkin |= (1 << index);
        SaveHeliSkin();
    }

    public void AddLevelDCToGameDC()
    {
        // The move does not change coinCount: game 30 plus level 40 becomes game 70 plus level 0,
        // and the result is saved.
        gameDiamondCount += levelDiamondCount;
        gameCoinCount += levelCoinCount;
        ClearLevelDC();
        SaveDiamondsAndCoins();
    }

    public void ClearLevelDC()
    {
        levelDiamondCount = 0;
        levelCoinCount = 0;
    }

    public void SetHasOpenSkin()
    {
        // The key is written only on the first change to true.
        if (!hasOpenSkin)
        {
            MyPlayerPrefs.SetInt("HasOpenSkin", 1);
        }

        hasOpenSkin = true;
    }

    public void ClearDiamondsAndCoins()
    {
        gameDiamondCount = 0;
        gameCoinCount = 0;
        levelDiamondCount = 0;
        levelCoinCount = 0;
        SaveDiamondsAndCoins();
    }

    public void ClearUnlockSkin()
    {
        rescuerSkin = 0;
        unlockRescuerSkin = 1;
        heliSkin = 0;
        unlockHeliSkin = 1;
        SaveRescuerSkin();
        SaveHeliSkin();
    }

    public void ClearHasOpenSkin()
    {
        hasOpenSkin = false;
        MyPlayerPrefs.SetInt("HasOpenSkin", 0);
    }

    public void ClearFreeTime()
    {
        freeRescurerTime = new DateTime();
        freeHeliTime = new DateTime();
        SaveFreeRescuerTime();
        SaveFreeHeliTime();
    }

    public bool IsRescuerFreeAvaliable(out TimeSpan remainTime)
    {
        // The free unlock is available once an hour has passed since the stored UTC time, after
        // which remainTime is negative. For example, 20 minutes elapsed gives remainTime 40:00 and
        // false.
        var span = DateTime.UtcNow - freeRescurerTime;
        var waitTime = new TimeSpan(1, 0, 0);
        remainTime = waitTime - span;
        return span >= waitTime;
    }

    public bool IsHeliFreeAvaliable(out TimeSpan remainTime)
    {
        var span = DateTime.UtcNow - freeHeliTime;
        var waitTime = new TimeSpan(1, 0, 0);
        remainTime = waitTime - span;
        return span >= waitTime;
    }

    public void SetHasReviewed(bool _hasReviewed)
    {
        hasReviewed = _hasReviewed;
        MyPlayerPrefs.SetInt("HasReviewed", hasReviewed ? 1 : 0);
    }
}
