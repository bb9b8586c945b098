/*
 * Finds level files in a folder next to the game data and loads them as local URLs through
 * UnityWebRequest. Scan builds the sorted list of level numbers from the Level*.png files present.
 * ScanTutorIdxAndThumbs then starts two coroutines per level that fill the caller's tutorial-id
 * and thumbnail lists by list position. CheckIsAllDone refreshes the level select screen once
 * every per-level flag is set. LoadLevel reads a level's text and image one after the other into
 * shared fields and passes both to G.levelMaker.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

public class LocalLevelLoader : MonoBehaviour
{
    public static string levelDataPathEditor = "/Resources/LevelData/";
    public static string levelDataPathInGame = "LevelData/";
    public static string levelDataPathMac = "/../../Level/";
    public static string levelDataPathWindows = "/../../Level/";

    public static string levelThumbPathEditor = "/../Thumb/";
    public static string levelThumbPathMac = "/../../Thumb/";
    public static string levelThumbPathWindows = "/../../Thumb/";

    /// <summary>
    /// Mac and Windows players use the Mac or Windows path, which climbs two levels above
    /// Application.dataPath; every other platform, including the editor, uses the editor path.
    /// </summary>
    public static string levelDataPath
    {
        get
        {
            RuntimePlatform platform = Application.platform;
            if (platform == RuntimePlatform.OSXPlayer)
            {
                return levelDataPathMac;
            }
            if (platform == RuntimePlatform.WindowsPlayer)
            {
                return levelDataPathWindows;
            }
            return levelDataPathEditor;
        }
    }
    public static string levelThumbPath
    {
        get
        {
            RuntimePlatform platform = Application.platform;
            if (platform == RuntimePlatform.OSXPlayer)
            {
                return levelThumbPathMac;
            }
            if (platform == RuntimePlatform.WindowsPlayer)
            {
                return levelThumbPathWindows;
            }
            return levelThumbPathEditor;
        }
    }

    public List<int> levelIdxList = new List<int>();

    private string currLevelName;

    private string txt;
    private Texture2D tex;

    public void Scan()
    {
        DirectoryInfo di = new DirectoryInfo(Application.dataPath + levelDataPath);

        levelIdxList.Clear();

        // Strips the 5-character "Level" prefix and the extension, e.g. "Level12.png" becomes "12"
        // and then 12; names whose middle part is not an integer are skipped.
        foreach (var item in di.GetFiles("Level*.png"))
        {
            string content = item.Name;
            content = content.Substring(5);
            content = content.Substring(0, content.LastIndexOf('.'));
            int idx;
            if (int.TryParse(content, out idx))
            {
                levelIdxList.Add(idx);
            }
        }

        // Ascending order, so list positions follow level numbers.
        levelIdxList.Sort((a, b) => a.CompareTo(b));
    }

    /// <summary>
    /// One flag per entry of levelIdxList; CheckIsAllDone reports completion only when every flag
    /// in both arrays is true.
    /// </summary>
    private bool[] scanTutorIdxDoneArr = new bool[0];
    private bool[] scanThumbsDoneArr = new bool[0];

    public void ScanTutorIdxAndThumbs(List<int> tutorIdxs, List<Texture2D> thumbs)
    {
        // Resizing keeps earlier flags, so all are reset to false below before a new scan starts.
        if (scanTutorIdxDoneArr.Length != levelIdxList.Count)
        {
            System.Array.Resize(ref scanTutorIdxDoneArr, levelIdxList.Count);
        }

        if (scanThumbsDoneArr.Length != levelIdxList.Count)
        {
            System.Array.Resize(ref scanThumbsDoneArr, levelIdxList.Count);
        }


        for (int i = 0; i < levelIdxList.Count; i++)
        {
            scanTutorIdxDoneArr[i] = false;
            scanThumbsDoneArr[i] = false;
        }

        for (int i = 0; i < levelIdxList.Count; i++)
        {
            int levelIdx = levelIdxList[i];
            // Both coroutines run at the same time and may finish in any order; each writes only
            // its own slot i.
            StartCoroutine(_ScanTutorIdx(i, levelIdx, tutorIdxs));
            StartCoroutine(_ScanThumbs(i, levelIdx, thumbs));
        }
    }

    IEnumerator _ScanTutorIdx(int i, int levelIdx, List<int> tutorIdxs)
    {
        string tutorPath = "file://" + Application.dataPath + levelDataPath + "Level" + levelIdx + ".txt";

        // Start a download of the given URL
        UnityWebRequest uwr = UnityWebRequest.Get(tutorPath);

        // Wait for download to complete
        yield return uwr.SendWebRequest();

        // Starts from default data, so a missing file or bad JSON still yields the default tutorID
        // for that level.
        LevelFileData data = LevelMakerUtility.GetDefaultData();
        // Decode txt
        string txt = null;
        if (uwr.isNetworkError || uwr.isHttpError)
        {
            Debug.LogError(uwr.error);
        }
        else
        {
            txt = uwr.downloadHandler.text;
        }
        uwr.Dispose();

        if (!string.IsNullOrEmpty(txt))
        {
            try
            {
                // FromJsonOverwrite replaces only the fields present in the text and keeps
                // defaults for the rest.
                JsonUtility.FromJsonOverwrite(txt, data);
            }
            catch
            {
                Debug.LogErrorFormat("Wrong Format : Level{0}", levelIdx);
            }
        }

        // The caller's list must already hold a slot for every level; a slot past its Count is not
        // written and its flag stays false, so completion is never reported.
        if (i < tutorIdxs.Count)
        {
            tutorIdxs[i] = data.tutorID;
            scanTutorIdxDoneArr[i] = true;

            CheckIsAllDone();
        }
    }

    IEnumerator _ScanThumbs(int i, int levelIdx, List<Texture2D> thumbs)
    {
        string thumbPath;
        thumbPath = "file://" + Application.dataPath + levelThumbPath + "Thumb" + levelIdx + ".png";

        // Start a download of the given URL
        UnityWebRequest uwr = UnityWebRequestTexture.GetTexture(thumbPath);


        // Wait for download to complete
        yield return uwr.SendWebRequest();

        // Decode img
        Texture2D tex = null;
        if (!(uwr.isNetworkError || uwr.isHttpError))
        {
            // A failed thumbnail load stores null but still marks the slot done, so one missing
            // image does not block completion.
            tex = DownloadHandlerTexture.GetContent(uwr);
        }
        uwr.Dispose();

        if (i < thumbs.Count)
        {
            thumbs[i] = tex;
            scanThumbsDoneArr[i] = true;

            CheckIsAllDone();
        }
    }

    /// <summary>
    /// Called after every single completion and rescans both arrays; with no levels, no coroutine
    /// runs and this is never called.
    /// </summary>
    void CheckIsAllDone()
    {
        bool isAllDone = true;

        for (int i = 0; i < scanTutorIdxDoneArr.Length; i++)
        {
            if (!scanTutorIdxDoneArr[i])
            {
                isAllDone = false;
                break;
            }
        }
        for (int i = 0; i < scanThumbsDoneArr.Length; i++)
        {
            if (!scanThumbsDoneArr[i])
            {
                isAllDone = false;
                break;
            }
        }

        if (isAllDone)
        {
            if (G.ui.levelSelectUI.gameObject.activeSelf)
            {
                G.ui.levelSelectUI.Refresh();
            }
            // Unloads assets no longer referenced once all scans have finished.
            Resources.UnloadUnusedAssets();
        }
    }

    public void LoadLevelListIdx(int listIdx)
    {
        // Maps a list position to a level number, e.g. list [1, 3, 7] and listIdx 2 loads Level7.
        int levelIdx = levelIdxList[listIdx];

        LoadLevel(levelIdx);
    }

    public void LoadLevel(int levelIdx)
    {
        currLevelName = "Level" + levelIdx;

        // Cleared first so a failed request passes null to the level maker rather than the
        // previous level's data.
        txt = null;
        tex = null;
        StartCoroutine(_LoadLevel());
    }

    IEnumerator _LoadLevel()
    {
        // The text is loaded first, then the image; level maker gets both only after both requests
        // end.
        yield return LoadTxt();
        yield return LoadImg();
        G.levelMaker.LoadLevel(txt, tex);
    }

    IEnumerator LoadTxt()
    {
        string txtPath = "file://" + Application.dataPath + levelDataPath + currLevelName + ".txt";

        // Start a download of the given URL
        UnityWebRequest uwr = UnityWebRequest.Get(txtPath);

        // Wait for download to complete
        yield return uwr.SendWebRequest();

        // Decode
        if (uwr.isNetworkError || uwr.isHttpError)
        {
            Debug.LogError(uwr.error);
        }
        else
        {
            txt = uwr.downloadHandler.text;
        }
        uwr.Dispose();
    }

    IEnumerator LoadImg()
    {
        string imgPath = "file://" + Application.dataPath + levelDataPath + currLevelName + ".png";

        // Start a download of the given URL
        UnityWebRequest uwr = UnityWebRequestTexture.GetTexture(imgPath);

        // Wait for download to complete
        yield return uwr.SendWebRequest();

        // Decode img
        if (uwr.isNetworkError || uwr.isHttpError)
        {
            Debug.LogError(uwr.error);
        }
        else
        {
            tex = DownloadHandlerTexture.GetContent(uwr);
            // Point filtering samples each pixel without blending, which keeps the image's exact
            // pixel colors.
            tex.filterMode = FilterMode.Point;
        }
        uwr.Dispose();
    }
}
