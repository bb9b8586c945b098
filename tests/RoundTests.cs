/*
 * Plays rounds frame by frame through GameHost. Play boots a level, taps the cover and waits for
 * the rescue state. Strokes are then drawn with Drag, DragAt, Hold or FingerStroke, from world
 * points turned into screen points. The tests read the farm grid, the nav mode and path, team
 * positions, the level state as it moves through opening, rescue, pick, back and leave, the UI
 * signs and the Sdk calls. Leader and Sufferer reread positions on each use, and timing is checked
 * against Time.time, so the frame counts given to RunUntil are only caps.
 */
using System;
using System.Linq;
using HeadlessPlayer;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

/// <summary>The round from the cover tap to the win or the lost retry.</summary>
public class RoundTests : GameTest
{
    static Vector3 Leader => G.level.rescuer0.transform.position;
    static Vector3 Sufferer => G.level.sufferer.transform.position;

    /// <summary>Boots the level, taps the cover and runs until the opening camera has handed over.</summary>
    void Play(int level)
    {
        Boot(level);
        GameHost.TapCover();
        GameHost.RunUntil(() => G.level.state == LevelState.rescue, 300);
        GameHost.Step();
        GameHost.Step();
    }

    /// <summary>Holds the mouse down on at(frame) (a world point, re-projected each frame) until the condition holds.</summary>
    static bool Hold(Func<int, Vector3> at, Func<bool> until, int maxFrames)
    {
        // f counts frames, so at(f) moves with time: with MoveTowards(start, end, 0.2f * f) the
        // press advances 0.2 units a frame. The button is held down on every frame, including the
        // last.
        int f = 0;
        return GameHost.RunUntil(() =>
        {
            Engine.SetMouse(Camera.main.WorldToScreenPoint(at(f++)), true);
            return until();
        }, maxFrames);
    }

    static void Near(Vector3 expected, Vector3 actual, float within = 1e-3f)
    {
        // Near compares by distance, so a gap on any axis fails it; the default tolerance is
        // 0.001.
        Assert.True(Vector3.Distance(expected, actual) < within, expected + " != " + actual);
    }

    [Fact]
    public void HintPlaysOnLevelsOneAndTwoAndTheFirstStrokeStopsIt()
    {
        // Level 1 plays hint Tutor0 and level 2 plays Tutor1; a stroke of 1 unit toward -z closes
        // the hint.
        Play(1);
        var tutor = G.ui.tutorUI;
        Assert.True(tutor.gameObject.activeSelf);
        Assert.Equal("Tutor0", tutor.anim.currentState);
        GameHost.Drag(Leader, Leader + new Vector3(0, 0, -1));
        Assert.False(tutor.gameObject.activeSelf);

        // Setup before each further Play starts a fresh game on the same prefs.
        GameHost.Setup(prefsDir);
        Play(2);
        Assert.Equal("Tutor1", G.ui.tutorUI.anim.currentState);
        Assert.True(G.ui.tutorUI.gameObject.activeSelf);

        // From level 3 on the hint stays closed unless the hint button opened it.
        GameHost.Setup(prefsDir);
        Play(4);
        Assert.False(G.ui.tutorUI.gameObject.activeSelf);
        Assert.Empty(Engine.errors);
    }

    [Fact]
    public void HelpSignLeavesAfterItsTimeOrOnTheFirstStrokeAndPraiseShowsAtTheSufferer()
    {
        Play(1);
        var help = G.ui.signs.Select(s => s.GetComponent<HelpMeSign>()).ToList();
        Assert.NotEmpty(help);
        Assert.All(help, h => Assert.NotNull(h));
        // The signs go out 0.75 to 0.85 s after the round starts and fire Out on their animators.
        // They are then destroyed, which Unity's null check on h detects.
        float shown = Time.time;
        Assert.True(GameHost.RunUntil(() => help.All(h => h.isOut), 120));
        Assert.InRange(Time.time - shown, 0.75f, 0.85f);
        Assert.All(help, h => Assert.Contains("Out", h.GetComponentInChildren<Animator>().triggers));
        Assert.True(GameHost.RunUntil(() => help.All(h => !h), 150));

        GameHost.Setup(prefsDir);
        Play(1);
        help = G.ui.signs.Select(s => s.GetComponent<HelpMeSign>()).ToList();
        shown = Time.time;
        float left = -1;
        // DragAt records the first time all signs are out, and returning false keeps the stroke
        // going to Sufferer; the stroke makes the signs leave within 0.2 s instead of on their
        // timer.
        GameHost.DragAt(0.2f, () =>
        {
            if (left < 0 && help.All(h => h.isOut))
                left = Time.time;
            return false;
        }, Leader, Sufferer);
        Assert.InRange(left - shown, 0f, 0.2f);

        // The first goal's position is read before the pick so the one WordSign among the signs
        // can be matched to it.
        var goal = G.goals[0].pos;
        Assert.True(GameHost.RunUntil(() => G.level.state == LevelState.pick, 300));
        var praise = G.ui.signs.Select(s => s ? s.GetComponent<WordSign>() : null).Single(w => w);
        Assert.Equal("太棒了!", praise.text.text);
        Assert.Equal(goal, praise.worldPos);
        Assert.Empty(Engine.errors);
    }

    [Fact]
    public void CameraFramesASmallMapOrPansThenFollowsTheFinger()
    {
        Boot();
        var cam = G.level.camFollower;
        // Level 1 needs no pan: the target is (3.2, 0, 3.84), the offset scale is 1, and nav runs
        // in shortest mode after the tap.
        Near(new Vector3(3.2f, 0, 3.84f), cam.targetPos);
        Assert.Equal(1f, cam.offsetScale);
        GameHost.TapCover();
        GameHost.Step();
        Assert.Equal(NavModule.Mode.shortest, G.nav.mode);

        GameHost.Setup(prefsDir);
        // Level 5 opens with a from_to pan that waits on the cover. It starts shifting 1.5 to 1.6
        // s after the tap and hands over to the finger pattern and followFinger nav at 3 to 3.1 s,
        // having moved more than 5 units along z.
        Boot(5);
        cam = G.level.camFollower;
        GameHost.RunUntil(() => false, 30);
        Assert.Equal(LevelState.opening, G.level.state);
        Assert.Equal(CameraFollower.Pattern.from_to, cam.pattern);
        Assert.Equal(0f, cam.shiftValue);
        var from = Camera.main.transform.position;
        GameHost.TapCover();
        float tap = Time.time;
        GameHost.RunUntil(() => cam.shiftValue > 0, 200);
        Assert.InRange(Time.time - tap, 1.5f, 1.6f);
        Assert.True(GameHost.RunUntil(() => G.level.state == LevelState.rescue, 200));
        Assert.InRange(Time.time - tap, 3f, 3.1f);
        Assert.Equal(CameraFollower.Pattern.finger, cam.pattern);
        Assert.Equal(NavModule.Mode.followFinger, G.nav.mode);
        var panned = Camera.main.transform.position;
        Assert.True(panned.z - from.z > 5, from + " -> " + panned);

        GameHost.Step();
        var start = Leader;
        // Down the screen into its bottom 40 %, where strokes steer the camera.
        GameHost.Drag(start, start + new Vector3(0, 0, -12));
        // After the drag, fingerObj1 lies at x 8 and below the stroke's start, and within 30
        // frames the camera moves down in z.
        Assert.Equal(8f, cam.fingerObj1.x);
        Assert.True(cam.fingerObj1.z < start.z, cam.fingerObj1.ToString());
        GameHost.RunUntil(() => false, 30);
        Assert.True(Camera.main.transform.position.z < panned.z, panned + " -> " + Camera.main.transform.position);
        Assert.Empty(Engine.errors);
    }

    [Fact]
    public void StrokeRaisesShallowCellsAndRebuildsTheTopQuads()
    {
        Play(1);
        var grid = G.level.farmGroup.globalGrid;
        var before = (byte[,])grid.Clone();
        // Quad [3,3] of the top layer starts hidden. At 6 cells per quad it covers cells 18 to 24,
        // which the stroke crosses.
        var quad = G.level.farmGroup.layers[0].quads[3, 3];
        Assert.False(quad.meshRenderer.enabled);
        var a = new Vector3(1, 0, 3);
        var b = new Vector3(5.4f, 0, 3);
        GameHost.Drag(a, b);

        int raised = 0;
        for (int x = 0; x < grid.GetLength(0); x++)
            for (int y = 0; y < grid.GetLength(1); y++)
                if (grid[x, y] != before[x, y])
                {
                    raised++;
                    Assert.Equal(7, before[x, y]);
                    Assert.Equal(8, grid[x, y]);
                    // A cell's centre is (x + 0.5) × 0.8/6: for cell 22 that is 22.5 × 0.1333 =
                    // 3.0, right on the stroke's z, so grid[22,22] is raised.
                    var cell = new Vector3((x + 0.5f) * 0.8f / 6, 0, (y + 0.5f) * 0.8f / 6);
                    // Only cells first at 7 become 8, and only within 0.81 of the line z = 3 and
                    // between x 0.2 and 6.2: the 1 to 5.4 segment widened by 0.8.
                    Assert.InRange(Mathf.Abs(cell.z - 3), 0, 0.81f);
                    Assert.InRange(cell.x, 0.2f, 6.2f);
                }
        Assert.InRange(raised, 300, 500);
        Assert.Equal(8, grid[22, 22]);
        Assert.True(quad.meshRenderer.enabled);
        Assert.NotEmpty(quad.meshFilter.mesh.triangles);
        Assert.True(G.paint.hasStartPaint);
        Assert.Empty(Engine.errors);
    }

    [Fact]
    public void StrokeOverLandOrDeepWaterOrFromAButtonPaintsNothing()
    {
        Play(24);
        var before = (byte[,])G.level.farmGroup.globalGrid.Clone();
        // Land on the team's island, then the deeper band left of the gap (height 6).
        GameHost.Drag(new Vector3(2.4f, 0, 6.4f), new Vector3(4, 0, 6.4f));
        GameHost.Drag(new Vector3(1.1f, 0, 3), new Vector3(1.3f, 0, 3));
        Assert.Equal(before, G.level.farmGroup.globalGrid);

        // Pressed on the retry button, then dragged across shallow water.
        GameHost.RunUntil(() => false, 30);
        // A press that begins on the retry button blocks painting for the drag that follows, and
        // it triggers no retry either.
        Engine.SetMouse(Engine.ScreenCenter((RectTransform)G.ui.retryBtn.button.transform), true);
        GameHost.Step();
        GameHost.Drag(new Vector3(2.4f, 0, 3), new Vector3(5, 0, 3));
        Assert.Equal(before, G.level.farmGroup.globalGrid);
        Assert.False(G.paint.hasStartPaint);
        Assert.Equal(0, G.level.retryCount);
        Assert.Empty(Engine.errors);
    }

    // On a phone the stroke comes from a finger.
    [Fact]
    public void OnAPhoneAFingerStrokePaintsAndWinsWhileAMouseDragPaintsNothing()
    {
        // The platform is set before Play. A mouse drag then changes nothing, while a finger
        // stroke paints and wins within 1500 frames.
        Settings.platform = RuntimePlatform.Android;
        Play(1);
        var before = (byte[,])G.level.farmGroup.globalGrid.Clone();
        GameHost.Drag(Leader, Sufferer);
        Assert.Equal(before, G.level.farmGroup.globalGrid);

        FingerStroke(Camera.main.WorldToScreenPoint(Leader), Leader, Sufferer);
        Assert.NotEqual(before, G.level.farmGroup.globalGrid);
        Assert.True(GameHost.RunUntil(() => G.ui.completePage.activeSelf, 1500));
        Assert.Empty(Engine.errors);
    }

    // Shortest mode.
    [Fact]
    public void TeamWalksTheNavPathWithTheSecondBearerBehind()
    {
        Play(1);
        var start = Leader;
        GameHost.Drag(start, Sufferer);
        Assert.True(GameHost.RunUntil(() => G.nav.findGoalIdx == 0 && G.nav.moveDis > 1.5f, 60));
        var r0 = Leader;
        var r1 = G.level.rescuer1.transform.position;
        // The leader walks toward -z by moveDis, up to 0.2 short of it, with x fixed at 3.2;
        // rescuer1 trails 3.2 units behind along +z, and the stretcher sits midway between them.
        Assert.InRange(start.z - r0.z - G.nav.moveDis, -0.2f, 0.01f);
        Assert.Equal(3.2f, r0.x, 2);
        Near(r0 + new Vector3(0, 0, 3.2f), r1, 0.05f);
        var mid = G.level.stretcher.transform.position;
        Assert.Equal((r0.x + r1.x) / 2, mid.x, 3);
        Assert.Equal((r0.z + r1.z) / 2, mid.z, 3);
        GameHost.Step();
        Assert.True(Leader.z < r0.z);
        Assert.Empty(Engine.errors);
    }

    // FollowFinger mode. One continuous stroke, held on the sufferer, so the leader reaches
    // the sufferer before any path search ran (findGoalIdx is still -1).
    [Fact]
    public void FollowFingerWalksTheDrawnLineAndAHeldStrokeStillPicksUp()
    {
        Play(5);
        Assert.Equal(NavModule.Mode.followFinger, G.nav.mode);
        var start = Leader;
        var end = Sufferer;
        float offLine = 0;
        bool overran = false;
        // The press moves 0.2 a frame from start and then stays on end. The check tracks the
        // leader's largest x drift and flags an overrun if, before the goal is found, moveDis
        // passes the larger of the drawn length minus 2 and 3.2. For a drawn length of 10, that
        // limit is 8.
        Assert.True(Hold(f => Vector3.MoveTowards(start, end, 0.2f * f), () =>
        {
            offLine = Mathf.Max(offLine, Mathf.Abs(Leader.x - start.x));
            overran |= !G.nav.hasFollowFingerFindGoal && G.nav.moveDis > Mathf.Max(G.nav.pathDrawer.totalLen - 2, 3.2f) + 1e-3f;
            return G.level.state == LevelState.pick;
        }, 200));
        Assert.True(Leader.z < start.z - 10);
        Assert.InRange(offLine, 0, 0.05f);
        Assert.False(overran);
        // The goal is found exactly once and no path search ran. Keeping the press on end still
        // brings the back state within 60 frames.
        Assert.Single(Engine.log, "Find Goal!!!");
        Assert.Equal(-1, G.nav.findGoalIdx);
        Assert.True(Hold(f => end, () => G.level.state == LevelState.back, 60));
        Assert.Empty(Engine.errors);
    }

    // The win, and its analytics.
    [Fact]
    public void ReachingTheSuffererPicksUpCarriesBackAndWins()
    {
        Play(1);
        GameHost.Drag(Leader, Sufferer);
        Assert.True(GameHost.RunUntil(() => G.level.state == LevelState.pick, 300));
        // After pick the cracker shows. In back, the sufferer rides the stretcher with its head
        // float at 0. In leave, the leader is within 0.2 of rescuer1's origin and the stretcher is
        // on the sufferer.
        Assert.True(G.ui.completeCracker.activeSelf);
        Assert.True(GameHost.RunUntil(() => G.level.state == LevelState.back, 60));
        Assert.True(G.level.stretcher.isCarrySufferer);
        Assert.Equal(0f, G.level.sufferer.GetComponentInChildren<Animator>().GetFloat("Head_Horizontal_f"));
        Assert.True(GameHost.RunUntil(() => G.level.state == LevelState.leave, 300));
        Near(G.level.rescuer1.originPos, Leader, 0.2f);
        Assert.InRange(Vector3.Distance(Sufferer, G.level.stretcher.transform.position), 0, 0.01f);

        var heli = G.level.helicopter;
        // The helicopter flies, the complete page opens, and rescuer0 is hidden.
        Assert.True(GameHost.RunUntil(() => G.ui.completePage.activeSelf, 200));
        Assert.True(heli.isFlying);
        Assert.Contains("Fly", heli.anim.triggers);
        Assert.False(G.level.rescuer0.gameObject.activeSelf);
        Assert.Contains("游戏胜利", Engine.log);
        Assert.Contains("ADManager.OpenAd level_win", Sdk.calls);
        // The duration event must come directly after FinishLevel, and its last space-separated
        // token must parse to a number above 0.
        int fin = Sdk.calls.ToList().IndexOf("TjManager.FinishLevel level_1");
        Assert.True(fin >= 0);
        Assert.StartsWith("TjManager.TJCustomEvent um_plus_game_level_game_duration ", Sdk.calls[fin + 1]);
        Assert.True(double.Parse(Sdk.calls[fin + 1].Split(' ').Last()) > 0);
        Assert.Empty(Engine.errors);
    }

    // The loss, and its analytics.
    [Fact]
    public void BombKillsTheTeamFadesFailsAndRetriesWithoutHelpSign()
    {
        Play(24);
        // Level 24's bomb kills both rescuers, fires Action, and pushes rescuer0 upward.
        var bomb = G.level.traps.OfType<Bomb>().Single();
        GameHost.Drag(Leader, Sufferer);
        Assert.True(GameHost.RunUntil(() => G.level.rescuer0.isDead, 300));
        Assert.True(G.level.rescuer1.isDead);
        Assert.Contains("Action", bomb.anim.triggers);
        Assert.Contains(G.level.rescuer0.rigid.forces, f => f.force.y > 0);
        float dead = Time.time;
        // The failure is logged 0.8 to 0.85 s after the death, while the fade is about half
        // opaque.
        Assert.True(GameHost.RunUntil(() => Engine.log.Contains("过关失败"), 120));
        Assert.InRange(Time.time - dead, 0.8f, 0.85f);
        Assert.InRange(G.ui.sceneSwiftUI.background.color.a, 0.45f, 0.55f);
        // The fade lies over the HUD: Retry can't be tapped, the automatic retry follows.
        Assert.False(Engine.Tap(G.ui.retryBtn.button));
        Assert.Contains("ADManager.OpenAd level_fail", Sdk.calls);
        int fail = Sdk.calls.ToList().IndexOf("TjManager.FailLevel level_24");
        Assert.True(fail >= 0);
        Assert.StartsWith("TjManager.TJCustomEvent um_plus_game_level_game_duration ", Sdk.calls[fail + 1]);

        // The automatic retry raises retryCount. Ten frames later the round is back in rescue,
        // with the team alive at its origin, the bomb re-armed, no signs and shortest mode.
        Assert.True(GameHost.RunUntil(() => G.level.retryCount == 1, 120));
        GameHost.RunUntil(() => false, 10);
        Assert.Equal(LevelState.rescue, G.level.state);
        Assert.False(G.level.rescuer0.isDead);
        Near(G.level.rescuer0.originPos, Leader);
        Assert.False(G.level.traps.OfType<Bomb>().Single().hasExploded);
        Assert.Empty(G.ui.signs);
        Assert.Equal(NavModule.Mode.shortest, G.nav.mode);
        Assert.Empty(Engine.errors);
    }

    [Fact]
    public void CoinAndDiamondOnTheRouteFlyToTheBarAndCount()
    {
        Play(2);
        var stars = G.stars.starParent.GetComponentsInChildren<Star>();
        // Level 2 holds one coin and one diamond. Walking the route collects both, hides them and
        // sets both labels to 1.
        Assert.Equal(new[] { Star.Type.coin, Star.Type.diamond }, stars.Select(s => s.type).OrderBy(t => t));
        GameHost.Drag(Leader, Sufferer);
        Assert.True(GameHost.RunUntil(() => G.record.levelCoinCount == 1 && G.record.levelDiamondCount == 1, 300));
        Assert.All(stars, s => Assert.False(s.gameObject.activeSelf));
        Assert.Equal("1", G.ui.topBar.coinLabel.text);
        Assert.Equal("1", G.ui.topBar.diamondLabel.text);
        Assert.Empty(Engine.errors);
    }

    [Fact]
    public void ThemeAndOceanFollowTheLevel()
    {
        // Each pair is a level and its ocean: 0 normal, 1 cartoon, 2 dynamic. Level 6 is the
        // winter level, with the winter earth material, bgColor1, and iceMan shown instead of
        // beachMan.
        foreach (var (level, ocean) in new[] { (1, 0), (6, 1), (7, 2) })
        {
            GameHost.Setup(prefsDir);
            Boot(level);
            var lv = G.level;
            bool winter = level == 6;
            var top = lv.farmGroup.layers[0];
            Assert.Same(winter ? G.prefab.earthMats_winter[0] : G.prefab.earthMats[0], top.quadMat);
            Assert.Equal(winter ? lv.bgColor1 : lv.bgColor0, lv.camFollower.camera.backgroundColor);
            Assert.Equal(winter, lv.sufferer.iceMan.activeSelf);
            Assert.NotEqual(winter, lv.sufferer.beachMan.activeSelf);
            var og = lv.oceanGroup;
            Assert.Equal(new[] { ocean == 0, ocean == 1, ocean == 2 },
                new[] { og.ocean_normal.gameObject.activeSelf, og.ocean_cartoon.gameObject.activeSelf, og.ocean_dynamic.gameObject.activeSelf });
        }
        // Level 7's 6.4 x 9.6 map: the low-poly water is padded to 38.4 x 57.6.
        var water = G.level.oceanGroup.ocean_dynamic;
        Assert.Equal(28, water.sizeX);
        Assert.Equal(42, water.sizeZ);
        // The water is centred under the map at half of 6.4 by 9.6 and lowered to -0.18.
        Near(new Vector3(3.2f, -0.18f, 4.8f), water.transform.localPosition);
        Assert.Empty(Engine.errors);
    }
}
