// The three scenes the scripts load, as the engine would from the build settings: 0 boot (G, the
// analytics object, the quit dialog), 1 "UIScene" (UI camera, event system, the canvas with every
// page, the skin showcase), 2 the game scene (level, farm layers, camera, team, sufferer, ocean,
// NavMesh builder). Each builder runs inside Engine.Build, so Awake comes after it returns.
using Fabric.Internal;
using LPWAsset;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace HeadlessPlayer
{
    internal static class Scenes
    {
        /// <summary>Camera offset from its target: 70 degrees down, so 16 x 28.8 units fit a 9:16 screen at scale 1.</summary>
        internal static readonly Vector3 CamOffset = new Vector3(0f, 26.88f, -9.78f);
        /// <summary>
        /// Matches CamOffset: 26.88 / 9.78 ≈ 2.75 ≈ tan 70°. A camera at target + CamOffset,
        /// pitched 70 degrees, therefore faces its target from about 28.6 units away.
        /// </summary>
        internal const float CamPitch = 70f;

        internal static void Register()
        {
            // Each index and name is paired with the builder that fills that scene.
            Engine.RegisterScene(0, "Boot", Boot);
            Engine.RegisterScene(1, "UIScene", UI);
            Engine.RegisterScene(2, "Game", Game);
        }

        // ---------------------------------------------------------------- scene 0: boot

        static void Boot()
        {
            var g = Make.Go("G");
            var gc = g.AddComponent<G>();
            // Takes the prefab data from Prefabs, so Prefabs.Build must have run before this scene
            // is built, or the field is null.
            gc._prefabData = Prefabs.data;
            gc._levelData = GameHost.LoadLevelData();
            g.AddComponent<FabricInit>();

            Make.Go("Analytics").AddComponent<UmengAnalytics>();

            // A separate canvas with the same 1080x1920 reference size as the UI scene.
            var root = Make.Ui("QuitUI", null, Make.Center, 0f, 0f, 1080f, 1920f);
            root.gameObject.AddComponent<Canvas>();
            root.gameObject.AddComponent<CanvasScaler>().referenceResolution = new Vector2(1080, 1920);
            var quit = root.gameObject.AddComponent<QuitUI>();
            var panel = Make.Full("Quit", root);
            // The 60% black panel is a raycast target, so while shown it takes every tap on its
            // canvas.
            Make.Img(panel, true, new Color(0f, 0f, 0f, 0.6f));
            Make.Text("Title", panel, "确定退出游戏?", Make.Center, 0f, 200f, 800f, 120f);
            // Affirm and Cancel sit side by side, 200 left and right of centre and 100 below it;
            // the two agreement buttons sit 300 below centre.
            quit.Affirm = Make.Btn("Affirm", panel, Make.Center, -200f, -100f, 300f, 140f);
            quit.Cancel = Make.Btn("Cancel", panel, Make.Center, 200f, -100f, 300f, 140f);
            quit.UserAgreement = Make.Btn("UserAgreement", panel, Make.Center, -200f, -300f, 300f, 80f);
            quit.PrivacyPolicy = Make.Btn("PrivacyPolicy", panel, Make.Center, 200f, -300f, 300f, 80f);
            // The panel is hidden here. G_GengDuoJingCai1 is made after this as its child and is
            // hidden with it, while G_GengDuoJingCai sits on the root and stays visible.
            quit.Quit = Make.Inactive(panel.gameObject);
            var moreGames = Make.Btn("G_GengDuoJingCai", root, Make.BottomLeft, 100f, 500f, 160f, 80f);
            var moreGames1 = Make.Btn("G_GengDuoJingCai1", panel, Make.Center, 0f, -450f, 300f, 80f);
            // The script never wires GengDuoJingCai itself: the scene's buttons call it (inspector listeners).
            moreGames.onClick.AddListener(quit.GengDuoJingCai);
            moreGames1.onClick.AddListener(quit.GengDuoJingCai);
            quit.G_GengDuoJingCai = moreGames.gameObject;
            quit.G_GengDuoJingCai1 = moreGames1.gameObject;
        }

        // ---------------------------------------------------------------- scene 1: UIScene

        static void UI()
        {
            var camGo = Make.Go("UICamera", (Transform)null, 0f, 0f, -100f);
            var uiCam = camGo.AddComponent<Camera>();
            uiCam.orthographic = true;
            // An orthographic size of 960 is half of the 1920 reference height, so the camera
            // shows exactly the canvas height.
            uiCam.orthographicSize = 960f;

            var eventSystem = Make.Go("EventSystem");
            eventSystem.AddComponent<EventSystem>();

            var canvasRt = Make.Ui("UIRoot", null, Make.Center, 0f, 0f, 1080f, 1920f);
            var canvasGo = canvasRt.gameObject;
            canvasGo.AddComponent<Canvas>().worldCamera = uiCam;
            canvasGo.AddComponent<CanvasScaler>().referenceResolution = new Vector2(1080, 1920);
            // The manager lives on the canvas object and is handed its camera, event system and
            // the two sign prefabs.
            var ui = canvasGo.AddComponent<UIManager>();
            ui.uiCam = uiCam;
            ui.eventSystem = eventSystem;
            ui.wordSignPrefab = Prefabs.wordSign;
            ui.helpMeSignPrefab = Prefabs.helpMeSign;

            // Siblings draw in creation order, later over earlier: WaitForUsUI at the back, then
            // BlackScreen, which catches taps, then the inactive Cracker and the banners.
            Make.Img(Make.Full("WaitForUsUI", canvasRt), false, Color.black);
            Make.Img(Make.Full("BlackScreen", canvasRt), true, Color.black);
            Make.Inactive(Make.Img(Make.Full("Cracker", canvasRt), false).gameObject);
            // Anchors stretched along the bottom edge with height 200, centred 100 up, so the rect
            // spans y 0 to 200 across the full width.
            Make.Img(Make.Ui("BannerMask", canvasRt, Make.Zero, new Vector2(1f, 0f), new Vector2(0f, 100f), new Vector2(0f, 200f)), false);
            Make.Img(Make.Ui("ImageBannerRef", canvasRt, Make.Zero, new Vector2(1f, 0f), new Vector2(0f, 100f), new Vector2(0f, 200f)), false);
            CompletePage(ui, canvasRt);

            var safe = Make.Ui("SafeArea", canvasRt, Make.Center, 0f, 0f, 1080f, 1920f);
            safe.gameObject.AddComponent<SafeArea>();
            TopBar(safe);
            // The retry frame's centre sits 100 right of and 260 below the top-left corner, with a
            // 140 button inside its 160 square; Skip mirrors it at the top right.
            var retry = Make.Ui("RetryButton", safe, Make.TopLeft, 100f, -260f, 160f, 160f).gameObject.AddComponent<RetryButton>();
            retry.button = Make.Btn("Button", retry.transform, Make.Center, 0f, 0f, 140f, 140f);
            var skip = Make.Ui("SkipButton", safe, Make.TopRight, -100f, -260f, 160f, 160f).gameObject.AddComponent<SkipButton>();
            skip.button = Make.Btn("Button", skip.transform, Make.Center, 0f, 0f, 140f, 140f);
            var skinBtn = Make.Ui("SkinButton", safe, Make.BottomLeft, 100f, 230f, 160f, 160f).gameObject.AddComponent<SkinButton>();
            skinBtn.button = Make.Btn("Button", skinBtn.transform, Make.Center, 0f, 0f, 140f, 140f);
            // A 40 badge at the button's top-right corner, inset 10 on each side.
            skinBtn.warning = Make.Img("Warning", skinBtn.button.transform, Make.TopRight, -10f, -10f, 40f, 40f).gameObject;
            // The fade overlay lies over the HUD, so while it blocks input the HUD's buttons can't be tapped.
            var swift = Make.Full("SceneSwiftUI", canvasRt).gameObject.AddComponent<SceneSwiftUI>();
            // The background starts fully transparent and does not catch hits itself.
            swift.background = Make.Img(Make.Full("Background", swift.transform), false, new Color(0f, 0f, 0f, 0f));

            var cover = Make.Full("CoverPage", canvasRt);
            // The whole full-screen page is the button, so a tap anywhere on it clicks. The two
            // labels drawn above it do not catch hits.
            cover.gameObject.AddComponent<CoverPage>().button = Make.Btn(cover);
            Make.Text("Title", cover, "Rescue", Make.Center, 0f, 400f, 900f, 200f);
            Make.Text("Tap", cover, "点击开始", Make.Center, 0f, -500f, 600f, 100f);

            var tutor = Make.Full("TutorUI", canvasRt).gameObject.AddComponent<TutorUI>();
            // The Animator is stored, and the tutor is switched off only after its finger is
            // built.
            tutor.anim = tutor.gameObject.AddComponent<Animator>();
            tutor.finger = Make.Img("Finger", tutor.transform, Make.Center, 0f, -300f, 160f, 160f);
            Make.Inactive(tutor.gameObject);

            // These three pages are built after the tutor, so they draw over it, and each ends
            // inactive.
            LevelSelect(canvasRt);
            SkinPage(canvasRt);
            UnlockPage(canvasRt);

            var finger = Make.Full("FingerUI", canvasRt);
            finger.gameObject.AddComponent<FingerUI>();
            Make.Img("Finger", finger, Make.Center, 0f, 0f, 120f, 120f);
            // FingerUI stays active; FailedPage is created last, so it draws on top, and starts
            // inactive.
            Make.Inactive(Make.Full("FailedPage", canvasRt).gameObject).AddComponent<FailedPage>();

            // The showcase is a root object of the scene, not part of the canvas.
            ShowPiece();
        }

        static void CompletePage(UIManager ui, RectTransform canvas)
        {
            var page = Make.Full("CompletePage", canvas);
            // The half-black background catches hits, so nothing behind the page takes taps while
            // it is shown.
            Make.Img(Make.Full("Background", page), true, new Color(0f, 0f, 0f, 0.5f));
            ui.completeCracker = Make.Img(Make.Full("CompleteCracker", page), false).gameObject;
            Make.Text("Title", page, "过关!", Make.Top, 0f, -300f, 800f, 200f);
            var yuan = Make.Ui("YuanSheng", page, Make.Top, 0f, -760f, 1000f, 600f);
            yuan.gameObject.AddComponent<YuanSheng>();
            // The Next button's centre is 230 above the bottom edge; its label fills the same
            // 480x160.
            ui.nextLevelBtn = Make.Btn("NextLevelBtn", page, Make.Bottom, 0f, 230f, 480f, 160f);
            Make.Text("Text", ui.nextLevelBtn.transform, "下一关", Make.Center, 0f, 0f, 480f, 160f);
            // The page is built active and deactivated last; the player waits on this same object.
            ui.completePage = Make.Inactive(page.gameObject);
        }

        static void TopBar(RectTransform parent)
        {
            // Anchored along the top edge with a top pivot: a zero position puts the bar's top at
            // the parent's top, and sizeDelta x 0 makes it exactly as wide as the parent.
            var rt = Make.Ui("TopBar", parent, Make.TopLeft, Make.TopRight, Make.Zero, new Vector2(0f, 160f), Make.Top);
            var bar = rt.gameObject.AddComponent<TopBar>();
            // Offsets from the bar's centre: the diamond icon at -400 with its label at -290, the
            // coin icon at 220 with its label at 330, and the level button in the middle.
            bar.diamondIcon = Make.Img("DiamondIcon", rt, Make.Center, -400f, 0f, 72f, 72f);
            bar.diamondLabel = Make.Text("DiamondLabel", rt, "0", Make.Center, -290f, 0f, 140f, 80f, TextAlignmentOptions.Left);
            bar.coinIcon = Make.Img("CoinIcon", rt, Make.Center, 220f, 0f, 72f, 72f);
            bar.coinLabel = Make.Text("CoinLabel", rt, "0", Make.Center, 330f, 0f, 140f, 80f, TextAlignmentOptions.Left);
            bar.levelBtn = Make.Btn("LevelBtn", rt, Make.Center, 0f, 0f, 240f, 100f);
            bar.levelLabel = Make.Text("LevelLabel", rt, "", Make.Center, 0f, 0f, 240f, 100f);
        }

        static void LevelSelect(RectTransform canvas)
        {
            var page = Make.Full("LevelSelectUI", canvas);
            var select = page.gameObject.AddComponent<LevelSelectUI>();
            // Bg is a full-page button behind everything else on the page.
            select.bg = Make.Btn(Make.Full("Bg", page));
            var scroll = Make.Ui("ScrollView", page, Make.Center, 0f, -80f, 1000f, 1500f);
            select.scrollRect = scroll.gameObject.AddComponent<ScrollRect>();
            // The grid fills the scroll view, with 160 cells and 40 spacing, so cells repeat every
            // 200.
            select.grid = Make.Full("Grid", scroll).gameObject;
            var cells = select.grid.AddComponent<GridLayoutGroup>();
            cells.cellSize = new Vector2(160f, 160f);
            cells.spacing = new Vector2(40f, 40f);

            // The slot template is built on the page, not in the grid, with the same 160 size as a
            // grid cell, and is left inactive.
            var slotRt = Make.Ui("SlotTemplate", page, Make.Center, 0f, 0f, 160f, 160f);
            var slot = slotRt.gameObject.AddComponent<LevelSelectSlot>();
            slot.button = Make.Btn(slotRt);
            // The thumbnail does not catch hits, so taps reach the slot's own button image
            // underneath.
            slot.img = Make.Full("Thumb", slotRt).gameObject.AddComponent<RawImage>();
            slot.img.raycastTarget = false;
            slot.whiteImg = Make.Img(Make.Full("White", slotRt), false);
            slot.label = Make.Text("Label", slotRt, "", Make.Center, 0f, 20f, 160f, 80f);
            slot.tutorIDLabel = Make.Text("TutorID", slotRt, "", Make.Center, 0f, -50f, 160f, 50f);
            select.slotTemplate = slot;
            Make.Inactive(slotRt.gameObject);

            select.clearBtn = Make.Btn("ClearBtn", page, Make.TopLeft, 150f, -200f, 240f, 100f);
            select.addDCBtn = Make.Btn("AddDCBtn", page, Make.Top, 0f, -200f, 240f, 100f);
            select.skinBtn = Make.Btn("SkinBtn", page, Make.TopRight, -150f, -200f, 240f, 100f);
            var levelLabel = Make.Ui("LevelLabel", page, Make.Top, 0f, -80f, 300f, 100f);
            // Makes the level label tappable; the button is not stored.
            Make.Btn(levelLabel);
            levelLabel.gameObject.AddComponent<LevelLabel>().label = Make.Text("Label", levelLabel, "Lv.", Make.Center, 0f, 0f, 300f, 100f);
            Make.Inactive(page.gameObject);
        }

        static void SkinPage(RectTransform canvas)
        {
            var pageRt = Make.Full("SkinPage", canvas);
            var page = pageRt.gameObject.AddComponent<SkinPage>();
            Make.Img(Make.Full("Background", pageRt), true, new Color(0.2f, 0.3f, 0.5f));

            var swipeRt = Make.Ui("SwipeView", pageRt, Make.Center, 0f, -388f, 1080f, 1100f);
            var swipe = swipeRt.gameObject.AddComponent<SwipeView>();
            swipe.direction = SwipeView.Direction.horizontal;
            // Two pages, matching the sub-pages centred at 540 and 1620 on a strip 2160 wide.
            swipe.pageCount = 2;
            swipe.viewport = Make.Full("Viewport", swipeRt);
            swipe.content = Strip("Content", swipe.viewport);
            // The arrows are anchored to the middle of the left and right edges and inset 80.
            swipe.leftButton = Make.Btn("LeftBtn", swipeRt, new Vector2(0f, 0.5f), 80f, 0f, 120f, 120f);
            swipe.rightButton = Make.Btn("RightBtn", swipeRt, new Vector2(1f, 0.5f), -80f, 0f, 120f, 120f);
            page.swipeView = swipe;

            var purchases = Make.Ui("PurchaseBtns", pageRt, Make.Bottom, 0f, 420f, 1080f, 200f);
            page.purchaseBtnContainer = purchases.gameObject;
            // Each sub-page also builds its purchase group under PurchaseBtns and hands it back
            // through the out parameter.
            var rescuerPage = SkinSubPage<RescuerSkinPage>("RescuerSkinPage", swipe.content, 540f, purchases, out var buy0);
            page.rescuerSkinPage = rescuerPage.page;
            page.rescuerSkinPage.skinGrid = rescuerPage.grid;
            page.rescuerSkinPage.skinItemTemplate = rescuerPage.item;
            page.rescuerSkinPage.purchaseBtn = rescuerPage.purchase;
            page.rescuerSkinPage.purchaseLabel = rescuerPage.cost;
            page.rescuerSkinPage.freeBtn = rescuerPage.free;
            page.rescuerSkinPage.timerBtn = rescuerPage.timer;
            page.rescuerSkinPage.timerLabel = rescuerPage.time;
            page.purchaseBtn0 = buy0;
            var heliPage = SkinSubPage<HeliSkinPage>("HeliSkinPage", swipe.content, 1620f, purchases, out var buy1);
            page.heliSkinPage = heliPage.page;
            page.heliSkinPage.skinGrid = heliPage.grid;
            page.heliSkinPage.skinItemTemplate = heliPage.item;
            page.heliSkinPage.purchaseBtn = heliPage.purchase;
            page.heliSkinPage.purchaseLabel = heliPage.cost;
            page.heliSkinPage.freeBtn = heliPage.free;
            page.heliSkinPage.timerBtn = heliPage.timer;
            page.heliSkinPage.timerLabel = heliPage.time;
            page.purchaseBtn1 = buy1;

            // A second strip, driven by the follower, that holds the two view images at the same x
            // positions as the sub-pages.
            var views = Make.Ui("Views", pageRt, Make.Top, 0f, -500f, 1080f, 600f);
            var follower = views.gameObject.AddComponent<SwipeViewFollower>();
            follower.swipeView = swipe;
            follower.viewport = views;
            follower.content = Strip("ViewContent", views);
            page.rescuerView = View("RescuerView", follower.content, 540f);
            page.heliView = View("HeliView", follower.content, 1620f);

            var dots = Make.Ui("Dots", pageRt, Make.Bottom, 0f, 640f, 200f, 40f).gameObject.AddComponent<SwipeDots>();
            dots.swipView = swipe;
            dots.dotTemplate = Make.Img("Dot", dots.transform, Make.Center, 0f, 0f, 30f, 30f);

            page.closeBtn = Make.Btn("CloseBtn", pageRt, Make.TopRight, -90f, -200f, 120f, 120f);
            // A transparent image that catches hits, drawn after the page's other children, so it
            // lies over them.
            page.mask = Make.Img(Make.Full("Mask", pageRt), true, new Color(0f, 0f, 0f, 0f)).gameObject;
            Make.Inactive(pageRt.gameObject);
        }

        /// <summary>A horizontal strip two pages wide, its left edge at the parent's left edge.</summary>
        static RectTransform Strip(string name, Transform parent)
        {
            // Anchored to the left edge and stretched top to bottom, with a left-middle pivot, so
            // a zero position starts the 2160-wide strip (two 1080 pages) at the parent's left
            // edge at full height.
            return Make.Ui(name, parent, Make.Zero, new Vector2(0f, 1f), Make.Zero, new Vector2(2160f, 0f), new Vector2(0f, 0.5f));
        }

        static GameObject View(string name, Transform strip, float x)
        {
            // Uses the strip's anchors with a centre pivot: x 540 makes a 1080-wide view span 0 to
            // 1080, and x 1620 makes it span 1080 to 2160.
            var rt = Make.Ui(name, strip, Make.Zero, new Vector2(0f, 1f), new Vector2(x, 0f), new Vector2(1080f, 0f));
            rt.gameObject.AddComponent<RawImage>().raycastTarget = false;
            return rt.gameObject;
        }

        /// <summary>
        /// The references one skin sub-page is built with, returned together so that SkinPage can
        /// copy each one onto its page component.
        /// </summary>
        struct SubPage<T>
        {
            public T page;
            public GridLayoutGroup grid;
            public SkinItem item;
            public Button purchase;
            public TextMeshProUGUI cost;
            public Button free;
            public GameObject timer;
            public TextMeshProUGUI time;
        }

        /// <summary>One skin page: a grid with the item template, and its buy / free / timer buttons.</summary>
        static SubPage<T> SkinSubPage<T>(string name, Transform strip, float x, Transform purchases, out GameObject buttons) where T : Component
        {
            var s = new SubPage<T>();
            var rt = Make.Ui(name, strip, Make.Zero, new Vector2(0f, 1f), new Vector2(x, 0f), new Vector2(1080f, 0f));
            s.page = rt.gameObject.AddComponent<T>();
            // 3 * 250 + 2 * 75 = 900, so three columns and three rows fill the 900 square exactly:
            // nine items, matching the nine sprites per item.
            var gridRt = Make.Ui("Grid", rt, Make.Center, 0f, 100f, 900f, 900f);
            s.grid = gridRt.gameObject.AddComponent<GridLayoutGroup>();
            s.grid.cellSize = new Vector2(250f, 250f);
            s.grid.spacing = new Vector2(75f, 75f);
            var itemRt = Make.Ui("Item", gridRt, Make.Center, 0f, 0f, 250f, 250f);
            s.item = itemRt.gameObject.AddComponent<SkinItem>();
            s.item.btn = Make.Btn(itemRt);
            s.item.img = Make.Img(Make.Full("Icon", itemRt), false);
            s.item.skinSprites = Make.Sprites(name + "Skin", 9);
            s.item.graySprites = Make.Sprites(name + "Gray", 9);
            s.item.originColor = Color.white;
            s.item.selectedColor = new Color(1f, 0.85f, 0.2f);
            s.item.lockColor = Color.gray;

            // Only the exact name "RescuerSkinPage" gives PurchaseBtn0; any other name gives
            // PurchaseBtn1.
            var group = Make.Full(name == "RescuerSkinPage" ? "PurchaseBtn0" : "PurchaseBtn1", purchases);
            buttons = group.gameObject;
            // Purchase sits 200 left of centre and Free 200 right of it, and Timer is built at the
            // very same rect as Free.
            s.purchase = Make.Btn("Purchase", group, Make.Center, -200f, 0f, 360f, 150f);
            s.purchase.gameObject.AddComponent<CustomDisableBtn>().disableSprite = new Sprite { name = "PurchaseDisabled" };
            var icon = Make.Img("Icon", s.purchase.transform, Make.Center, -60f, 0f, 60f, 60f);
            icon.gameObject.AddComponent<CustomDisableImg>().disableSprite = new Sprite { name = "IconDisabled" };
            // Inside the purchase button, the icon sits at -60 and the cost at +30 from its
            // centre.
            s.cost = Make.Text("Cost", s.purchase.transform, "0", Make.Center, 30f, 0f, 200f, 80f);
            var iconValue = s.purchase.gameObject.AddComponent<IconValueSet>();
            iconValue.icon = icon;
            iconValue.label = s.cost;
            iconValue.offset = -50f;
            s.free = Make.Btn("Free", group, Make.Center, 200f, 0f, 360f, 150f);
            s.free.gameObject.AddComponent<Animator>();
            var timerRt = Make.Ui("Timer", group, Make.Center, 200f, 0f, 360f, 150f);
            Make.Img(timerRt, true);
            s.timer = timerRt.gameObject;
            s.time = Make.Text("Time", timerRt, "", Make.Center, 0f, 0f, 300f, 100f);
            return s;
        }

        static void UnlockPage(RectTransform canvas)
        {
            var pageRt = Make.Full("UnlockPage", canvas);
            var page = pageRt.gameObject.AddComponent<UnlockPage>();
            // The page's button is its full-page Bg.
            page.button = Make.Btn(Make.Full("Bg", pageRt));
            page.radiation = Make.Img("Radiation", pageRt, Make.Center, 0f, 200f, 900f, 900f).gameObject;
            page.sellContainer = Make.Full("Sell", pageRt).gameObject;
            // The rescuer and helicopter containers share one rect: a 600 square 200 above centre.
            page.rescuerContainer = Make.Ui("RescuerContainer", pageRt, Make.Center, 0f, 200f, 600f, 600f).gameObject;
            // A plain object, not a UI rect, placed under the container.
            var rescuerGo = Make.Go("Rescuer", page.rescuerContainer);
            var rescuer = rescuerGo.AddComponent<ShowPieceRescuer>();
            // Marked for the unlock page, unlike the showcase rescuers, which are built with the
            // same person model.
            rescuer.isForUnlock = true;
            rescuer.matte = Make.Mat("Matte");
            Person.Build(rescuerGo, out rescuer.model0, out rescuer.model1, out rescuer.bones0, out rescuer.bones1);
            page.rescuer = rescuer;
            page.heliContainer = Make.Ui("HeliContainer", pageRt, Make.Center, 0f, 200f, 600f, 600f).gameObject;
            page.heli = ShowHeli(page.heliContainer.transform);
            page.confetti = Make.Img(Make.Full("Confetti", pageRt), false).gameObject;
            page.title = Make.Text("Title", pageRt, "", Make.Top, 0f, -300f, 800f, 150f);
            // Get and Play share one rect 334 above the bottom; No Thanks sits below them at 242.
            page.getBtn = Make.Btn("GetBtn", pageRt, Make.Bottom, 0f, 334f, 500f, 160f);
            page.playBtn = Make.Btn("PlayBtn", pageRt, Make.Bottom, 0f, 334f, 500f, 160f);
            page.noThanksBtn = Make.Btn("NoThanksBtn", pageRt, Make.Bottom, 0f, 242f, 400f, 100f);
            page.noThanksLabel = Make.Text("Label", page.noThanksBtn.transform, "不用了", Make.Center, 0f, 0f, 400f, 100f);
            Make.Inactive(pageRt.gameObject);
        }

        static ShowPieceHeli ShowHeli(Transform parent)
        {
            var go = Make.Go("Heli", parent);
            var heli = go.AddComponent<ShowPieceHeli>();
            var model = Make.Model("Model", go);
            model.AddComponent<Animator>();
            // The top part sits 1.6 up and the side part 2.5 back, the same layout as the game's
            // helicopter.
            heli.top = Make.Model("Top", model, 0f, 1.6f);
            heli.side = Make.Model("Side", model, 0f, 1f, -2.5f);
            heli.mats = Make.Mats("Heli", 9);
            heli.matte = Make.Mat("Matte");
            heli.rotateSpeed = 720f;
            return heli;
        }

        /// <summary>The skin showcase (cameras, two rescuers carrying a stretcher, a helicopter), far from the map.</summary>
        static void ShowPiece()
        {
            // Placed at x 200 so it stays apart from the map; the cameras and stage are placed
            // relative to it.
            var go = Make.Go("ShowPiece", (Transform)null, 200f, 0f, 0f);
            var piece = go.AddComponent<ShowPiece>();
            piece.rescuerCam = Make.Go("RescuerCam", go, 0f, 2f, -6f).AddComponent<Camera>();
            // HeliCam and HeliStage both sit at local x 20, so the helicopter stands apart from
            // the rescuers, which are near the showcase origin.
            piece.heliCam = Make.Go("HeliCam", go, 20f, 3f, -8f).AddComponent<Camera>();
            // The rescuers stand at z 1.6 and -1.6, leader in front, with the stretcher's handles
            // at z ±1.3 between them.
            piece.rescuer0 = ShowRescuer("Rescuer0", go, true, 1.6f);
            piece.rescuer1 = ShowRescuer("Rescuer1", go, false, -1.6f);
            // true plus a parent gives a stretcher with no body or collider, placed under the
            // showcase rather than the asset root.
            var stretcher = Prefabs.Stretcher("Stretcher", true, go.transform);
            // Links each rescuer to the stretcher and back.
            stretcher.showPieceRescuer0 = piece.rescuer0;
            stretcher.showPieceRescuer1 = piece.rescuer1;
            piece.rescuer0.stretcher = stretcher;
            piece.rescuer1.stretcher = stretcher;
            piece.heli = ShowHeli(Make.Go("HeliStage", go, 20f).transform);
        }

        static ShowPieceRescuer ShowRescuer(string name, GameObject parent, bool leader, float z)
        {
            var go = Make.Go(name, parent, 0f, 0f, z);
            var r = go.AddComponent<ShowPieceRescuer>();
            r.isLeader = leader;
            r.matte = Make.Mat("Matte");
            Person.Build(go, out r.model0, out r.model1, out r.bones0, out r.bones1);
            return r;
        }

        // ---------------------------------------------------------------- scene 2: the game

        static void Game()
        {
            var camGo = Make.Tagged(Make.Go("Main Camera"), "MainCamera");
            camGo.AddComponent<Camera>();
            var follower = camGo.AddComponent<CameraFollower>();
            follower.offset = CamOffset;
            follower.offsetScale = 1f;
            // Starts the camera at (8, 0, 11.52) + CamOffset = (8, 26.88, 1.74), facing down at
            // the 70 degree pitch.
            camGo.transform.position = new Vector3(8f, 0f, 11.52f) + CamOffset;
            camGo.transform.rotation = Quaternion.Euler(CamPitch, 0f, 0f);
            camGo.AddComponent<GizmoManager>().material = Make.Mat("Gizmo");
            camGo.AddComponent<ScreenCapture>();

            var farmGo = Make.Go("FarmGroup");
            var farm = farmGo.AddComponent<FarmGroup>();
            farm.gridSizePerQuad = 6;
            farm.quadScale = 0.8f;
            farm.originLayers = new FarmLayer[FarmGroup.maxLayerCount];
            // Layer i is named and numbered 8 - i and lowered by 0.5 * i: i 0 is FarmLayer8 at y 0
            // and i 1 is FarmLayer7 at y -0.5, so originLayers[0] holds farmIdx 8.
            for (int i = 0; i < FarmGroup.maxLayerCount; i++)
            {
                var layerGo = Make.Go("FarmLayer" + (8 - i), farmGo, 0f, -0.5f * i);
                var layer = layerGo.AddComponent<FarmLayer>();
                layer.farmIdx = 8 - i;
                layerGo.AddComponent<FarmPaint>().fingerSize = 0.8f;
                farm.originLayers[i] = layer;
            }
            var farmData = farmGo.AddComponent<FarmData>();
            // A model 1 above the farm, built inactive, of which only the renderer is kept.
            farmData.displayQuad = Make.Inactive(Make.Model("DisplayQuad", farmGo, 0f, 1f)).GetComponent<MeshRenderer>();

            var heliGo = Make.Go("Helicopter", (Transform)null, 1.6f, 0f, 6.1f);
            var heli = heliGo.AddComponent<Helicopter>();
            var heliModel = Make.Model("Model", heliGo);
            heliModel.AddComponent<Animator>();
            heliModel.AddComponent<AnimRotateFix>();
            heli.top = Make.Model("Top", heliModel, 0f, 1.6f);
            heli.side = Make.Model("Side", heliModel, 0f, 1f, -2.5f);
            // The same nine-material set as the showcase helicopter.
            heli.mats = Make.Mats("Heli", 9);

            // Both rescuers stand at x 3.2, the leader at z 4.5 and the other at z 7.7, 3.2 apart.
            var rescuer0 = Rescuer("Rescuer0", true, 4.5f);
            var rescuer1 = Rescuer("Rescuer1", false, 7.7f);

            var suffererGo = Make.Tagged(Make.Go("Sufferer", (Transform)null, 3.2f, 0f, 1.2f), "Sufferer");
            // The sufferer shares the rescuers' x. Its solid box is 0.4 tall and centred 0.2 up,
            // so its base is on the origin, and it has no Rigidbody.
            Make.Box(suffererGo, new Vector3(0.6f, 0.4f, 1.6f), new Vector3(0f, 0.2f, 0f), false);
            var sufferer = suffererGo.AddComponent<Sufferer>();
            // All five variant models start active as built.
            sufferer.beachMan = Make.Model("BeachMan", suffererGo);
            sufferer.beachMan.AddComponent<Animator>();
            sufferer.iceMan = Make.Model("IceMan", suffererGo);
            sufferer.iceMan.AddComponent<Animator>();
            sufferer.girl = Make.Model("Girl", suffererGo);
            sufferer.penguin = Make.Model("Penguin", suffererGo);
            sufferer.mermaid = Make.Model("Mermaid", suffererGo);
            sufferer.helpMeSign = Billboarded("HelpMeSign", suffererGo, 1.5f);
            sufferer.blood = Make.Model("Blood", suffererGo);

            var oceanGo = Make.Go("OceanGroup");
            var ocean = oceanGo.AddComponent<OceanGroup>();
            ocean.ocean_normal = Ocean("OceanNormal", oceanGo);
            ocean.ocean_cartoon = Ocean("OceanCartoon", oceanGo);
            // The dynamic water sits at y -0.18, while both ocean templates from Ocean sit at y
            // -2.2.
            var dynamicGo = Make.Go("OceanDynamic", oceanGo, 0f, -0.18f);
            ocean.ocean_dynamic = dynamicGo.AddComponent<LowPolyWaterScript>();
            Make.Go("Chunk", dynamicGo).AddComponent<LPWWaterChunk>();

            var builder = Make.Go("NavMeshBuilder", (Transform)null, 16f, 0f, 24f).AddComponent<LocalNavMeshBuilder>();
            // Centred at (16, 0, 24) with size 80x20x100, so the box covers x -24 to 56 and z -26
            // to 74.
            builder.size = new Vector3(80f, 20f, 100f);

            // Level is made after everything it refers to, so every field can be filled directly
            // here.
            var level = Make.Go("Level").AddComponent<Level>();
            level.helicopter = heli;
            level.rescuer0 = rescuer0;
            level.rescuer1 = rescuer1;
            level.sufferer = sufferer;
            level.farmGroup = farm;
            level.camFollower = follower;
            level.oceanGroup = ocean;
            level.oceanParam = new OceanParam();
            level.bgColor0 = new Color(0.35f, 0.75f, 0.9f);
            level.bgColor1 = new Color(0.75f, 0.85f, 0.95f);
            level.lnmb = builder;

            Make.Go("LevelMaker").AddComponent<LevelMaker>().farmGroup = farm;
        }

        static Rescuer Rescuer(string name, bool leader, float z)
        {
            // A tagged rescuer with a frozen body and an upright capsule of radius 0.3 and height
            // 1.8 standing on its origin, the same size as the hunter's.
            var go = Make.Tagged(Make.Go(name, (Transform)null, 3.2f, 0f, z), "Rescuer");
            Make.Body(go);
            Make.Capsule(go, 0.3f, 1.8f, false);
            var r = go.AddComponent<Rescuer>();
            r.isLeader = leader;
            Person.Build(go, out r.model0, out r.model1, out r.bones0, out r.bones1);
            r.exclamation = Billboarded("Exclamation", go, 2.2f);
            r.charm = Billboarded("Charm", go, 2.2f);
            r.blood = Make.Model("Blood", go);
            return r;
        }

        /// <summary>A sign over a character that keeps facing the camera (Billboard turns its first child).</summary>
        static GameObject Billboarded(string name, GameObject parent, float y)
        {
            var go = Make.Go(name, parent, 0f, y);
            go.AddComponent<Billboard>();
            // Icon is created as the object's only child.
            Make.Model("Icon", go);
            return go;
        }

        static Ocean Ocean(string name, GameObject parent)
        {
            // Sits 2.2 below its parent, with a single Quad model as the template.
            var go = Make.Go(name, parent, 0f, -2.2f);
            var ocean = go.AddComponent<Ocean>();
            ocean.template = Make.Model("Quad", go);
            return ocean;
        }
    }
}
