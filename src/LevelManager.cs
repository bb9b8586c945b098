/*
 * Keeps the ordered list of levels and moves between them. Scan builds levelIdxs with a tutor id
 * and a thumbnail slot per entry, either from a disk loader object or from the built-in level
 * data, then builds the looping order. Levels are reached either by a level number, which past
 * G.currMaxLevelIdx wraps into that loop order, or by a real index looked up in levelIdxs. Both
 * paths end in GotoListIdx, which loads the level and can restart it, and then save the number
 * under "CurrLevelIdx". Scan must run before any Goto call, since those index the lists it fills.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LevelManager
{
    /// <summary>
    /// Disk levels are never used on mobile, whatever G.useDiskLevelData says.
    /// </summary>
    public static bool useDiskLevelData
    {
        get
        {
            if (Application.isMobilePlatform)
            {
                // ignore on mobile
                return false;
            }
            return G.useDiskLevelData;
        }
    }

    // pc地图顺序列表
    public List<int> levelIdxs = new List<int>();
    // 教学关卡顺序列表
    public List<int> tutorIdxs = new List<int>();
    // 缩略图列表
    public List<Texture2D> thumbs = new List<Texture2D>();
    // pc地图总数
    public int totalLevelCount;
    // pc地图顺序列表内在线顺序码
    public int currListIdx;
    // pc地图顺序列表内在线关卡码
    public int currLevelIdx;
    // 教学关卡顺序
    public int currTutorIdx;
    // 临时关卡标志
    public bool hasGotoLevel;

    // 循环模式
    public List<int> loopLevelIdxs = new List<int>();

    LocalLevelLoader localLevelLoader;

    public void Scan()
    {
        levelIdxs.Clear();
        tutorIdxs.Clear();
        thumbs.Clear();

        if (useDiskLevelData)
        {
            // from disk
            if (!localLevelLoader)
            {
                var go = new GameObject("LocalLevelLoader");
                localLevelLoader = go.AddComponent<LocalLevelLoader>();
                GameObject.DontDestroyOnLoad(go);
            }
            localLevelLoader.Scan();
            levelIdxs.AddRange(localLevelLoader.levelIdxList);

            // tutors and thumbs for pc
            for (int i = 0; i < levelIdxs.Count; ++i)
            {
                tutorIdxs.Add(-1);
                thumbs.Add(null);
            }
            localLevelLoader.ScanTutorIdxAndThumbs(tutorIdxs, thumbs);
        }
        else
        {
            var levelData = G.levelData;
            levelData.Refresh();
            for (int i = 0; i < levelData.datas.Length; ++i)
            {
                levelIdxs.Add(levelData.datas[i].levelIdx);
            }

            // tutors and thumbs for pc
            for (int i = 0; i < levelIdxs.Count; ++i)
            {
                // default tutor id for pc to -1
                var levelDataItem = G.levelData.datas[i];
                var data = LevelMakerUtility.GetDefaultData();
                string levelText = null;
                if (levelDataItem != null && levelDataItem.txt != null)
                {
                    levelText = levelDataItem.txt.text;
                }
                if (!string.IsNullOrEmpty(levelText))
                {
                    try
                    {
                        JsonUtility.FromJsonOverwrite(levelText, data);
                    }
                    catch
                    {
                        Debug.LogErrorFormat("Wrong Format : " + levelDataItem.name);
                    }
                }
                tutorIdxs.Add(data.tutorID);
                // default thumb for pc to null
                thumbs.Add(null);
            }
        }
        totalLevelCount = levelIdxs.Count;

        ScanLoopLevelIdxs();
    }
    /// <summary>
    /// Orders levels from G.skipedLevelCount up to G.currMaxLevelIdx - 1 by remainder mod 3; e.g.
    /// skip 2 and max 8 give [3, 6, 4, 7, 2, 5].
    /// </summary>
    private void ScanLoopLevelIdxs() {
        loopLevelIdxs.Clear();
        for (int i = G.skipedLevelCount; i < G.currMaxLevelIdx; i ++) {
            if (i % 3 == 0) {
                loopLevelIdxs.Add(i);
            }
        }
        for (int i = G.skipedLevelCount; i < G.currMaxLevelIdx; i ++) {
            if (i % 3 == 1) {
                loopLevelIdxs.Add(i);
            }
        }
        for (int i = G.skipedLevelCount; i < G.currMaxLevelIdx; i ++) {
            if (i % 3 == 2) {
                loopLevelIdxs.Add(i);
            }
        }
    }

    public void GotoSavedLevel()
    {
        // Any stored value above 0 passes HasLevelIdx; mobile treats it as a level number, other
        // platforms as a real index.
        int savedLevelIdx = MyPlayerPrefs.GetInt("CurrLevelIdx", 1);
        if (HasLevelIdx(savedLevelIdx))
        {
            if (Application.isMobilePlatform)
            {
                GotoLevelIdx(savedLevelIdx, true);
            }
            else
            {
                GotoRealIdx(savedLevelIdx, true);
            }
        }
        else
        {
            GotoListIdx(0, true);
        }
    }

    public void GotoLevelIdx(int levelIdx, bool startAsNew)
    {
        var listIdx = LevelIdxToListIdx(levelIdx);
        if (listIdx >= 0)
        {
            currLevelIdx = levelIdx;
            
            GotoListIdx(listIdx, startAsNew);
            //储存关卡数据
            MyPlayerPrefs.SetInt("CurrLevelIdx", currLevelIdx);  
            Debug.Log("储存关卡数据+GotoLevelIdx：" + currLevelIdx);
        } else
        {
            Debug.LogError("Can't Find Level Idx:" + levelIdx);
        }
    }

    //跳过其他而直接到达指定关卡
    public void GotoRealIdx(int realIdx, bool startAsNew)
    {
        var listIdx = RealIdxToListIdx(realIdx);
        if (listIdx >= 0)
        {
            currLevelIdx = realIdx;

            GotoListIdx(listIdx, startAsNew);
            Debug.Log("储存关卡数据+GotoRealIdx：" + currLevelIdx);
            //储存关卡数据
            MyPlayerPrefs.SetInt("CurrLevelIdx", currLevelIdx);
        } else
        {
            Debug.LogError("Can't Find Level Idx:" + realIdx);
            // An unknown real index falls back to the first list entry and saves 1.
            currLevelIdx = 1;
            listIdx = 0;
            GotoListIdx(listIdx, startAsNew);
            Debug.Log("储存关卡数据+GotoRealIdx：" + currLevelIdx);
            MyPlayerPrefs.SetInt("CurrLevelIdx", currLevelIdx);
        }
    }

    public int RealIdxToListIdx(int realIdx)
    {
        for (var i = 0; i < levelIdxs.Count; ++i)
        {
            if (levelIdxs[i] == realIdx)
            {
                return i;
            }
        }
        return -1;
    }

    public int LevelIdxToListIdx(int levelIdx) {
        // Level numbers start at 1, so up to the max they map straight to list index number - 1; 0
        // or below yields a negative index, which callers reject.
        if (levelIdx <= G.currMaxLevelIdx) {
            return levelIdx - 1;
        }
        // Past the max, the number cycles through loopLevelIdxs, whose entries are used as list
        // indices; e.g. with skip 2 and max 8, level 9 gives (9 - 8 - 1) % 6 = 0, entry 3, and
        // level 15 wraps to 0 again.
        int loopIdx = ((levelIdx - G.currMaxLevelIdx - 1) % (G.currMaxLevelIdx - G.skipedLevelCount));
        return loopLevelIdxs[loopIdx];
    }

    void GotoListIdx(int listIdx, bool startAsNew)
    {
        // listIdx must have an entry in tutorIdxs and in the level data or loader list.
        hasGotoLevel = true;

        currListIdx = listIdx;

        currTutorIdx = tutorIdxs[listIdx];

        if (useDiskLevelData)
        {
            localLevelLoader.LoadLevelListIdx(listIdx);
        } else
        {
            var levelDataItem = G.levelData.datas[listIdx];

            var levelText = levelDataItem.txt != null ? levelDataItem.txt.text : null;
            // Built-in levels load their texture from Resources under levelDataPathInGame plus the
            // item's name.
            var texture = Resources.Load<Texture2D>(LocalLevelLoader.levelDataPathInGame + levelDataItem.name);
            G.levelMaker.LoadLevel(levelText, texture);
        }

        if (startAsNew)
        {
            G.level.StartAsNew();
        }
    }

    public void PrevLevel()
    {
        currLevelIdx -= 1;
        // Numbers never go below 1; NextLevel has no upper bound because large numbers wrap in
        // LevelIdxToListIdx.
        if (currLevelIdx < 1)
        {
            currLevelIdx = 1;
        }
        GotoLevelIdx(currLevelIdx, true);
    }

    public void NextLevel()
    {
        currLevelIdx += 1;
        GotoLevelIdx(currLevelIdx, true);
    }

    public void PrevRealLevel()
    {
        currListIdx -= 1;
        if (currListIdx < 0)
        {
            // Real-level stepping wraps around both ends of levelIdxs.
            currListIdx = levelIdxs.Count - 1;
        }
        currLevelIdx = levelIdxs[currListIdx];
        GotoRealIdx(currLevelIdx, true);
    }

    public void NextRealLevel()
    {
        currListIdx += 1;
        if (currListIdx >= levelIdxs.Count)
        {
            currListIdx = 0;
        }
        currLevelIdx = levelIdxs[currListIdx];
        GotoRealIdx(currLevelIdx, true);
    }

    public void PreSaveNextLevelIdx() {
        int nextLevelIdx = currLevelIdx + 1;
        Debug.Log("储存关卡数据+PreSaveNextLevelIdx：" + currLevelIdx);
        // Saves the following number without loading it, so the next GotoSavedLevel opens that
        // level.
        MyPlayerPrefs.SetInt("CurrLevelIdx", nextLevelIdx);
    }

    public void RestartLevel(bool startAsNew)
    {
        // Reloads the current list entry; currLevelIdx and the saved number are left as they are.
        GotoListIdx(currListIdx, startAsNew);
    }

    public bool HasLevelIdx(int levelIdx)
    {
        return levelIdx > 0;
    }

    public int GetRealLevelIdx()
    {
        return levelIdxs[currListIdx];
    }

    public int GetCurrentLevelIdx() {
        return this.currLevelIdx;
    }

    public int GetCurrentTutorIdx() {
        return this.currTutorIdx;
    }
}
