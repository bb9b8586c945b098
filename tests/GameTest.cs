using System;
using System.IO;
using System.Linq;
using HeadlessPlayer;
using UnityEngine;
using UnityEngine.StandIn;

/// <summary>
/// Starts each test from a fresh stand-in and fresh game statics, with PlayerPrefs in a new
/// temporary folder, and boots the game through the player's scenes.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly string prefsDir = Path.Combine(Path.GetTempPath(), "rescue-tests", Guid.NewGuid().ToString("N"));

    protected GameTest()
    {
        GameHost.Setup(prefsDir);
    }

    /// <summary>The world point of a map pixel (0.8/6 units a pixel).</summary>
    protected static Vector3 Px(float x, float y)
    {
        return new Vector3(x / 6f * 0.8f, 0, y / 6f * 0.8f);
    }

    /// <summary>The i-th trap of the type in the shown level.</summary>
    protected static T Trap<T>(int i = 0) where T : Component
    {
        return G.level.traps.OfType<T>().ElementAt(i);
    }

    /// <summary>A value the game saved through MyPlayerPrefs (-1 when none).</summary>
    protected static int Saved(string key) => PlayerPrefs.GetInt(key + "00", -1);

    /// <summary>The bundled level files (src/Resources/LevelData).</summary>
    protected static string BundledLevels => Path.Combine(GameHost.DataPath, "Resources", "LevelData");

    /// <summary>The data folder's level files and the thumbnails beside it, in the test's folder.</summary>
    protected string DiskLevels => Path.Combine(prefsDir, "Game", "Data", "Resources", "LevelData");

    protected string DiskThumbs => Path.Combine(prefsDir, "Game", "Thumb");

    /// <summary>Makes DiskLevels and DiskThumbs and has the game read its levels from them (after GameHost.Setup).</summary>
    protected void UseDiskLevels()
    {
        Directory.CreateDirectory(DiskLevels);
        Directory.CreateDirectory(DiskThumbs);
        G.useDiskLevelData = true;
        Settings.dataPath = Path.Combine(prefsDir, "Game", "Data");
    }

    /// <summary>Bundled level n in DiskLevels, one text of its JSON replaced, read from there (after GameHost.Setup).</summary>
    protected void UseDiskLevel(int n, string oldText, string newText)
    {
        UseDiskLevels();
        var bundled = Path.Combine(BundledLevels, "Level" + n);
        File.Copy(bundled + ".png", Path.Combine(DiskLevels, "Level" + n + ".png"));
        File.WriteAllText(Path.Combine(DiskLevels, "Level" + n + ".txt"), File.ReadAllText(bundled + ".txt").Replace(oldText, newText));
    }

    /// <summary>A finger put down at the screen point start, moved along from..to (world) and lifted at to.</summary>
    protected static void FingerStroke(Vector2 start, Vector3 from, Vector3 to)
    {
        Engine.SetTouch(start, 0, TouchPhase.Began);
        GameHost.Step();
        for (float t = 0.05f; t <= 1f; t += 0.05f)
        {
            Engine.SetTouch(Camera.main.WorldToScreenPoint(Vector3.Lerp(from, to, t)), 0, TouchPhase.Moved);
            GameHost.Step();
        }
        Engine.SetTouch(Camera.main.WorldToScreenPoint(to), 0, TouchPhase.Ended);
        GameHost.Step();
        Engine.ClearTouches();
    }

    /// <summary>Boots with the given level saved as the current one.</summary>
    protected void Boot(int level = 1)
    {
        if (level != 1)
        {
            MyPlayerPrefs.SetInt("CurrLevelIdx", level);
        }
        GameHost.Boot();
    }

    /// <summary>A new start of the game on the same PlayerPrefs folder.</summary>
    protected void Reboot()
    {
        GameHost.Setup(prefsDir);
        GameHost.Boot();
    }

    public void Dispose()
    {
        try
        {
            Directory.Delete(prefsDir, true);
        }
        catch (IOException)
        {
        }
    }
}
