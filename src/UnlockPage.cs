/*
 * Drives a skin reward page with two modes. In sell mode, PickLockedOne first picks a random
 * locked skin, then ShowSell shows it only if the matching rewarded ad is ready; the no-thanks
 * button fades in at two seconds and the get flow starts by itself at seven. On ad success the get
 * flow unlocks, saves and applies the skin, then switches to unlock mode through ShowUnlock.
 * Unlock mode grows the preview, then either shows the play button or lets a tap hide the page.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Obdatec;
using Obdatec.Extend;

public class UnlockPage : MonoBehaviour
{
    public static readonly int[] ShowSellLevelIdxs = new int[] {
            3 ,             16 ,             25 ,             34 ,             43 ,             55 ,             64 ,             73 ,             85 ,             94 ,            103 ,            115 ,
    };

    public GameObject sellContainer;
    public GameObject radiation;
    public GameObject rescuerContainer;
    public GameObject heliContainer;
    public ShowPieceRescuer rescuer;
    public ShowPieceHeli heli;
    public GameObject confetti;
    public Button getBtn;
    public Button playBtn;
    public Button noThanksBtn;
    public TextMeshProUGUI noThanksLabel;
    public TextMeshProUGUI title;
    internal int rescuerSkinIdx;
    internal int heliSkinIdx;

    /// <summary>
    /// Set only at the end of the unlock animation when no play button is shown; ShowSell and
    /// ShowUnlock clear it, so taps during an offer or an animation do nothing.
    /// </summary>
    bool canDismiss = false;
    public Button button;
    private void Awake()
    {
        button.onClick.AddListener(() =>
        {
            if (canDismiss)
            {
                gameObject.SetActive(false);
            }

        });
        getBtn.onClick.AddListener(OnGetClick);
        noThanksBtn.onClick.AddListener(CloseAndGotoNext);
        playBtn.onClick.AddListener(CloseAndGotoNext);
        confetti.SetActive(false);
        // Width over height: for example, 1080x1920 gives 0.5625 (narrow) and 1440x1800 gives 0.8
        // (wide).
        bool isWide = 1f * Screen.width / Screen.height > 0.7f;
        (getBtn.transform as RectTransform).anchoredPosition = new Vector2(0, isWide ? 334 : 334);
        (playBtn.transform as RectTransform).anchoredPosition = new Vector2(0, isWide ? 334 : 334);
        (noThanksBtn.transform as RectTransform).anchoredPosition = new Vector2(0, isWide ? 242 : 242);
    }

    private void OnEnable()
    {
        // Called from both OnEnable and OnDisable so it runs after each change of the page's
        // visibility.
        G.ui.RefreshShowBanner();
    }
    private void OnDisable()
    {
        G.ui.RefreshShowBanner();
    }
    private void OnGetClick()
    {
        if (Application.isMobilePlatform)
        {
            OnRewardVideoClosed(true);
        }
        else
        {
            OnRewardVideoClosed(true);
        }

    }

    private void CloseAndGotoNext()
    {
        G.ui.skinBtn.Show(false);
        G.level.NextLevel();
    }


    public enum Mode
    {
        sell, unlock
    }

    internal Mode currMode;
    /// <summary>
    /// Whether the unlock view ends with the play button; it also gates the confetti and the
    /// unlock-mode auto-advance timer.
    /// </summary>
    bool showPlayBtn;

    class LockedItem
    {
        public SkinType skinType;
        public int index;
    }
    /// <summary>
    /// currMode = sell那么需要先调用 PickLockedOne，成功了才调用 ShowSell。 ShowSell后玩家获得皮肤调用 ShowUnlock
    /// </summary>
    LockedItem sellLockedItem;
    /// <summary>
    /// Collects every locked index 0–8 of the preferred type and, only if none is locked, of the
    /// other type, then stores a uniformly random one in sellLockedItem. For example, preferring
    /// Rescuer with all rescuer skins owned and heli 4 and 7 locked gives {Heli 4, Heli 7}. Returns
    /// false, leaving sellLockedItem unchanged, when nothing is locked or preferType is neither
    /// type.
    /// </summary>
    public bool PickLockedOne(SkinType preferType)
    {
        List<LockedItem> lockedList = new List<LockedItem>();
        if (preferType == SkinType.Rescuer)
        {
            for (int i = 0; i < 9; i++)
            {
                if (!G.record.IsUnlockRescuerSkin(i))
                {
                    lockedList.Add(new LockedItem { skinType = SkinType.Rescuer, index = i });
                }
            }
            if (lockedList.Count == 0)
            {
                for (int i = 0; i < 9; i++)
                {
                    if (!G.record.IsUnlockHeliSkin(i))
                    {
                        lockedList.Add(new LockedItem { skinType = SkinType.Heli, index = i });
                    }
                }
            }
        }
        if (preferType == SkinType.Heli)
        {
            for (int i = 0; i < 9; i++)
            {
                if (!G.record.IsUnlockHeliSkin(i))
                {
                    lockedList.Add(new LockedItem { skinType = SkinType.Heli, index = i });
                }
            }
            if (lockedList.Count == 0)
            {
                for (int i = 0; i < 9; i++)
                {
                    if (!G.record.IsUnlockRescuerSkin(i))
                    {
                        lockedList.Add(new LockedItem { skinType = SkinType.Rescuer, index = i });
                    }
                }
            }
        }
        if (lockedList.Count == 0)
        {
            return false;
        }
        else
        {
            sellLockedItem = lockedList[Random.Range(0, lockedList.Count)];
            return true;
        }

    }

    internal SkinType skinType;

    /// <summary>
    /// Requires sellLockedItem from PickLockedOne, and a false result does nothing. The index is
    /// copied into a local before the ad opens, so the callback unlocks the skin that was on offer
    /// at the time of the call.
    /// </summary>
    private void OnRewardVideoClosed(bool result)
    {
        if (result)
        {
            skinType = sellLockedItem.skinType;
            var unlockIndex = sellLockedItem.index;

            if(skinType == SkinType.Rescuer)
            {
                 TjManager.Instance.TJCustomEvent("onVideoPlay","hdyj_AD_skin");
                 ADManager.Instance.OpenAd("skin", (bool State) => {

					if (State)
					{
						Debug.Log("关卡内角色皮肤解锁成功");

                        // Unlocks, selects and saves before applying the skin to both rescuers,
                        // then shows the unlock view with a play button; a failed ad only hides
                        // the page.
                        G.record.UnlockRescuerSkin(unlockIndex);
                        G.record.rescuerSkin =unlockIndex;
                        G.record.SaveRescuerSkin();
						G.level.rescuer0.SetSkin(unlockIndex);
						G.level.rescuer1.SetSkin(unlockIndex);
                         TjManager.Instance.TJCustomEvent("onVideoCompleted","hdyj_AD_skin");
                        ShowUnlock(SkinType.Rescuer, unlockIndex, true);
					}
					else
					{
						gameObject.SetActive(false);
						Debug.Log("关卡内角色皮肤解锁失败");
					}
				} );
            }
           
            if(skinType == SkinType.Heli)
            {
                TjManager.Instance.TJCustomEvent("onVideoPlay","hdyj_AD_skin_mfzs"); 
                ADManager.Instance.OpenAd("skin_mfzs", (bool State) => {

					if (State)
					{
						Debug.Log("关卡内直升机皮肤解锁成功");
                        G.record.UnlockHeliSkin(unlockIndex);
                        G.record.heliSkin = unlockIndex;
                        G.record.SaveHeliSkin();
                        G.level.helicopter.SetSkin(unlockIndex);
                        TjManager.Instance.TJCustomEvent("onVideoCompleted","hdyj_AD_skin_mfzs");
                        ShowUnlock(SkinType.Heli, unlockIndex, true);
					}
					else
					{
						gameObject.SetActive(false);
						Debug.Log("关卡内直升机皮肤解锁失败");
					}
				} );
            }
        }
    }

    private void Update()
    {
        // Spins the radiation graphic at 100 degrees per second, independent of frame rate.
        radiation.transform.localRotation *= Quaternion.Euler(0, 0, 100 * Time.deltaTime);

        if (currMode == Mode.sell)
        {

            // Each threshold fires once per show, on the frame where the timer crosses it. For
            // example, preTick 1.98 and sellTick 2.01 fade the no-thanks label from alpha 0 to 1
            // over 0.3 s.
            var preTick = sellTick;
            sellTick += Time.deltaTime;
            if (preTick < 2 && sellTick >= 2)
            {
                noThanksBtn.gameObject.SetActive(true);
                var noThanksColor = noThanksLabel.color;
                noThanksColor.a = 0;
                noThanksLabel.color = noThanksColor;
                noThanksColor.a = 1;
                noThanksLabel.DOColor(noThanksColor, 0.3f);

            }
            // At seven seconds the offer accepts itself and opens the rewarded ad as if the get
            // button were tapped.
            if (preTick < 7 && sellTick >= 7)
            {
                OnGetClick();

            }
        }

        // Without a play button the timer does not run here, so the page stays until a tap
        // dismisses it.
        if (currMode == Mode.unlock && showPlayBtn)
        {
            var preTick = sellTick;
            sellTick += Time.deltaTime;
            if (preTick < 7 && sellTick >= 7)
            {
                CloseAndGotoNext();

            }
        }

    }

    /// <summary>
    /// Shared timer for both modes, reset to 0 by ShowSell and ShowUnlock.
    /// </summary>
    float sellTick;
    /// <summary>
    /// Requires a successful PickLockedOne, because it reads sellLockedItem. The preview appears at
    /// full scale at once. The page is activated only when that type's ad is ready; otherwise it
    /// stays hidden and no timer runs, since Unity does not call Update on an inactive object.
    /// </summary>
    public void ShowSell()
    {
        currMode = Mode.sell;
        canDismiss = false;
        sellContainer.SetActive(true);
        playBtn.gameObject.SetActive(false);
        sellTick = 0;
        noThanksBtn.gameObject.SetActive(false);
        skinType = sellLockedItem.skinType;
        var idx = sellLockedItem.index;
        rescuerContainer.SetActive(skinType == SkinType.Rescuer);
        heliContainer.SetActive(skinType == SkinType.Heli);
        if (skinType == SkinType.Rescuer)
        {
            rescuer.SetSkin(idx, true);
            rescuerContainer.transform.localScale = Vector3.one;
            title.text = "新角色!";
            if (ADManager.Instance.IsAdReady("skin"))
            {
                TjManager.Instance.TJCustomEvent("onVideoShow","hdyj_AD_skin");
                gameObject.SetActive(true);
            }
            else
            {
                gameObject.SetActive(false);
            }

        }
        if (skinType == SkinType.Heli)
        {
            heli.SetSkin(idx, true);
            heli.isFlying = true;
            heliContainer.transform.localScale = Vector3.one;
            title.text = "新直升机!";
            if (ADManager.Instance.IsAdReady("skin_mfzs"))
            {
                gameObject.SetActive(true);
                TjManager.Instance.TJCustomEvent("onVideoShow","hdyj_AD_skin_mfzs");
            }
            else
            {
                gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// The parameter shadows the field, hence this.skinType. The page is activated before the
    /// coroutines start because Unity cannot start a coroutine on an inactive object.
    /// </summary>
    public void ShowUnlock(SkinType skinType, int unlockIdx, bool _showPlayBtn = false)
    {
        currMode = Mode.unlock;
        canDismiss = false;
        sellContainer.SetActive(false);
        sellTick = 0;
        this.skinType = skinType;
        showPlayBtn = _showPlayBtn;
        confetti.SetActive(showPlayBtn);
        playBtn.gameObject.SetActive(false);
        gameObject.SetActive(true);
        rescuerContainer.SetActive(skinType == SkinType.Rescuer);
        heliContainer.SetActive(skinType == SkinType.Heli);
        if (skinType == SkinType.Rescuer)
        {
            this.rescuerSkinIdx = unlockIdx;
            StartCoroutine(PlayRescuer());
        }
        if (skinType == SkinType.Heli)
        {
            this.heliSkinIdx = unlockIdx;
            StartCoroutine(PlayHeli());
        }
    }

    /// <summary>
    /// Grows the preview from 0.1 to full scale over one second and waits for the DOTween tween to
    /// complete, then offers either the play button or tap-to-dismiss.
    /// </summary>
    IEnumerator PlayRescuer()
    {
        rescuer.SetSkin(rescuerSkinIdx);
        rescuerContainer.transform.localScale = Vector3.one * 0.1f;
        yield return rescuerContainer.transform.DOScale(Vector3.one, 1).WaitForCompletion();
        if (showPlayBtn)
        {
            playBtn.gameObject.SetActive(true);
        }
        else
        {
            canDismiss = true;
        }
    }

    /// <summary>
    /// Same sequence as PlayRescuer, with the helicopter set to its flying state.
    /// </summary>
    IEnumerator PlayHeli()
    {
        heli.SetSkin(heliSkinIdx);
        heli.isFlying = true;
        heliContainer.transform.localScale = Vector3.one * 0.1f;
        yield return heliContainer.transform.DOScale(Vector3.one, 1).WaitForCompletion();
        if (showPlayBtn)
        {
            playBtn.gameObject.SetActive(true);
        }
        else
        {
            canDismiss = true;
        }
    }
}
