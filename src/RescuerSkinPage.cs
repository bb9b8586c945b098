/*
 * Runs the rescuer skin page: nine SkinItem tiles, a diamond purchase button, and a rewarded-ad
 * free button with a cooldown timer. Both buttons lead to UnlockRandomOne. Its coroutine picks a
 * random locked skin, plays a slowing highlight roulette, records the unlock and equips it on the
 * preview and both level rescuers, then either charges diamonds or stamps the free-use time.
 * isUnlocking guards both buttons while the coroutine runs, and Update recomputes button
 * visibility every frame from isAllUnlocked, the free cooldown and whether the ad was ready when
 * the page was enabled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Obdatec.Extend;

public class RescuerSkinPage : MonoBehaviour
{
    public GridLayoutGroup skinGrid;
    public SkinItem skinItemTemplate;
    public SkinItem[] skinItems;

    public Button purchaseBtn;
    public TMPro.TextMeshProUGUI purchaseLabel;

    public Button freeBtn;
    Animator freeBtnAnim;

    public GameObject timerBtn;
    public TMPro.TextMeshProUGUI timerLabel;

    public bool isUnlocking;
    /// <summary>
    /// Set only in RefreshButtonState, so it stays stale until that method is called after an
    /// unlock.
    /// </summary>
    bool isAllUnlocked;
    /// <summary>
    /// Snapshot of whether the free-skin ad was ready, taken in OnEnable; while false, Update hides
    /// both the free and timer buttons.
    /// </summary>
    bool Gift_Mfzs;
    void Awake()
    {
        skinItems = new SkinItem[9];
        // The template itself becomes slot 0 and eight clones fill slots 1 to 8, matching the nine
        // skins counted elsewhere.
        skinItems[0] = skinItemTemplate;
        for (int i = 1; i < skinItems.Length; ++i)
        {
            SkinItem skinItem = Instantiate(skinItemTemplate);
            skinItem.transform.SetParent(skinGrid.transform);
            skinItem.transform.localPosition = Vector3.zero;
            skinItem.transform.localScale = Vector3.one;
            skinItems[i] = skinItem;
        }

        for (int i = 0; i < skinItems.Length; ++i)
        {
            SkinItem skinItem = skinItems[i];
            skinItem.Setup(SkinType.Rescuer, i);
            skinItem.Refresh();
            skinItem.onClick += OnItemClick;
        }

        purchaseBtn.onClick.AddListener(() =>
        {
            var cost = GetNeedDiamondCost();
            // The click is ignored while an unlock is running or when diamonds are below the
            // current price.
            if (!isUnlocking && G.record.diamondCount >= cost)
            {
                UnlockRandomOne(false);
            }
        });

        freeBtn.onClick.AddListener(() =>
        {
            if (!isUnlocking)
            {
                MonoSingleton<Obdatec.TjManager, Obdatec.TjBase>.Instance.TJCustomEvent("onVideoPlay", "hdyj_AD_gift");
                MonoSingleton<Obdatec.ADManager, Obdatec.ADBase>.Instance.OpenAd("gift_mfzs", (State) =>
                {
                    if (State)
                    {
                        Debug.Log("皮肤角色播放成功");
                        OnRewardVideoClosed(true);
                        MonoSingleton<Obdatec.TjManager, Obdatec.TjBase>.Instance.TJCustomEvent("onVideoCompleted", "hdyj_AD_gift");

                    }
                    else
                    {
                        Debug.Log("皮肤角色播放失败");
                    }
                });
            }
        });

        freeBtnAnim = freeBtn.GetComponent<Animator>();
    }

    void Update()
    {
        var isMobilePlatform = Application.isMobilePlatform;
        freeBtn.enabled = !isUnlocking;

        bool showPurchaseBtn = !isAllUnlocked;
        bool showFreeBtn = !isAllUnlocked;
        bool showTimerLabel = !isAllUnlocked;
        if (!G.record.IsRescuerFreeAvaliable(out TimeSpan timeSpan))
        {
            // mm is the minutes component only, so a wait of 1:05:30 shows as 05:30.
            timerLabel.text = timeSpan.ToString(@"mm\:ss");
            showFreeBtn = false;
        }
        else
        {
            showTimerLabel = false;
        }

        purchaseBtn.gameObject.SetActive(showPurchaseBtn);
        if (Gift_Mfzs)
        {
            freeBtn.gameObject.SetActive(showFreeBtn);
            timerBtn.SetActive(showTimerLabel);
        }
        else
        {
            freeBtn.gameObject.SetActive(false);
            timerBtn.SetActive(false);
        }

        // Ties the pulse animation to the button's enabled state; when it stops, the scale is
        // reset so the button is not frozen mid-pulse.
        freeBtnAnim.enabled = freeBtn.enabled;
        if (!freeBtnAnim.enabled)
        {
            freeBtn.transform.localScale = Vector3.one;
        }
    }

    void OnRewardVideoClosed(bool result)
    {
        if (result)
        {
            UnlockRandomOne(true);
        }
    }

    public int GetNeedDiamondCost()
    {
        var unlocked = G.record.GetUnlockRescuerSkinCount();
        // Price grows with ownership: 0 unlocked costs 0, 3 unlocked costs 15, 8 unlocked costs
        // 40.
        var needCost = unlocked * 5;
        return needCost;
    }

    public void RefreshButtonState()
    {
        int cost = GetNeedDiamondCost();
        purchaseLabel.text = cost.ToString();
        purchaseBtn.enabled = G.record.diamondCount >= cost;

        isAllUnlocked = G.record.GetUnlockRescuerSkinCount() >= 9;
    }

    void OnEnable()
    {
        G.showPiece.SetRescuerSkin(G.record.rescuerSkin);
        for (int i = 0; i < skinItems.Length; ++i)
        {
            SkinItem skinItem = skinItems[i];
            skinItem.Refresh();
            skinItem.isSelected = G.record.rescuerSkin == i;
        }
        Gift_Mfzs = MonoSingleton<Obdatec.ADManager, Obdatec.ADBase>.Instance.IsAdReady("gift_mfzs");  // 免费皮肤
        MonoSingleton<Obdatec.TjManager, Obdatec.TjBase>.Instance.TJCustomEvent("onVideoShow", "hdyj_AD_gift");
    }

    void OnItemClick(int index)
    {
        if (G.record.IsUnlockRescuerSkin(index))
        {
            G.record.rescuerSkin = index;
            G.record.SaveRescuerSkin();

            G.level.rescuer0.SetSkin(index);
            G.level.rescuer1.SetSkin(index);
            // Clicking a different unlocked skin equips it and keeps the page open; clicking the
            // one already shown closes the skin page. Locked skins ignore the click.
            if (index != G.showPiece.rescuerSkinIdx)
            {
                G.showPiece.SetRescuerSkin(index);
                for (int j = 0; j < skinItems.Length; ++j)
                {
                    skinItems[j].isSelected = index == j;
                }
                return;
            }
            G.ui.skinPage.gameObject.SetActive(false);
        }
    }

    public void UnlockRandomOne(bool isFree)
    {
        isUnlocking = true;
        StartCoroutine(_UnlockRandomOne(isFree));
    }

    public IEnumerator _UnlockRandomOne(bool isFree)
    {
        List<int> lockedList = new();
        {
            for (int i = 0; i < 9; ++i)
            {
                if (!G.record.IsUnlockRescuerSkin(i))
                {
                    lockedList.Add(i);
                }
            }
        }

        if (lockedList.Count > 0)
        {
            // Taken before the unlock is recorded, because the price reads the current unlocked
            // count.
            int needMoneyCost = GetNeedDiamondCost();
            MyTool.Shuffle(lockedList);
            int unlockedIndex;
            if (lockedList.Count > 1)
            {
                // Filled back to front so the last frame shown is lockedList[0], the skin actually
                // unlocked; with 3 locked entries, drawList[19], [18] and [17] get lockedList[0],
                // [1] and [2], and the cycle repeats.
                var drawList = new int[20];
                for (int i = 0; i < drawList.Length; ++i)
                {
                    drawList[drawList.Length - i - 1] = lockedList[i % lockedList.Count];
                }
                for (int i = 0; i < drawList.Length; ++i)
                {
                    int skinIndex = drawList[i];
                    for (int j = 0; j < skinItems.Length; ++j)
                    {
                        skinItems[j].isHighlighted = j == skinIndex;
                    }
                    // Delay rises linearly from 0.08 s at the first frame to about 0.29 s at the
                    // 20th, so the roulette slows before landing.
                    yield return new WaitForSeconds(Mathf.Lerp(0.08f, 0.3f, (float)i / drawList.Length));
                }
            }

            unlockedIndex = lockedList[0];
            G.record.UnlockRescuerSkin(unlockedIndex);
            skinItems[unlockedIndex].Refresh();
            for (int i = 0; i < skinItems.Length; ++i)
            {
                SkinItem skinItem = skinItems[i];
                skinItem.isHighlighted = false;
                skinItem.isSelected = unlockedIndex == i;
            }

            G.ui.unlockPage.ShowUnlock(SkinType.Rescuer, unlockedIndex);

            G.showPiece.SetRescuerSkin(unlockedIndex);
            G.record.rescuerSkin = unlockedIndex;
            G.record.SaveRescuerSkin();
            G.level.rescuer0.SetSkin(unlockedIndex);
            G.level.rescuer1.SetSkin(unlockedIndex);

            if (!isFree)
            {
                // Pending level diamonds are merged into the game total first, then the price is
                // subtracted and clamped at zero.
                G.record.AddLevelDCToGameDC();
                G.record.gameDiamondCount -= needMoneyCost;
                if (G.record.gameDiamondCount < 0)
                {
                    G.record.gameDiamondCount = 0;
                }
                G.record.SaveDiamondsAndCoins();
                G.ui.RefreshDiamondsAndCoins();

                // After a purchase, the retry button is slid away through its hideByPurchase
                // setter.
                G.levelManager.PreSaveNextLevelIdx();
                G.ui.retryBtn.hideByPurchase = true;
            }
            else
            {
                G.record.freeRescurerTime = DateTime.UtcNow;
                G.record.SaveFreeRescuerTime();
                G.ui.RefreshDiamondsAndCoins();
            }
        }

        // Reached also when nothing was locked, so the buttons become usable again even if no skin
        // changed.
        isUnlocking = false;
    }
}
