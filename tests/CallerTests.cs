/*
 * Drives the game's caller and developer entry points on a booted game and checks their effects on
 * time scale, level index, saved prefs, gizmo drawing, Android dialogs and textures. Each test
 * boots through GameTest, then acts through key presses, direct calls or frame steps. Press
 * registers a key and advances exactly one frame, so the game's update reads the key on that
 * frame. VulcanoLevel supplies one shared level built from level 1's files plus a trap, used by
 * both the gizmo test and the level-build test. Every test ends by requiring an empty error log,
 * unless it names the one error it expects.
 */
using System.Linq;
using HeadlessPlayer;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

/// <summary>Entry points the code offers to a caller or a developer build, called on the running game.</summary>
public class CallerTests : GameTest
{
    /// <summary>
    /// One step per press is what lets chained presses each be seen on their own frame.
    /// </summary>
    static void Press(KeyCode key)
    {
        Engine.PressKey(key);
        GameHost.Step();
    }

    /// <summary>Level 1 as its files give it, with a vulcano (and its trap lump) added by the caller.</summary>
    static LevelFileData VulcanoLevel()
    {
        var data = LevelMakerUtility.TextureAndJsonToData(G.levelData.datas[0].txt.text,
            Resources.Load<Texture2D>(LocalLevelLoader.levelDataPathInGame + "Level1"));
        // Lump bounds are grid cells: cells 40 to 44 in x and 20 to 24 in y give centres 42 and
        // 22, which later place the vulcano.
        data.lumps = data.lumps.Append(new Lump { type = LumpType.trap, minX = 40, maxX = 44, minY = 20, maxY = 24 }).ToArray();
        // The single trap entry pairs with the single trap lump, and its radiusMax of 3 becomes
        // the vulcano's rangeMax.
        data.traps = new[] { new TrapData { type = "vulcano", radiusMin = 1, radiusMax = 3, angleMax = 90 } };
        return data;
    }

    [Fact]
    public void GoldFingerKeysSetSpeedSwitchRestartAndWipe()
    {
        // Starting on level 160, the last one, lets the arrow keys show the wrap in both
        // directions.
        Boot(160);
        MyGoldFinger.Setup();
        // F is held through the next presses, and number keys change the time scale only while it
        // is down: 3 gives 2, 1 gives 0.5, 4 gives 5 and 2 gives 1.
        Engine.SetKey(KeyCode.F, true);
        Press(KeyCode.Alpha3);
        Assert.Equal(2f, Time.timeScale);
        Press(KeyCode.Alpha1);
        Assert.Equal(0.5f, Time.timeScale);
        Press(KeyCode.Alpha4);
        Assert.Equal(5f, Time.timeScale);
        Press(KeyCode.Alpha2);
        Assert.Equal(1f, Time.timeScale);
        // With F released, Alpha3 leaves the scale at 1.
        Engine.SetKey(KeyCode.F, false);
        Press(KeyCode.Alpha3);
        Assert.Equal(1f, Time.timeScale);

        // From 160 the right arrow wraps to 1 and the saved index follows; the left arrow from 1
        // wraps back to 160.
        Press(KeyCode.RightArrow);
        Assert.Equal(1, G.levelManager.currLevelIdx);
        Assert.Equal(1, MyPlayerPrefs.GetInt("CurrLevelIdx", 0));
        Press(KeyCode.LeftArrow);
        Assert.Equal(160, G.levelManager.currLevelIdx);
        Assert.Equal(160, MyPlayerPrefs.GetInt("CurrLevelIdx", 0));

        // The rescuer is pushed 3 units from its start and retryCount is set to 4, so the test can
        // see F2 reset both: the count to 1 and the position to originPos.
        var rescuer = G.level.rescuer0;
        rescuer.transform.position = rescuer.originPos + new Vector3(3f, 0f, 0f);
        G.level.retryCount = 4;
        Press(KeyCode.F2);
        Assert.Equal(1, G.level.retryCount);
        Assert.Equal(rescuer.originPos, rescuer.transform.position);

        // After F9 the two keys read back as the -1 default, and the log records the DeleteAll
        // call.
        Press(KeyCode.F9);
        Assert.All(new[] { "CurrLevelIdx00", "CurrLevelIdx01" }, key => Assert.Equal(-1, PlayerPrefs.GetInt(key, -1)));
        Assert.Contains("PlayerPrefs.DeleteAll", Engine.log);
        Assert.Empty(Engine.errors);
    }

    [Fact]
    public void GizmosShowOnDesktopPlayersToggleWithF1AndDrawTrapRanges()
    {
        // The platform is set before Boot; on this desktop player gizmos start out shown.
        Settings.platform = RuntimePlatform.WindowsPlayer;
        Boot();
        Assert.True(GizmoManager.Show);
        // Loading the vulcano level and stepping one frame gives the camera a frame in which to
        // draw the trap's ranges.
        G.levelMaker.LoadLevel(VulcanoLevel());
        GameHost.Step();
        // Two angle lines and two 18-sided circles, drawn by the camera and then cleared.
        Assert.Equal(76, GL.vertices.Count);
        Assert.Empty(GizmoManager.lines);

        // F1 hides the gizmos, saves 0 under ShowGizmos and stops all drawing.
        Press(KeyCode.F1);
        Assert.False(GizmoManager.Show);
        Assert.Equal(0, PlayerPrefs.GetInt("ShowGizmos", -1));
        Assert.Empty(GL.vertices);

        // Setup and Boot on the same prefs directory read back the saved 0, so gizmos start hidden
        // even on desktop; F1 then shows them and saves 1.
        GameHost.Setup(prefsDir);
        Settings.platform = RuntimePlatform.WindowsPlayer;
        GameHost.Boot();
        Assert.False(GizmoManager.Show);
        Press(KeyCode.F1);
        Assert.True(GizmoManager.Show);
        Assert.Equal(1, PlayerPrefs.GetInt("ShowGizmos", -1));

        Reboot();
        Assert.False(GizmoManager.Show);
        Assert.Empty(Engine.errors);
    }

    [Fact]
    public void PhotoPieceSwitchesSkinsWithNumberKeys()
    {
        Boot();
        var piece = G.showPiece.rescuer0;
        // Setting isForPhoto enables skin switching by number key: Alpha2 shows model1 and hides
        // model0, and Alpha9 returns to model0 with CH_Woman active and CH_FireFighter inactive.
        piece.isForPhoto = true;
        Press(KeyCode.Alpha2);
        Assert.True(piece.model1.activeSelf);
        Assert.False(piece.model0.activeSelf);
        Press(KeyCode.Alpha9);
        Assert.True(piece.model0.activeSelf);
        Assert.True(piece.model0.transform.Find("CH_Woman").gameObject.activeSelf);
        Assert.False(piece.model0.transform.Find("CH_FireFighter").gameObject.activeSelf);
        Assert.Empty(Engine.errors);
    }

    [Fact]
    public void DataTestLogsTheSampleLevelJson()
    {
        Boot();
        // One step after DataTest is added, its sample level json is in the log. The last line
        // starting with a brace is parsed: it lists a vulcano and then a steam trap, and it has no
        // grid field.
        new GameObject("DataTest").AddComponent<DataTest>();
        GameHost.Step();
        var json = JObject.Parse(Engine.log.Last(l => l.StartsWith("{")));
        Assert.Equal(new[] { "vulcano", "steam" }, json["traps"].Select(t => (string)t["type"]));
        Assert.Null(json["grid"]);
        Assert.Empty(Engine.errors);
    }

    [Fact]
    public void EditorHelpersRefreshTheFarmAndAssignTheCameraOffset()
    {
        Boot();
        var farm = G.level.farmGroup;
        // The grid is cloned so the later comparison reads the old values, whichever array the
        // refresh leaves in globalGrid.
        var before = (byte[,])farm.globalGrid.Clone();
        // Growing quadNumX and setting refresh makes the next frame rebuild the farm. The flag
        // clears itself, and the grid width becomes quadNumX × 6 + 1 (for 10 quads, 61 cells).
        // Cell [24,40] keeps its value, and every layer gets quadNumX columns of quads.
        farm.quadNumX += 1;
        farm.refresh = true;
        GameHost.Step();
        Assert.False(farm.refresh);
        Assert.Equal(farm.quadNumX * 6 + 1, farm.globalGrid.GetLength(0));
        Assert.Equal(before[24, 40], farm.globalGrid[24, 40]);
        Assert.All(farm.layers, l => Assert.Equal(farm.quadNumX, l.quads.GetLength(0)));

        // With isPlaying false the follower takes its editor path: assignOffsetByFloor clears
        // itself, and the offset is worked out from the current position without moving the
        // follower.
        Settings.isPlaying = false;
        var follower = G.level.camFollower;
        follower.transform.position = new Vector3(5f, 10f, 0f);
        follower.assignOffsetByFloor = true;
        GameHost.Step();
        Assert.False(follower.assignOffsetByFloor);
        Assert.Equal(new Vector3(5f, 10f, 0f), follower.transform.position);
        // The offset has x 0, y equal to the height 10, and z = -10 / tan 70°; tan 70° ≈ 2.747, so
        // z ≈ -3.640.
        Assert.Equal(0f, follower.offset.x, 4);
        Assert.Equal(10f, follower.offset.y, 4);
        Assert.Equal(-10f / (float)System.Math.Tan(70 * System.Math.PI / 180), follower.offset.z, 3);
        Assert.Empty(Engine.errors);
    }

    [Fact]
    public void ReviewDialogOpensTheStoreOnYes()
    {
        Boot();
        var answers = new System.Collections.Generic.List<bool>();
        // The dialog is built through Android objects: the setTitle argument's first constructor
        // argument carries the title text, and show is called once.
        ReviewManager.ShowReivew(answers.Add);
        var title = (AndroidJavaObject)AndroidJavaObject.ArgsOf("setTitle").Single()[0];
        Assert.Equal("Enjoying " + Settings.productName + " ?", title.constructorArgs[0]);
        Assert.Single(AndroidJavaObject.ArgsOf("show"));

        ((AndroidJavaProxy)AndroidJavaObject.ArgsOf("setPositiveButton").Single()[1]).Invoke("onClick", null, -1);
        Assert.Equal(new[] { "market://details?id=" + Settings.identifier }, Settings.openedUrls);
        ((AndroidJavaProxy)AndroidJavaObject.ArgsOf("setNegativeButton").Single()[1]).Invoke("onClick", null, -2);
        Assert.Equal(new[] { true, false }, answers);
        Assert.Single(Settings.openedUrls);
        Assert.Empty(Engine.errors);
    }

    /// <summary>
    /// Kit is a target that Fabric.Runtime.Fabric.Initialize can find by name; starts counts the
    /// calls that reach its private static Start.
    /// </summary>
    class Kit
    {
        internal static int starts;

        static void Start()
        {
            starts++;
        }
    }

    [Fact]
    public void FabricStartsNoKitOnDesktopAndCallsKitsItCanResolve()
    {
        Boot();
        // On desktop, the call with no argument creates no Android object whose log line mentions
        // fabric.
        Fabric.Runtime.Fabric.Initialize();
        Assert.DoesNotContain(AndroidJavaObject.log, l => l.Contains("fabric"));

        // Only the first of the three names resolves to both a type and a method, so starts ends
        // at 1. An unknown type or method is skipped without logging an error.
        Kit.starts = 0;
        Fabric.Runtime.Fabric.Initialize("CallerTests+Kit, Tests.Start");
        Fabric.Runtime.Fabric.Initialize("No.Such.Kit.Start");
        Fabric.Runtime.Fabric.Initialize("CallerTests+Kit, Tests.NoSuchMethod");
        Assert.Equal(1, Kit.starts);
        Assert.Empty(Engine.errors);
    }

    [Fact]
    public void ScreenShotHidesTheGizmosOnce()
    {
        Boot();
        // Gizmos start hidden here, so F1 shows them first. The first screenshot hides them. After
        // a frame F1 shows them again, and the second screenshot leaves them shown.
        Press(KeyCode.F1);
        Assert.True(GizmoManager.Show);
        G.screenCapture.TakeScreenShot();
        Assert.False(GizmoManager.Show);
        GameHost.Step();
        Press(KeyCode.F1);
        G.screenCapture.TakeScreenShot();
        Assert.True(GizmoManager.Show);
        Assert.Empty(Engine.errors);
    }

    [Fact]
    public void SignatureIsCorrectOnDesktopButNotOnAnUnsignedDevice()
    {
        Boot();
        // On desktop the check passes without asking Android for package info.
        Assert.True(SignatureVerify.IsCorrect());
        Assert.Empty(AndroidJavaObject.ArgsOf("getPackageInfo"));

        // On Android, with this argument, the check asks getPackageInfo with flag 64, gets no
        // signature, logs that, and leaves myHash at 0.
        Settings.platform = RuntimePlatform.Android;
        Assert.False(SignatureVerify.IsCorrect("xiaomi"));
        Assert.Equal(64, AndroidJavaObject.ArgsOf("getPackageInfo").Single()[1]);
        Assert.Contains("没有获得签名", Engine.log);
        Assert.Equal(0, SignatureVerify.myHash);
        Assert.Empty(Engine.errors);
    }

    [Fact]
    public void FarmSnapshotSavesAndLoadsTheGrid()
    {
        Boot();
        var farm = G.level.farmGroup;
        var data = farm.GetComponent<FarmData>();
        int nx = farm.globalGridSizeX, ny = farm.globalGridSizeY;
        var grid = (byte[,])farm.globalGrid.Clone();
        // One cell of a cloned grid, x 3 and y 5, is changed before saving; the texture is stored
        // row by row, so that cell becomes pixel 5 × nx + 3.
        grid[3, 5] = 0x10 | 7;
        data.displayQuad.gameObject.SetActive(true);
        data.Save(grid, nx, ny, 6.4f, 9.6f);

        var pixel = data.tex.GetPixels32()[5 * nx + 3];
        Assert.Equal(210, pixel.r);
        Assert.Equal(255, pixel.g);
        Assert.Same(data.tex, data.displayQuad.material.textures["_MainTex"]);
        // The display quad is centred on the map: half of 6.4 by 9.6 is (3.2, 0, 4.8).
        Assert.Equal(new Vector3(3.2f, 0f, 4.8f), data.displayQuad.transform.localPosition);
        // Load fills a fresh array through ref, and the result must equal the saved grid, changed
        // cell included.
        var loaded = new byte[nx, ny];
        data.Load(ref loaded, nx, ny);
        Assert.Equal(grid, loaded);

        data.HideDisplayQuad();
        Assert.False(data.displayQuad.gameObject.activeSelf);
        Assert.Empty(Engine.errors);
    }

    [Fact]
    public void LevelControlBuildsACallersLevelAndFallsBackOrWraps()
    {
        Boot();
        G.levelMaker.LoadLevel(VulcanoLevel());
        var vulcano = Assert.IsType<Vulcano>(Assert.Single(G.level.traps));
        // With 0.8/6 units per cell, the lump centres 42 and 22 give x = 42 × 0.8/6 = 5.6 and z =
        // 22 × 0.8/6 ≈ 2.93.
        Assert.Equal(new Vector3(5.6f, 0f, 22f / 6f * 0.8f), vulcano.transform.position);
        Assert.Equal(3f, vulcano.rangeMax);
        Assert.Empty(Engine.errors);

        // An unknown id logs one error, then builds and saves level 1 at list index 0, which drops
        // the caller's vulcano.
        G.levelManager.GotoRealIdx(999, true);
        Assert.Equal(new[] { "Can't Find Level Idx:999" }, Engine.errors);
        Assert.Equal(1, G.levelManager.currLevelIdx);
        Assert.Equal(0, G.levelManager.currListIdx);
        Assert.Equal(1, MyPlayerPrefs.GetInt("CurrLevelIdx", 0));
        Assert.Empty(G.level.traps);

        // From level 1, PrevRealLevel wraps to 160.
        G.levelManager.PrevRealLevel();
        Assert.Equal(160, G.levelManager.currLevelIdx);
        Assert.Equal(160, MyPlayerPrefs.GetInt("CurrLevelIdx", 0));
    }

    [Fact]
    public void PrevLevelStopsAtLevelOne()
    {
        Boot();
        // PrevLevel does not wrap: at 1 it stays at 1, and from 3 it goes to 2, with the saved
        // index and the top bar label following.
        G.levelManager.PrevLevel();
        Assert.Equal((1, 1), (G.levelManager.currLevelIdx, MyPlayerPrefs.GetInt("CurrLevelIdx", 0)));
        Assert.Equal("关卡 1", G.ui.topBar.levelLabel.text);
        Assert.Empty(Engine.errors);

        G.levelManager.GotoLevelIdx(3, true);
        G.levelManager.PrevLevel();
        Assert.Equal((2, 2), (G.levelManager.currLevelIdx, MyPlayerPrefs.GetInt("CurrLevelIdx", 0)));
        Assert.Equal("关卡 2", G.ui.topBar.levelLabel.text);
    }
}
