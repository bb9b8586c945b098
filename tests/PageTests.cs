using System;
using System.IO;
using System.Linq;
using HeadlessPlayer;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

// Pages and the skin economy, and levels from disk; the free button's return after an unlock is
// asserted for the rescuer skins (and the helicopter skins tap the free button after a purchase too).
public class PageTests : GameTest
{
    /// <summary>
    /// Makes an ad slot both ready and successful, so a button that plays it reaches its reward.
    /// </summary>
    static void Ad(string slot)
    {
        Sdk.SetAdReady(slot, true);
        Sdk.SetAdSucceeds(slot, true);
    }

    /// <summary>A new start on the same PlayerPrefs at the given level; before runs after the reset.</summary>
    void Start(int level, Action before = null)
    {
        // Setup comes first because before runs after the reset; ad flags, G switches and disk
        // folders set in before then last into the boot.
        GameHost.Setup(prefsDir);
        before?.Invoke();
        // MyPlayerPrefs stores under the key plus "00", which is what Saved reads back; Boot then
        // opens this level.
        MyPlayerPrefs.SetInt("CurrLevelIdx", level);
        GameHost.Boot();
    }

    /// <summary>The developer way in: the top bar's level button, then level select's skin button.</summary>
    static void OpenSkinPage()
    {
        // The cover is tapped away only while shown, so the helper works right after boot and
        // again later in the same test.
        if (G.ui.coverPage.gameObject.activeSelf)
        {
            GameHost.TapCover();
        }
        // Every test calling this sets G.canShowUISelect in its before hook before the top bar's
        // level button is tapped.
        GameHost.Tap(G.ui.topBar.levelBtn);
        GameHost.Tap(G.ui.levelSelectUI.skinBtn);
    }

    /// <summary>The unlock page shown over the skin page takes a tap once its skin has scaled in.</summary>
    static void DismissUnlockPage()
    {
        // Engine.Tap returning false shows the skin page's close button takes no tap while the
        // unlock page is over it; the 60 frames let the skin scale in before the unlock button
        // answers.
        Assert.False(Engine.Tap(G.ui.skinPage.closeBtn));
        Engine.Frames(60);
        GameHost.Tap(G.ui.unlockPage.button);
        Assert.False(G.ui.unlockPage.gameObject.activeSelf);
    }

    /// <summary>Runs until the swipe view rests and the purchase buttons have switched, then checks the page.</summary>
    static void Page(int page)
    {
        var p = G.ui.skinPage;
        // Both conditions are needed: the view may stop before the purchase buttons finish scaling
        // back to one; 300 steps is the cap.
        Assert.True(GameHost.RunUntil(() => p.swipeView.state == SwipeView.State.stop && p.purchaseBtnContainer.transform.localScale == Vector3.one, 300));
        // One more step lets the views and purchase buttons switch to the page that was settled
        // on.
        GameHost.Step();
        Assert.Equal(page, p.swipeView.currPage);
        // Page 0 shows only the rescuer view and its purchase button, page 1 only the
        // helicopter's.
        Assert.Equal((page == 0, page == 1), (p.rescuerView.activeSelf, p.heliView.activeSelf));
        Assert.Equal((page == 0, page == 1), (p.purchaseBtn0.activeSelf, p.purchaseBtn1.activeSelf));
    }

    [Fact]
    public void SkipButtonRestartsTheLevelWithTheHintAfterAWatchedAd()
    {
        Boot(4);
        // At level 4 with no ad ready the skip button stays hidden.
        Assert.False(G.ui.skipBtn.button.gameObject.activeSelf);

        // Levels 1 and 2 never slide it in.
        Start(2, () => Sdk.SetAdReady("dj_mfzs", true));
        var button = G.ui.skipBtn.button;
        GameHost.TapCover();
        Engine.Frames(30);
        Assert.True(button.gameObject.activeSelf);
        // On level 2 it is active but rests at x 150; on level 4 below it slides in to x 0.
        Assert.Equal(150f, button.transform.localPosition.x);

        Start(4, () => Sdk.SetAdReady("dj_mfzs", true));
        button = G.ui.skipBtn.button;
        GameHost.TapCover();
        Engine.Frames(30);
        Assert.Equal(0f, button.transform.localPosition.x);
        // The ad is ready but not set to succeed: the failure is logged, the level does not
        // restart and no hint opens.
        GameHost.Tap(button);
        Assert.Contains("提示广告播放失败", Engine.log);
        Assert.Equal(0, G.level.retryCount);
        Assert.False(G.ui.tutorUI.isOpen);

        // With success the level restarts (retryCount 1) and the hint plays its Tutor2 state; 30
        // frames later the button is back at 150.
        Sdk.SetAdSucceeds("dj_mfzs", true);
        GameHost.Tap(button);
        Assert.Contains("提示广告播放成功", Engine.log);
        Assert.Equal(1, G.level.retryCount);
        Assert.True(GameHost.RunUntil(() => G.ui.tutorUI.gameObject.activeSelf, 300));
        Assert.Equal("Tutor2", G.ui.tutorUI.anim.currentState);
        Engine.Frames(30);
        Assert.Equal(150f, button.transform.localPosition.x);
        Assert.Empty(Engine.errors);
    }

    [Fact]
    public void SkinButtonShowsOnceTheShopIsOpenAndItsBadgeFollowsWhatCanBeHad()
    {
        // A fresh record: no diamonds, nothing affordable, but the free unlocks are due.
        Boot();
        // After a first win on a fresh record the skin button rests at -180 with its badge on, and
        // HasOpenSkin is not saved as 1.
        Assert.True(GameHost.PlayToWin(1500));
        Engine.Frames(30);
        var skinBtn = G.ui.skinBtn;
        Assert.Equal(-180f, skinBtn.button.transform.localPosition.x);
        Assert.True(skinBtn.warning.activeSelf);
        Assert.NotEqual(1, Saved("HasOpenSkin"));

        // Three diamonds open the shop; with all nine of both kinds owned the badge hides.
        MyPlayerPrefs.SetInt("DiamondCount", 3);
        // 511 is nine set bits (2^9 - 1), one bit per skin, so every skin of both kinds counts as
        // owned.
        MyPlayerPrefs.SetInt("UnlockRescuerSkin", 511);
        MyPlayerPrefs.SetInt("UnlockHeliSkin", 511);
        Start(1);
        // The banner mask appears only once the round is won.
        Assert.False(G.ui.bannerMask.activeSelf);
        Assert.True(GameHost.PlayToWin(1500));
        Assert.True(G.ui.bannerMask.activeSelf);
        Engine.Frames(30);
        skinBtn = G.ui.skinBtn;
        Assert.Equal(0f, skinBtn.button.transform.localPosition.x);
        Assert.Equal(1, Saved("HasOpenSkin"));
        Assert.False(skinBtn.warning.activeSelf);

        // n marks where the tap's SDK calls begin; IsAdReady queries are dropped so only closing
        // and opening of ads is compared.
        int n = Sdk.calls.Count;
        GameHost.Tap(skinBtn.button);
        Assert.True(G.ui.skinPage.gameObject.activeSelf);
        Assert.False(G.ui.bannerMask.activeSelf);
        Assert.Equal(new[] { "ADManager.CloseAd yuans", "ADManager.OpenAd banner" }, Sdk.calls.Skip(n).Where(c => c.StartsWith("ADManager.")).Where(c => !c.Contains("IsAdReady")));
        Assert.Empty(Engine.errors);
    }

    [Fact]
    public void SkinPageOpensSwitchesPagesAndCloses()
    {
        Start(1, () => G.canShowUISelect = true);
        var page = G.ui.skinPage;
        var swipe = page.swipeView;
        OpenSkinPage();
        Assert.True(page.gameObject.activeSelf);
        // Opening the page turns on both preview cameras and hides the top bar's level button.
        Assert.True(G.showPiece.rescuerCam.gameObject.activeSelf && G.showPiece.heliCam.gameObject.activeSelf);
        Assert.False(G.ui.topBar.levelBtn.gameObject.activeSelf);
        Page(0);

        GameHost.Tap(swipe.rightButton);
        Page(1);

        // A finger drag to the right goes back; the close button hides while the view moves.
        Engine.SendDrag(swipe, "begin", new Vector2(300, 900), new Vector2(0, 0));
        GameHost.Step();
        Engine.SendDrag(swipe, "drag", new Vector2(700, 900), new Vector2(400, 0));
        GameHost.Step();
        Assert.False(page.closeBtn.gameObject.activeSelf);
        Engine.SendDrag(swipe, "end", new Vector2(720, 900), new Vector2(20, 0));
        Page(0);

        // Closed within 0.2 s of a page change (a tap on the shown skin), the page
        // reopens with its purchase buttons.
        GameHost.Tap(swipe.rightButton);
        // The tap falls within 0.2 s of the page change just made, the case the comment above
        // describes.
        GameHost.Tap(page.rescuerSkinPage.skinItems[0].btn);
        Assert.False(page.gameObject.activeSelf);
        OpenSkinPage();
        Page(1);

        // On a 1440-pixel-wide phone, a slow drag from page 1 over half a page back
        // goes back to page 0.
        Settings.screenWidth = 1440;
        Settings.screenHeight = 2560;
        Engine.SendDrag(swipe, "begin", new Vector2(100, 1300), new Vector2(0, 0));
        Engine.Frames(60);
        Engine.SendDrag(swipe, "drag", new Vector2(700, 1300), new Vector2(600, 0));
        Engine.Frames(60);
        Engine.SendDrag(swipe, "drag", new Vector2(1300, 1300), new Vector2(600, 0));
        // The end adds no delta: the two drags cover 1200 of the 1440 pixels, more than half a
        // page.
        Engine.SendDrag(swipe, "end", new Vector2(1300, 1300), new Vector2(0, 0));
        Page(0);

        GameHost.Tap(page.closeBtn);
        Assert.False(page.gameObject.activeSelf);
        // Closing turns both preview cameras off and brings the level button back.
        Assert.False(G.showPiece.rescuerCam.gameObject.activeSelf || G.showPiece.heliCam.gameObject.activeSelf);
        Assert.True(G.ui.topBar.levelBtn.gameObject.activeSelf);
        Assert.Empty(Engine.errors);
    }

    [Fact]
    public void RescuerSkinsAreEquippedBoughtAndGivenForAnAd()
    {
        // 127 sets bits 0 to 6: seven rescuer skins owned, 7 and 8 not.
        MyPlayerPrefs.SetInt("UnlockRescuerSkin", 127);
        // 35 diamonds is exactly the draw price with seven owned, so the draw leaves 0.
        MyPlayerPrefs.SetInt("DiamondCount", 35);
        Start(3, () =>
        {
            G.canShowUISelect = true;
            Ad("gift_mfzs");
        });
        var sp = G.ui.skinPage.rescuerSkinPage;
        var level = G.level;
        OpenSkinPage();
        // Tapping an owned, unequipped skin equips it on both level rescuers and the preview, and
        // the page stays open.
        GameHost.Tap(sp.skinItems[1].btn);
        Assert.Equal(1, Saved("RescuerSkin"));
        Assert.True(level.rescuer0.model1.activeSelf && level.rescuer1.model1.activeSelf && !level.rescuer0.model0.activeSelf);
        Assert.True(G.showPiece.rescuer0.model1.activeSelf && !G.showPiece.rescuer0.model0.activeSelf);
        Assert.True(G.ui.skinPage.gameObject.activeSelf);
        // A second tap on the now equipped skin closes the page.
        GameHost.Tap(sp.skinItems[1].btn);
        Assert.False(G.ui.skinPage.gameObject.activeSelf);

        // Seven owned: the draw costs 35 and the page can't be closed while it runs.
        OpenSkinPage();
        GameHost.Tap(sp.purchaseBtn);
        Assert.True(sp.isUnlocking);
        Assert.False(sp.freeBtn.enabled);
        // The close button refuses taps while the draw runs.
        Assert.False(Engine.Tap(G.ui.skinPage.closeBtn));
        Assert.True(GameHost.RunUntil(() => !sp.isUnlocking, 400));
        GameHost.Step();
        int skin = G.record.rescuerSkin;
        // The draw picks one of the two unowned skins, 7 or 8.
        Assert.True(skin == 7 || skin == 8);
        // For skin 7 the mask becomes 127 | 128 = 255, for 8 it becomes 127 | 256 = 383; 35 - 35
        // leaves 0 diamonds.
        Assert.Equal((0, skin, 127 | 1 << skin, 4), (Saved("DiamondCount"), Saved("RescuerSkin"), Saved("UnlockRescuerSkin"), Saved("CurrLevelIdx")));
        // Skin 7 shows the CH_Robber child under model0, skin 8 CH_Woman.
        Assert.True(level.rescuer0.model0.transform.Find(skin == 7 ? "CH_Robber" : "CH_Woman").gameObject.activeSelf);
        Assert.Equal(skin, G.showPiece.rescuerSkinIdx);
        Assert.True(G.ui.unlockPage.gameObject.activeSelf);
        Assert.Equal(skin, G.ui.unlockPage.rescuerSkinIdx);
        DismissUnlockPage();
        // The free button is enabled again once the unlock is over.
        Assert.True(sp.freeBtn.enabled);

        // Eight owned cost 40: the purchase button does nothing.
        Assert.True(sp.purchaseBtn.gameObject.activeSelf);
        Assert.False(Engine.Tap(sp.purchaseBtn));

        // The ad grants the last unowned skin: the mask reaches 511 and the equipped index is 15 -
        // skin, the other of 7 and 8 (15 - 7 = 8).
        GameHost.Tap(sp.freeBtn);
        GameHost.Step();
        Assert.Contains("皮肤角色播放成功", Engine.log);
        Assert.Equal((511, 15 - skin), (Saved("UnlockRescuerSkin"), Saved("RescuerSkin")));
        // The free button's time is saved and its label now counts down from a value starting with
        // 59:.
        Assert.NotEmpty(PlayerPrefs.GetString("FreeRescurerTime00", ""));
        Assert.StartsWith("59:", sp.timerLabel.text);
        Assert.Empty(Engine.errors);
    }

    [Fact]
    public void HelicopterSkinsAreEquippedBoughtAndGivenForAnAd()
    {
        MyPlayerPrefs.SetInt("UnlockHeliSkin", 127);
        // 140 coins is exactly the helicopter draw price with seven owned, leaving 0 coins below.
        MyPlayerPrefs.SetInt("CoinCount", 140);
        Start(3, () =>
        {
            G.canShowUISelect = true;
            Ad("rotary_mfzs");
        });
        var hp = G.ui.skinPage.heliSkinPage;
        var heli = G.level.helicopter;
        OpenSkinPage();
        GameHost.Tap(G.ui.skinPage.swipeView.rightButton);
        Page(1);
        GameHost.Tap(hp.skinItems[1].btn);
        Assert.Equal(1, Saved("HeliSkin"));
        // Equipping skin 1 sets material 1 on every renderer of the level helicopter and on the
        // preview's top.
        Assert.All(heli.GetComponentsInChildren<MeshRenderer>(), r => Assert.Same(heli.mats[1], r.sharedMaterial));
        Assert.Same(G.showPiece.heli.mats[1], G.showPiece.heli.top.GetComponent<MeshRenderer>().sharedMaterial);
        GameHost.Tap(hp.skinItems[1].btn);
        Assert.False(G.ui.skinPage.gameObject.activeSelf);

        OpenSkinPage();
        GameHost.Tap(hp.purchaseBtn);
        Assert.True(hp.isUnlocking);
        Assert.True(GameHost.RunUntil(() => !hp.isUnlocking, 400));
        GameHost.Step();
        int skin = G.record.heliSkin;
        Assert.True(skin == 7 || skin == 8);
        Assert.Equal((0, skin, 127 | 1 << skin, 4), (Saved("CoinCount"), Saved("HeliSkin"), Saved("UnlockHeliSkin"), Saved("CurrLevelIdx")));
        // The drawn skin's material lands on the helicopter's top.
        Assert.Same(heli.mats[skin], heli.top.GetComponent<MeshRenderer>().sharedMaterial);
        Assert.Equal(skin, G.ui.unlockPage.heliSkinIdx);
        DismissUnlockPage();

        // Eight owned cost 160 coins: nothing happens. The free button works after the draw.
        Assert.False(Engine.Tap(hp.purchaseBtn));

        GameHost.Tap(hp.freeBtn);
        GameHost.Step();
        Assert.Contains("皮肤直升机播放成功", Engine.log);
        Assert.Equal((511, 15 - skin), (Saved("UnlockHeliSkin"), Saved("HeliSkin")));
        Assert.NotEmpty(PlayerPrefs.GetString("FreeHeliTime00", ""));
        Assert.StartsWith("59:", hp.timerLabel.text);
        Assert.Empty(Engine.errors);
    }

    [Fact]
    public void WinningASellLevelOffersALockedSkinForAnAd()
    {
        // Restarts on level 3 with the skin ad ready and wins; the unlock page must open in sell
        // mode with 'no thanks' still hidden.
        UnlockPage Sell()
        {
            Start(3, () => Ad("skin"));
            Assert.True(GameHost.PlayToWin(1500));
            var page = G.ui.unlockPage;
            Assert.True(page.gameObject.activeSelf && page.sellContainer.activeSelf && !page.noThanksBtn.gameObject.activeSelf);
            Assert.Equal("新角色!", page.title.text);
            return page;
        }

        // The get button with a successful ad grants and equips the skin; play goes on.
        var up = Sell();
        GameHost.Tap(up.getBtn);
        int skin = G.record.rescuerSkin;
        Assert.Contains("关卡内角色皮肤解锁成功", Engine.log);
        // On this fresh record only skin 0 was owned, so the mask is 1 plus the new skin's bit,
        // and the new skin is equipped.
        Assert.Equal((skin, 1 | 1 << skin), (Saved("RescuerSkin"), Saved("UnlockRescuerSkin")));
        Assert.NotEqual(0, skin);
        Assert.True(GameHost.RunUntil(() => up.playBtn.gameObject.activeSelf, 120));
        GameHost.Tap(up.playBtn);
        // Play goes on to level 4, both shown and saved.
        Assert.Equal((4, 4), (G.levelManager.currLevelIdx, Saved("CurrLevelIdx")));
        Assert.False(up.gameObject.activeSelf);

        // 'No thanks' shows after 2 s and goes on without a skin.
        up = Sell();
        Assert.True(GameHost.RunUntil(() => up.noThanksBtn.gameObject.activeSelf, 150));
        GameHost.Tap(up.noThanksBtn);
        // 'No thanks' moves to level 4 and leaves the mask as the first round left it.
        Assert.Equal((4, 1 | 1 << skin), (Saved("CurrLevelIdx"), Saved("UnlockRescuerSkin")));

        // The offer stays while the ad plays; a failed ad grants and shows nothing, and
        // the complete page stays.
        up = Sell();
        Sdk.SetAdSucceeds("skin", false);
        // Engine.Tap returning true shows the get button took the tap even though the ad will
        // fail.
        Assert.True(Engine.Tap(up.getBtn));
        Assert.True(up.sellContainer.activeSelf && !up.confetti.activeSelf);
        // One step later the page is gone and the complete page stays, with no skin added.
        GameHost.Step();
        Assert.False(up.gameObject.activeSelf);
        Assert.True(G.ui.completePage.activeSelf);
        Assert.Equal(1 | 1 << skin, Saved("UnlockRescuerSkin"));

        // Left alone, the offer takes the ad at 7 s, and the unlock page goes on 7 s later.
        up = Sell();
        Assert.True(GameHost.RunUntil(() => up.currMode == UnlockPage.Mode.unlock, 480));
        GameHost.Step();
        // Three owned: skin 0, the one from the first round and the one the timed-out offer
        // granted.
        Assert.Equal(3, G.record.GetUnlockRescuerSkinCount());
        Assert.True(GameHost.RunUntil(() => G.levelManager.currLevelIdx == 4, 480));
        Assert.Empty(Engine.errors);

        // Without a ready ad the page stays hidden and the complete page shows.
        Start(3);
        Assert.True(GameHost.PlayToWin(1500));
        Engine.Frames(30);
        Assert.False(G.ui.unlockPage.gameObject.activeSelf);
        Assert.True(G.ui.completePage.activeSelf);
        Assert.Empty(Engine.errors);
    }

    [Fact]
    public void LevelSelectListsTheLevelsAndGoesToTheTappedOne()
    {
        // Set before the boot so level select opens at this scroll position.
        PlayerPrefs.SetFloat("LevelSelectUI_ViewY", 0.25f);
        Start(1, () => G.canShowUISelect = true);
        GameHost.TapCover();
        GameHost.Tap(G.ui.topBar.levelBtn);
        var ls = G.ui.levelSelectUI;
        var slots = ls.grid.transform.GetComponentsInChildren<LevelSelectSlot>();
        // slots[i] is level i + 1; level 1 shows tutor id 0 in red, level 3 shows none.
        Assert.Equal(160, slots.Length);
        Assert.Equal(("1", "0", Color.red), (slots[0].label.text, slots[0].tutorIDLabel.text, slots[0].tutorIDLabel.color));
        Assert.Equal(("3", ""), (slots[2].label.text, slots[2].tutorIDLabel.text));
        Assert.Equal(0.25f, ls.scrollRect.verticalNormalizedPosition);
        // Setting the position fires the ScrollRect's onValueChanged, through which the game saves
        // the new value.
        ls.scrollRect.verticalNormalizedPosition = 0.6f;
        Assert.Equal(0.6f, PlayerPrefs.GetFloat("LevelSelectUI_ViewY", 1f));
        // The background shows beside the grid of slots.
        Assert.True(Engine.TapAt(new Vector2(20f, 960f)));
        Assert.False(ls.gameObject.activeSelf);

        GameHost.Tap(G.ui.topBar.levelBtn);
        // slots[6] is level 7, which becomes current, saved and shown in the top bar.
        GameHost.Tap(slots[6].button);
        Assert.Equal((7, 7), (G.levelManager.currLevelIdx, Saved("CurrLevelIdx")));
        Assert.Equal("关卡 7", G.ui.topBar.levelLabel.text);
        Assert.False(ls.gameObject.activeSelf);
        Assert.Empty(Engine.errors);
    }

    [Fact]
    public void LevelSelectToolsClearAddAndOpenTheSkinPage()
    {
        string[] keys = { "DiamondCount", "CoinCount", "UnlockRescuerSkin", "RescuerSkin", "UnlockHeliSkin", "HeliSkin", "HasOpenSkin" };
        int[] before = { 7, 30, 5, 2, 3, 1, 1 };
        for (int i = 0; i < keys.Length; i++)
        {
            MyPlayerPrefs.SetInt(keys[i], before[i]);
        }
        // Saved through MyPlayerPrefs, so the clear tool below has a non-default time to reset.
        MyPlayerPrefs.SetString("FreeRescurerTime", DateTime.UtcNow.ToString());
        Start(1, () => G.canShowUISelect = true);
        GameHost.TapCover();
        GameHost.Tap(G.ui.topBar.levelBtn);
        var ls = G.ui.levelSelectUI;

        GameHost.Tap(ls.clearBtn);
        // The clear tool zeroes counts, equipped skins and HasOpenSkin, and sets both unlock masks
        // to 1, only skin 0 owned.
        Assert.Equal(new[] { 0, 0, 1, 0, 1, 0, 0 }, keys.Select(Saved));
        // Both free timers go back to the default DateTime's text.
        Assert.Equal(new DateTime().ToString(), PlayerPrefs.GetString("FreeRescurerTime00", ""));
        Assert.Equal(new DateTime().ToString(), PlayerPrefs.GetString("FreeHeliTime00", ""));
        Assert.Equal("0", G.ui.topBar.diamondLabel.text);

        // From zero the add tool gives 3 diamonds and 10 coins, shown in the top bar too.
        GameHost.Tap(ls.addDCBtn);
        Assert.Equal((3, 10), (Saved("DiamondCount"), Saved("CoinCount")));
        Assert.Equal(("3", "10"), (G.ui.topBar.diamondLabel.text, G.ui.topBar.coinLabel.text));

        GameHost.Tap(ls.skinBtn);
        Assert.True(G.ui.skinPage.gameObject.activeSelf);
        Assert.False(ls.gameObject.activeSelf);
        Assert.Empty(Engine.errors);
    }

    [Fact]
    public void DiskLevelsAreScannedAndLoadedFromTheDataFolder()
    {
        Start(10, () =>
        {
            UseDiskLevels();
            // Level10 is level 3's wide map with level 4's text (tutor id 2); LevelX is no number.
            foreach (var (from, to) in new[] { ("Level2", "Level2"), ("Level3", "Level3"), ("Level3", "Level10"), ("Level1", "LevelX") })
            {
                File.Copy(Path.Combine(BundledLevels, from + ".png"), Path.Combine(DiskLevels, to + ".png"));
            }
            File.Copy(Path.Combine(BundledLevels, "Level2.txt"), Path.Combine(DiskLevels, "Level2.txt"));
            File.Copy(Path.Combine(BundledLevels, "Level3.txt"), Path.Combine(DiskLevels, "Level3.txt"));
            File.Copy(Path.Combine(BundledLevels, "Level4.txt"), Path.Combine(DiskLevels, "Level10.txt"));
            File.Copy(Path.Combine(BundledLevels, "Level2.png"), Path.Combine(DiskThumbs, "Thumb10.png"));
        });
        var lm = G.levelManager;
        // Only numbered files with both a png and a txt count, so LevelX is skipped; the order is
        // numeric, putting 10 after 3.
        Assert.Equal(new[] { 2, 3, 10 }, lm.levelIdxs);
        // Tutor ids come from the text files: Level2's gives 1, Level3's none (-1), and Level10
        // carries Level4's text, so 2.
        Assert.Equal(new[] { 1, -1, 2 }, lm.tutorIdxs);
        // Only Thumb10.png exists; it is Level2.png copied, 48 pixels wide, while level 2 has no
        // thumbnail.
        Assert.Null(lm.thumbs[0]);
        Assert.Equal(48, lm.thumbs[2].width);
        // Level 10 sits at list index 2 and was opened as the current level.
        Assert.Equal((10, 2), (lm.currLevelIdx, lm.currListIdx));
        // The map comes from Level3.png, giving 12 by 8 quads.
        Assert.Equal((12, 8), (G.level.farmGroup.quadNumX, G.level.farmGroup.quadNumY));
        Assert.Empty(Engine.errors);
    }

    [Fact]
    public void EscapeOpensTheQuitDialogWhoseButtonsCallTheSdk()
    {
        // The channel is set before boot; on it both more-games objects show.
        Start(1, () => Sdk.channel = "oppo");
        var quit = UnityEngine.Object.FindObjectsOfType<QuitUI>().Single();
        Assert.True(quit.G_GengDuoJingCai.activeSelf && quit.G_GengDuoJingCai1.activeSelf);
        Assert.Contains("退出ui界面开始", Engine.log);
        // A channel with its own exit screen takes Escape instead of the dialog.
        Sdk.supportExit = true;
        Engine.PressKey(KeyCode.Escape);
        GameHost.Step();
        Assert.Equal("PayManager.OpenExitGame", Sdk.calls.Last());
        Assert.False(quit.Quit.activeSelf);
        Sdk.supportExit = false;
        Engine.PressKey(KeyCode.Escape);
        GameHost.Step();
        Assert.True(quit.Quit.activeSelf);
        // The open dialog stops time; Cancel restores time scale 1.
        Assert.Equal(0f, Time.timeScale);
        Assert.Contains("ADManager.OpenAd exit_game", Sdk.calls);
        GameHost.Tap(quit.Cancel);
        Assert.False(quit.Quit.activeSelf);
        Assert.Equal(1f, Time.timeScale);

        Engine.PressKey(KeyCode.Escape);
        GameHost.Step();
        // n marks where the taps' SDK calls begin, so each button is matched to one call in order.
        int n = Sdk.calls.Count;
        GameHost.Tap(quit.UserAgreement);
        GameHost.Tap(quit.PrivacyPolicy);
        GameHost.Tap(quit.G_GengDuoJingCai1.GetComponent<Button>());
        GameHost.Tap(quit.Affirm);
        Assert.Equal(new[] { "CoreManager.OpenUserAgreement", "CoreManager.OpenPrivacyPolicy", "PayManager.OpenMoreGame", "ToolManager.ApplicationExit" }, Sdk.calls.Skip(n));
        // Affirm counts one quit in Settings.quitCount.
        Assert.Equal(1, Settings.quitCount);
        Assert.Empty(Engine.errors);

        // On Android the device stand-in's signature is not accepted: the dialog's buttons stay unwired.
        Start(1, () => Settings.platform = RuntimePlatform.Android);
        quit = UnityEngine.Object.FindObjectsOfType<QuitUI>().Single();
        Assert.Contains("@@@@@@@@@@@@@@@@@ SignatureVerify Is NOT Correct", Engine.log);
        Assert.DoesNotContain("ToolManager.SetKeyEnable", Sdk.calls);
        Engine.PressKey(KeyCode.Escape);
        GameHost.Step();
        GameHost.Tap(quit.Cancel);
        GameHost.Tap(quit.Affirm);
        // With the buttons unwired neither Cancel nor Affirm does anything: the dialog stays, time
        // stays stopped and nothing quits.
        Assert.True(quit.Quit.activeSelf);
        Assert.Equal((0f, 0), (Time.timeScale, Settings.quitCount));
    }

    [Fact]
    public void FingerSafeAreaIconBesideValueAndDisabledSprites()
    {
        MyPlayerPrefs.SetInt("DiamondCount", 5);
        Start(1, () => G.canShowUISelect = true);
        OpenSkinPage();

        var finger = G.ui.GetComponentInChildren<FingerUI>();
        var fingerImg = finger.GetComponentInChildren<Image>();
        // While the mouse is held the finger image shows at the canvas point expected for that
        // press; on release it hides.
        Engine.SetMouse(new Vector3(640, 1160), true);
        GameHost.Step();
        Assert.True(fingerImg.enabled);
        Assert.Equal(G.ui.transform.TransformPoint(new Vector3(100, 200)), finger.transform.position);
        Engine.SetMouse(new Vector3(640, 1160), false);
        GameHost.Step();
        Assert.False(fingerImg.enabled);

        // 5 diamonds buy a rescuer skin: its button keeps its sprite; the label "5" (18 wide, centred
        // at x 30) puts the icon at 30 - 9 - 50.
        var buy = G.ui.skinPage.rescuerSkinPage.purchaseBtn;
        var icon = buy.GetComponent<IconValueSet>().icon;
        Assert.Equal(("Purchase", "Icon"), (buy.image.sprite.name, icon.sprite.name));
        Assert.Equal(-29f, icon.transform.localPosition.x);
        // 0 coins don't buy a helicopter skin (cost "20"): both sprites swap to the disabled ones.
        GameHost.Tap(G.ui.skinPage.swipeView.rightButton);
        Page(1);
        buy = G.ui.skinPage.heliSkinPage.purchaseBtn;
        icon = buy.GetComponent<IconValueSet>().icon;
        Assert.Equal(("PurchaseDisabled", "IconDisabled"), (buy.image.sprite.name, icon.sprite.name));
        // The same rule with the two-digit label "20", 36 wide: 30 - 18 - 50 gives -38.
        Assert.Equal(-38f, icon.transform.localPosition.x);

        // On a phone a finger on a button is over the UI: the stroke it begins paints nothing.
        GameHost.Tap(G.ui.skinPage.closeBtn);
        Settings.platform = RuntimePlatform.Android;
        // A copy of the grid before the stroke, compared cell by cell afterwards.
        var grid = (byte[,])G.level.farmGroup.globalGrid.Clone();
        // The stroke starts on the retry button's screen centre, then follows the route from
        // leader to sufferer.
        FingerStroke(Engine.ScreenCenter((RectTransform)G.ui.retryBtn.button.transform),
            G.level.rescuer0.transform.position, G.level.sufferer.transform.position);
        Assert.Equal(grid, G.level.farmGroup.globalGrid);

        Settings.screenWidth = 540;
        Settings.screenHeight = 960;
        // A 540 by 960 screen with a safe area 880 tall starting 40 pixels up.
        Settings.safeArea = new Rect(0, 40, 540, 880);
        GameHost.Step();
        // 1080 by 1760 is the 540 by 880 safe area doubled into canvas units at this screen width.
        Assert.Equal(new Vector2(1080, 1760), ((RectTransform)G.ui.GetComponentInChildren<SafeArea>().transform).sizeDelta);
        Assert.Empty(Engine.errors);
    }
}
