/*
 * Acts as the UI hub. Awake registers this as G.ui, finds the child pages and buttons by component
 * type or by fixed child names, keeps the UI camera, this object and the event system across scene
 * loads, and sets a start state where, of the pages it toggles, only the cover page and black
 * screen are active. Other code calls it to show the completion page and banner mask, to place
 * signs, to convert between world and canvas positions, to test whether the pointer is over UI and
 * to refresh currency displays. Restart hides the completion page and destroys every tracked sign.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class UIManager : MonoBehaviour, IRestart
{
    public Camera uiCam;
    public GameObject eventSystem;

    Canvas canvas;
    internal CanvasScaler canvasScaler;

    public GameObject completePage;
    
    internal SceneSwiftUI sceneSwiftUI;
    internal LevelSelectUI levelSelectUI;
    internal TutorUI tutorUI;
    internal GameObject waitForUsUI;
    internal GameObject blackScreen;
    internal TopBar topBar;
    internal CoverPage coverPage;
    internal SkinPage skinPage;
    internal UnlockPage unlockPage;
    
    internal SkipButton skipBtn;
    internal SkinButton skinBtn;
    internal RetryButton retryBtn;

    public Button nextLevelBtn;
    
    internal GameObject cracker;
    public GameObject completeCracker;

    public WordSign wordSignPrefab;
    public HelpMeSign helpMeSignPrefab;
    public List<GameObject> signs = new List<GameObject>();

    internal GameObject bannerMask;
    internal GameObject bannerRef;
    public Image img;
    public static float bannerTopY;

    public bool isCoverShow = true;
    bool isBannerShow = false;
    void Awake()
    {
        G.ui = this;
        canvas = GetComponent<Canvas>();
        canvasScaler = GetComponent<CanvasScaler>();

        // Passing true includes inactive children, so pages that are hidden in the scene are still
        // found.
        sceneSwiftUI = GetComponentInChildren<SceneSwiftUI>(true);
        levelSelectUI = GetComponentInChildren<LevelSelectUI>(true);
        tutorUI = GetComponentInChildren<TutorUI>(true);
        // transform.Find with a plain name checks direct children only, so renaming or nesting
        // these objects makes the lookup return null and .gameObject throw.
        waitForUsUI = transform.Find("WaitForUsUI").gameObject;
        blackScreen = transform.Find("BlackScreen").gameObject;
        topBar = GetComponentInChildren<TopBar>(true);
        coverPage = GetComponentInChildren<CoverPage>(true);
        skinPage = GetComponentInChildren<SkinPage>(true);
        unlockPage = GetComponentInChildren<UnlockPage>(true);

        skinBtn = GetComponentInChildren<SkinButton>(true);
        skipBtn = GetComponentInChildren<SkipButton>(true);
        retryBtn = GetComponentInChildren<RetryButton>(true);

        cracker = transform.Find("Cracker").gameObject;

        bannerMask = transform.Find("BannerMask").gameObject;
        bannerRef = transform.Find("ImageBannerRef").gameObject;

        // DontDestroyOnLoad acts on root objects, so the UI camera, this object and the event
        // system must sit at scene root.
        DontDestroyOnLoad(uiCam.gameObject);
        DontDestroyOnLoad(gameObject);
        DontDestroyOnLoad(eventSystem);
            
        nextLevelBtn.onClick.AddListener(()=>
        {
            // Hiding the page first also turns off the cracker and the banner mask before
            // NextLevel is called.
            ShowCompletePage(false);
            G.level.NextLevel();
            Debug.Log("关卡"+G.levelManager.GetCurrentLevelIdx());
            UmengAnalytics.instance.LevelEnter(G.levelManager.GetCurrentLevelIdx());
        });

        levelSelectUI.gameObject.SetActive(false);
        completePage.SetActive(false);
        completeCracker.SetActive(false);
        tutorUI.gameObject.SetActive(false);
        waitForUsUI.gameObject.SetActive(false);
        // The black screen starts on and stays until HideBlackScreen is called.
        blackScreen.gameObject.SetActive(true);
        topBar.gameObject.SetActive(false);
        skinPage.gameObject.SetActive(false);
        unlockPage.gameObject.SetActive(false);

        coverPage.gameObject.SetActive(true);

        bannerMask.SetActive(false);
        bannerRef.SetActive(false);

    }

    public void GameStart() {
        skipBtn.Refresh();
        retryBtn.hideByPurchase = false;
        tutorUI.Restart();
        unlockPage.gameObject.SetActive(false);
    }

    public void ToTopLayer(Transform transform)
    {
        transform.SetAsLastSibling();
    }

    public void HideBlackScreen()
    {
        blackScreen.SetActive(false);
    }

    public Vector3 WorldToUIPos(Vector3 worldPos)
    {
        // With a 1080x1920 screen and a reference width of 750, a point at screen (540, 1160)
        // becomes (0, 200) from the centre, then scales by 750/1080 to about (0, 138.9).
        Vector3 result = Camera.main.WorldToScreenPoint(worldPos)
            - new Vector3(Screen.width, Screen.height) * 0.5f; 	// 减去中心获得正中心的原点

        result = result / Screen.width * canvasScaler.referenceResolution.x;		// 把result从当前分辨率转换回参考分辨率.
        return result;
    }

    public Vector3 UIToWorldPos(Vector3 screenPos)
    {
        // Reverses WorldToUIPos, then returns where the main camera's ray through that screen
        // point meets the y = 0 plane; a ray parallel to the plane gives dis 0 and returns the ray
        // origin.
        screenPos = screenPos * Screen.width / canvasScaler.referenceResolution.x;

        screenPos += new Vector3(Screen.width, Screen.height) * 0.5f;
        Ray ray = Camera.main.ScreenPointToRay(screenPos);
        Plane plane = new Plane(Vector3.up, 0f);
        float dis;
        plane.Raycast(ray, out dis);
        return ray.GetPoint(dis);
    }

    public void Restart()
    {
        ShowCompletePage(false);
        completeCracker.SetActive(false);
        // Loops over a copy; the null check skips signs whose objects were already destroyed, and
        // the list is emptied afterwards.
        foreach (var sign in signs.ToList())
        {
            if(sign != null) Destroy(sign);
        }
        signs.Clear();
    }

    public void ShowCompleteCracker(bool b = true)
    {
        completeCracker.SetActive(b);
    }

    public void ShowPickSuffererCracker(bool b = true)
    {
        cracker.SetActive(b);
    }

    public void RefreshShowBanner()
    {
        // The mask shows only while the completion page's flag is on and neither the skin page nor
        // the unlock page is active; SkinPage calls this on open and close.
        if (isBannerShow && !skinPage.gameObject.activeSelf && !unlockPage.gameObject.activeSelf)
        {
            bannerMask.SetActive(true);
        }
        else
        {
            bannerMask.SetActive(false);
        }
    }

    public void ShowCompletePage(bool b = true)
    {
        if (b)
        {
            RectTransform t = nextLevelBtn.transform as RectTransform;
            Vector2 pos = t.anchoredPosition;
            // Places the next-level button 230 units above bannerTopY, for example at 250 when
            // bannerTopY is 20.
            pos.y = bannerTopY + 230;
            t.anchoredPosition = pos;
            completePage.SetActive(true);
            skinBtn.Show(true, false);
            skipBtn.Show(false);

            Debug.Log("游戏胜利");
            UmengAnalytics.instance.LevelStatus("1", G.levelManager.GetCurrentLevelIdx());
        }
        else
        {
            completePage.SetActive(false);
            skinBtn.Show(false, false);
            cracker.SetActive(false);
            retryBtn.hideByPurchase = false;
        }

        // isBannerShow follows the completion page, so closing it also drops the banner mask.
        isBannerShow = b;
        RefreshShowBanner();
    }

    public void ShowWordSign(string text, Vector3 worldPos)
    {
        WordSign sign = Instantiate(wordSignPrefab);
        sign.transform.SetParent(transform);
        sign.transform.localScale = Vector3.one;
        sign.worldPos = worldPos;
        sign.followWorldPos = true;
        sign.Setup(text);
        Vector3 pos = WorldToUIPos(worldPos);
        // Word signs are placed from a world point projected into canvas units, then raised 150
        // units above it.
        pos.y += 150f;
        sign.transform.localPosition = pos;
        signs.Add(sign.gameObject);
    }

    public void ShowHelpSign(Vector3 screenPos, int dirH, int dirV)
    {
        HelpMeSign sign = Instantiate(helpMeSignPrefab);
        sign.transform.SetParent(transform);
        sign.transform.localScale = Vector3.one;
        // Unlike word signs, this position is taken as already in canvas units, and sibling index
        // 0 draws the sign behind the canvas's other children.
        sign.transform.localPosition = screenPos;
        sign.SetDir(dirH, dirV);
        signs.Add(sign.gameObject);
        sign.transform.SetSiblingIndex(0);
    }

    public bool IsOverUI()
    {
        if (Application.isMobilePlatform)
        {
            if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
            {
                // On phones, the first touch's finger id is passed; -1, the mouse pointer, only with no touch.
                return UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject(Input.touchCount > 0 ? Input.GetTouch(0).fingerId : -1);
            }
            else
            {
                if (Input.touchCount > 0)
                {
                    
                        return UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId);
                    

                }
                else
                {
                    return UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject(-1);
                }
            }
        }
         else
        {
            // Off mobile platforms, -1 tests the mouse pointer.
            return UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject(-1);
        }


    }

    public void RefreshDiamondsAndCoins()
    {
        // Both labels come from G.record, then the skin page and the skin button refresh their own
        // state; SkinPage calls this on open and close.
        topBar.SetDiamondCount(G.record.diamondCount);
        topBar.SetCoinCount(G.record.coinCount);
        skinPage.RefreshButtonState();
        skinBtn.Refresh();
    }

    void OnDrawGizmos()
    {
    }
}
