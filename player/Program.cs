// The headless player: boots the game on the engine stand-in, plays the saved level the way a
// player does (tap the cover, one stroke from the team to the sufferer, wait for the win, tap
// Next) and prints the game's log with a few lines of its own.
// Usage: dotnet run --project player [-- --data <PlayerPrefs folder>] [--fresh]
using System;
using System.Diagnostics;
using System.IO;
using UnityEngine;
using UnityEngine.StandIn;

namespace HeadlessPlayer
{
    public static class Program
    {
        /// <summary>
        /// 60 * 120 = 7200, the frame cap given to PlayToWin.
        /// </summary>
        const int FrameLimit = 60 * 120;

        /// <summary>
        /// These hold the values Watch saw on its previous call, so it prints only changes.
        /// lastComplete starts false, matching the complete page, which is built inactive.
        /// </summary>
        static LevelState lastState;
        static int lastCoins;
        static int lastDiamonds;
        static bool lastComplete;

        public static int Main(string[] args)
        {
            // The default folder under the user's profile. --data replaces it with a full path.
            string data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "RescueStandIn");
            bool fresh = false;
            for (int i = 0; i < args.Length; i++)
            {
                // --data takes the next argument. If it comes last with no value, it falls through
                // to the usage message and exit code 2, as does any unknown argument.
                if (args[i] == "--data" && i + 1 < args.Length)
                {
                    data = Path.GetFullPath(args[++i]);
                }
                else if (args[i] == "--fresh")
                {
                    fresh = true;
                }
                else
                {
                    Console.Error.WriteLine("usage: Player [--data <folder>] [--fresh]");
                    return 2;
                }
            }
            // --fresh deletes the saved prefs file before the folder is handed to GameHost.Setup.
            // If the file is absent, nothing happens.
            if (fresh && File.Exists(Path.Combine(data, "PlayerPrefs.json")))
            {
                File.Delete(Path.Combine(data, "PlayerPrefs.json"));
            }

            var clock = Stopwatch.StartNew();
            Engine.echoLog = true;
            try
            {
                GameHost.Setup(data);
                Say("PlayerPrefs in " + data + (fresh ? " (fresh)" : ""));
                GameHost.Boot();
                int level = G.levelManager.GetCurrentLevelIdx();
                var farm = G.level.farmGroup;
                Say("level " + level + " shown: map " + farm.quadNumX + "x" + farm.quadNumY + " quads, tutor " + G.levelManager.GetCurrentTutorIdx()
                    + ", state " + G.level.state);
                // Seeding lastState with the state after boot makes Watch report only later
                // transitions. Watch is installed only after boot, so boot frames are never
                // checked.
                lastState = G.level.state;
                GameHost.onFrame = Watch;

                if (!GameHost.PlayToWin(FrameLimit))
                {
                    return Fail("level " + level + " was not won within " + FrameLimit + " frames (state " + G.level.state + ")");
                }
                Say("won level " + level + ": diamonds " + G.record.levelDiamondCount + ", coins " + G.record.levelCoinCount);
                GameHost.Tap(G.ui.nextLevelBtn);
                // Waits at most 120 frames for both the black screen and the complete page to be
                // gone. The result is not checked, since the saved index is checked below.
                GameHost.RunUntil(() => !G.ui.blackScreen.activeSelf && !G.ui.completePage.activeSelf, 120);
                Engine.SendApplicationMessage("OnApplicationQuit");
                // Read after the quit message, so the check covers whatever was stored up to and
                // including quit handling.
                int saved = PlayerPrefs.GetInt("CurrLevelIdx00", 0);
                Say("tapped Next: level " + G.levelManager.GetCurrentLevelIdx() + " shown, saved CurrLevelIdx " + saved
                    + ", wallet diamonds " + G.record.diamondCount + ", coins " + G.record.coinCount);
                // The run passes only if the saved index is exactly one more than the level won;
                // winning level 3 must save 4.
                if (saved != level + 1)
                {
                    return Fail("CurrLevelIdx saved as " + saved + ", expected " + (level + 1));
                }
                // The exit code is 0 even when errors were collected; they are only counted here.
                Say("errors: " + Engine.errors.Count + "; " + Time.frameCount + " frames, " + clock.ElapsedMilliseconds + " ms");
                return 0;
            }
            catch (Exception e)
            {
                // Any exception while booting or playing becomes a failure report with exit code
                // 1.
                return Fail(e.ToString());
            }
        }

        static void Watch()
        {
            // Called once per frame. It does nothing until a level exists.
            var level = G.level;
            if (level == null)
            {
                return;
            }
            if (level.state != lastState)
            {
                Say("state " + lastState + " -> " + level.state);
                lastState = level.state;
            }
            if (G.record.levelCoinCount != lastCoins || G.record.levelDiamondCount != lastDiamonds)
            {
                // The counters also drop to 0 when a level starts: only a rise is a pickup.
                bool picked = G.record.levelCoinCount > lastCoins || G.record.levelDiamondCount > lastDiamonds;
                // Both counters are updated on any change, so a drop is absorbed silently. Coins
                // going 3 to 0 at level start prints nothing, and a later 0 to 1 prints a pickup.
                lastCoins = G.record.levelCoinCount;
                lastDiamonds = G.record.levelDiamondCount;
                if (picked)
                {
                    Say("picked up: coins " + lastCoins + ", diamonds " + lastDiamonds);
                }
            }
            bool complete = G.ui.completePage.activeSelf;
            if (complete != lastComplete)
            {
                Say(complete ? "complete page shown" : "complete page hidden");
                lastComplete = complete;
            }
        }

        static void Say(string line)
        {
            // The time prefix, with two decimals, appears only once time has moved past zero.
            Console.WriteLine("[player] " + (Time.time > 0 ? Time.time.ToString("0.00") + "s " : "") + line);
        }

        static int Fail(string message)
        {
            Say("FAILED: " + message);
            // Every error collected by Engine is printed after the failure line, and the exit code
            // is always 1.
            foreach (var e in Engine.errors)
            {
                Console.WriteLine("[player] error: " + e);
            }
            return 1;
        }
    }
}
