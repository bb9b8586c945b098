using System;
using System.IO;
using HeadlessPlayer;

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
