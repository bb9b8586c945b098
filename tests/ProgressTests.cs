/*
 * Each test drives a booted game through GameTest helpers, then reads the level manager's indexes,
 * saved prefs, built level objects, UI labels and recorded Sdk calls. Boot(n) starts on level n.
 * Reboot, and GameHost.Setup followed by Boot, restart on the same prefs directory, so saved
 * values carry over. Settings.platform is set between Setup and Boot. Scenes lists the build index
 * of each loaded scene.
 */
using System.Linq;
using HeadlessPlayer;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using Xunit;

// The round end to end: boot order, level list and progress, level build, complete page, Next and
// the wallet, the cover and its analytics, retry.
public class ProgressTests : GameTest
{
    static int[] Scenes() => Enumerable.Range(0, SceneManager.sceneCount).Select(i => SceneManager.GetSceneAt(i).buildIndex).ToArray();

    [Fact]
    public void UISceneJoinsTheBootSceneThenScene2AndTheBlackScreenHidesAFrameAfterTheLoad()
    {
        // After one step the UI scene, index 1, has joined the boot scene, and no level exists
        // yet.
        Engine.LoadFirstScene(0);
        GameHost.Step();
        Assert.Equal(new[] { 0, 1 }, Scenes());
        Assert.Equal("UIScene", SceneManager.GetSceneAt(1).name);
        Assert.Null(G.level);
        var ui = G.ui;
        // The next step leaves scene 2 alone, active, while the same G.ui object stays in use.
        GameHost.Step();
        Assert.Equal(new[] { 2 }, Scenes());
        Assert.Equal(2, SceneManager.GetActiveScene().buildIndex);
        Assert.True(ui != null && G.ui == ui && G.level != null);
        // On the frame that sets hasGotoLevel the black screen is still up; it hides on the
        // following frame.
        Assert.True(GameHost.RunUntil(() => G.levelManager.hasGotoLevel, 5));
        Assert.True(ui.blackScreen.activeSelf);
        GameHost.Step();
        Assert.False(ui.blackScreen.activeSelf);
        Assert.True(ui.coverPage.gameObject.activeInHierarchy);
        Assert.NotNull(G.levelMaker);
        Assert.Equal(1, G.levelManager.currLevelIdx);
        Assert.Equal((Px(24, 34), Px(24, 58)), (G.level.rescuer0.originPos, G.level.rescuer1.originPos));
        Assert.Equal(G.level.sufferer.originPos, G.goals.GetGoalPosArr()[0]);
        Assert.Equal("关卡 1", ui.topBar.levelLabel.text);
        Assert.Empty(Engine.errors);
    }

    [Fact]
    public void LevelListResumeFallbackAndLoopedLevels()
    {
        // tutorIdxs holds -1 for list entries that have no hint; level 2 sits at list index 1 and
        // uses hint index 1.
        Boot(2);
        var lm = G.levelManager;
        Assert.Equal(Enumerable.Range(1, 160), lm.levelIdxs);
        Assert.Equal(new[] { 0, 1, -1, 2 }, lm.tutorIdxs.Take(4));
        Assert.Equal((2, 1, 1), (lm.currLevelIdx, lm.currListIdx, lm.currTutorIdx));
        Assert.Equal("关卡 2", G.ui.topBar.levelLabel.text);
        Assert.Equal(2, Saved("CurrLevelIdx"));
        Assert.Empty(Engine.errors);

        // An id the level list lacks: level 1 is built and saved.
        MyPlayerPrefs.SetInt("CurrLevelIdx", 999);
        Reboot();
        Assert.Equal((1, 0), (G.levelManager.currLevelIdx, G.levelManager.currListIdx));
        Assert.Equal(1, Saved("CurrLevelIdx"));
        // The fallback logs exactly this one error.
        Assert.Equal(new[] { "Can't Find Level Idx:999" }, Engine.errors);

        // On a phone the saved value is a play index: 161 is the first entry of the loop list.
        MyPlayerPrefs.SetInt("CurrLevelIdx", 161);
        GameHost.Setup(prefsDir);
        // The platform is set between Setup and Boot so the Android reading of the saved value
        // applies: 161 lands at list index 3 and hint index 2, on a farm of 10 × 14 quads.
        Settings.platform = RuntimePlatform.Android;
        GameHost.Boot();
        Assert.Equal((161, 3, 2), (G.levelManager.currLevelIdx, G.levelManager.currListIdx, G.levelManager.currTutorIdx));
        Assert.Equal((10, 14), (G.level.farmGroup.quadNumX, G.level.farmGroup.quadNumY));
        Assert.Equal("关卡 161", G.ui.topBar.levelLabel.text);
        Assert.Equal(161, Saved("CurrLevelIdx"));
        Assert.Empty(Engine.errors);
    }

    [Fact]
    public void TheRoundsObjectsComeFromTheLevelFiles()
    {
        // Level 23's objects all come from its files. The stones and stars are read in child
        // order, and the second stone is turned to 252° about y.
        Boot(23);
        var level = G.level;
        Assert.Equal(Px(24, 34), level.rescuer0.originPos);
        Assert.Equal(Px(24, 58), level.rescuer1.originPos);
        Assert.Equal(Px(24, 9), level.sufferer.originPos);
        Assert.Equal(Px(12, 46), level.helicopter.transform.position);
        // The sufferer, then the brighter goal (scanned second), then the dimmer one.
        Assert.Equal(new[] { Px(24, 9), Px(32.5f, 52.5f), Px(32.5f, 40.5f) }, G.goals.GetGoalPosArr().Take(3));
        var stones = Enumerable.Range(0, level.stoneParent.childCount).Select(i => level.stoneParent.GetChild(i)).ToArray();
        Assert.Equal(new[] { Px(10, 36), Px(36, 60) }, stones.Select(s => s.position));
        Assert.Equal(252f, stones[1].localRotation.eulerAngles.y, 3);
        var stars = G.stars.starParent.GetComponentsInChildren<Star>();
        Assert.Equal(new[] { (Star.Type.diamond, Px(20, 25)), (Star.Type.coin, Px(24, 22)) },
            stars.Select(s => (s.type, s.transform.position)));
        // Trap lumps left to right take traps[0] (monkey, aimed at marker 0) and traps[1] (bomb).
        Assert.Equal(2, level.traps.Count);
        var monkey = Assert.IsType<Monkey>(level.traps[0]);
        Assert.Equal(Px(6, 50), monkey.transform.position);
        // The monkey's targetPos is the position of the marker lump.
        Assert.Equal(Px(44, 4), monkey.targetPos);
        Assert.Equal(Px(42, 20), Assert.IsType<Bomb>(level.traps[1]).transform.position);
        Assert.Empty(Engine.errors);
    }

    [Fact]
    public void AnImageWithoutTheSuffererLogsAndStillLoads()
    {
        Boot();
        // Every pixel whose red value is 190 is zeroed before loading. The load then logs "can't
        // find sufferer" once, still builds the traps and stars, and the state still reaches
        // rescue.
        var tex = Resources.Load<Texture2D>("LevelData/Level23");
        var px = tex.GetPixels32();
        for (int i = 0; i < px.Length; i++)
        {
            if (px[i].r == 190)
            {
                px[i].r = 0;
            }
        }
        var noSufferer = new Texture2D(tex.width, tex.height);
        noSufferer.SetPixels32(px);
        G.levelMaker.LoadLevel(G.levelData.datas[22].txt.text, noSufferer);
        GameHost.Step();

        Assert.Equal(new[] { "can't find sufferer" }, Engine.errors);
        // The rest of the file is built after the error: level 1 has no traps and no stars.
        Assert.Equal(2, G.level.traps.Count);
        Assert.Equal(2, G.stars.starParent.GetComponentsInChildren<Star>().Length);
        Assert.Equal(LevelState.rescue, G.level.state);
    }

    [Fact]
    public void CoverTapShowsTheTopBarAndStartsTheLevel()
    {
        // The wallet counts are saved before Boot, so the top bar shows 5 and 7 once the cover
        // goes.
        MyPlayerPrefs.SetInt("DiamondCount", 5);
        MyPlayerPrefs.SetInt("CoinCount", 7);
        Boot(3);
        // The cover lies over the HUD.
        Assert.False(Engine.Tap(G.ui.retryBtn.button));
        // Tapping the cover hides it, clears isCoverShow, shows the top bar and logs the start.
        GameHost.TapCover();

        Assert.False(G.ui.coverPage.gameObject.activeSelf);
        Assert.False(G.ui.isCoverShow);
        var bar = G.ui.topBar;
        Assert.True(bar.gameObject.activeInHierarchy);
        Assert.Equal(("关卡 3", "5", "7"), (bar.levelLabel.text, bar.diamondLabel.text, bar.coinLabel.text));
        Assert.Contains("开始游戏3", Engine.log);
        // The analytics order is a custom level event, StartLevel, then the status and duration
        // events, both at 0.
        Assert.Equal(new[]
        {
            "TjManager.TJCustomEvent level_3 关卡3",
            "TjManager.StartLevel level_3",
            "TjManager.TJCustomEvent um_plus_game_level_game_status 0",
            "TjManager.TJCustomEvent um_plus_game_level_game_duration 0",
        }, Sdk.calls.Where(c => c.StartsWith("TjManager")).ToArray());
        Assert.Empty(Engine.errors);
    }

    [Fact]
    public void RetryRebuildsTheLevelAndDropsItsCoins()
    {
        Boot(2);
        GameHost.TapCover();
        // delayStart is waited out so the team can move, and the coin is moved onto the leader so
        // it is picked up within 120 frames.
        Assert.True(GameHost.RunUntil(() => !G.level.delayStart, 10));
        var coin = G.stars.starParent.GetComponentsInChildren<Star>().Single(s => s.type == Star.Type.coin);
        coin.transform.position = G.level.rescuer0.transform.position;
        Assert.True(GameHost.RunUntil(() => G.record.levelCoinCount == 1, 120));

        // After Retry, retryCount is 1 and the round's coin count and label are back to 0. One
        // live coin stands at its start again, and an ad call is recorded.
        GameHost.Tap(G.ui.retryBtn.button);

        Assert.Equal(1, G.level.retryCount);
        Assert.Equal((0, "0"), (G.record.levelCoinCount, G.ui.topBar.coinLabel.text));
        var coins = G.stars.starParent.GetComponentsInChildren<Star>().Where(s => s.type == Star.Type.coin && !s.isDead);
        Assert.Equal(Px(24, 21), Assert.Single(coins).transform.position);
        Assert.Contains("点击重新开始", Engine.log);
        Assert.Contains("ADManager.OpenAd restart_game", Sdk.calls);
        Assert.Empty(Engine.errors);
    }

    [Fact]
    public void NextBanksTheStarsLoadsTheNextLevelAndTheWalletSurvivesANewBoot()
    {
        Boot(2);
        // PlayToWin plays level 2 to its end within 3000 frames, and that round collects one
        // diamond and one coin.
        Assert.True(GameHost.PlayToWin(3000));
        Assert.True(G.ui.nextLevelBtn.gameObject.activeInHierarchy);
        Assert.Equal((1, 1), (G.record.levelDiamondCount, G.record.levelCoinCount));

        // Next adds the round's stars to the saved wallet, zeroes the round counts, then loads and
        // saves level 3 and records its StartLevel.
        GameHost.Tap(G.ui.nextLevelBtn);

        Assert.False(G.ui.completePage.activeSelf);
        Assert.Equal(3, G.levelManager.currLevelIdx);
        Assert.Equal(3, Saved("CurrLevelIdx"));
        Assert.Equal((1, 1), (Saved("DiamondCount"), Saved("CoinCount")));
        Assert.Equal((0, 0), (G.record.levelDiamondCount, G.record.levelCoinCount));
        Assert.Contains("关卡3", Engine.log);
        Assert.Contains("TjManager.StartLevel level_3", Sdk.calls);
        Assert.Empty(Engine.errors);

        // After Reboot, level 3 and the 1 and 1 wallet come back from prefs.
        Reboot();
        Assert.Equal(3, G.levelManager.currLevelIdx);
        Assert.Equal((1, 1), (G.record.diamondCount, G.record.coinCount));
        Assert.Empty(Engine.errors);
    }
}
