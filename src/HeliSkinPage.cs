/*
 * Runs the helicopter skin shop. It offers nine skin slots, a coin purchase that unlocks a random
 * locked skin, and an ad-rewarded free unlock with a one-hour cooldown. Picks and unlocks save
 * through G.record and are applied to the preview and the level helicopter. UnlockRandomOne raises
 * isUnlocking while its roulette coroutine runs, so both unlock buttons ignore clicks until it
 * ends. Update redraws button visibility every frame, while the cost text and isAllUnlocked change
 * only when RefreshButtonState is called.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Obdatec;
using Obdatec.Extend;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class HeliSkinPage : MonoBehaviour
{
    public GridLayoutGroup skinGrid;
    public SkinItem skinItemTemplate;
    public SkinItem[] skinItems;

    public Button purchaseBtn;
    public TextMeshProUGUI purchaseLabel;
    public Button freeBtn;
    
    Animator freeBtnAnim;
    public GameObject timerBtn;
    public TextMeshProUGUI timerLabel;
    
    public bool isUnlocking;
    bool isAllUnlocked;

    bool Rotary_Mfzs;
    
    void Awake()
    {
        // Slot 0 is the scene template itself and eight clones fill slots 1 to 8, one per skin bit
        // that Record counts.
        skinItems = new SkinItem[9];
        skinItems[0] = skinItemTemplate;
        for (int i = 1; i < skinItems.Length; i++)
        {
            var item = Instantiate(skinItemTemplate);
            // SetParent keeps world placement by default, so local position and scale are reset
            // afterwards.
            item.transform.SetParent(skinGrid.transform);
            item.transform.localPosition = Vector3.zero;
            item.transform.localScale = Vector3.one;
            skinItems[i] = item;
        }

        for (int i = 0; i < skinItems.Length; i++)
        {
            var item = skinItems[i];
            item.Setup(SkinType.Heli, i);
            item.Refresh();
            item.onClick += OnItemClick;
        }

        purchaseBtn.onClick.AddListener(() =>
        {
            int cost = GetNeedCoinCost();
            // Affordability is checked against coinCount, which also includes coins earned in the
            // current level.
            if (!isUnlocking && G.record.coinCount >= cost)
            {
                UnlockRandomOne(false);
            }
        });

        freeBtn.onClick.AddListener(() =>
        {
            if (!isUnlocking)
            {
                MonoSingleton<TjManager,TjBase>.Instance.TJCustomEvent("onVideoPlay", "hdyj_AD_rotary");
                // Only a true result unlocks; a false result just logs and leaves the cooldown
                // untouched.
                MonoSingleton<ADManager, ADBase>.Instance.OpenAd("rotary_mfzs", (State) =>
                {
                    if (State)
                    {
                        Debug.Log("皮肤直升机播放成功");
                        OnRewardVideoClosed(true);
                        MonoSingleton<TjManager, TjBase>.Instance.TJCustomEvent("onVideoCompleted", "hdyj_AD_rotary");
                    }
                    else
                    {
                        Debug.Log("皮肤直升机播放失败");
                    }
                });
            }
        });

        freeBtnAnim = freeBtn.GetComponent<Animator>();
    }

    void Update()
    {
        freeBtn.enabled = !isUnlocking;
        bool showRandom = !isAllUnlocked;
        bool showFree = !isAllUnlocked;
        bool showTimer = !isAllUnlocked;
        TimeSpan span;
        // During the cooldown the timer shows the time left and the free button is hidden; for
        // example, a free unlock 15 minutes ago shows 45:00. Once the unlock is available, the
        // timer is hidden instead.
        if (!G.record.IsHeliFreeAvaliable(out span))
        {
            timerLabel.text = span.ToString(@"mm\:ss");
            showFree = false;
        }
        else
        {
            showTimer = false;
        }

        purchaseBtn.gameObject.SetActive(showRandom);
        // Rotary_Mfzs is sampled only in OnEnable, so if no ad was ready when the page opened, the
        // free and timer buttons stay hidden until the page is reopened.
        if (Rotary_Mfzs)
        {
            freeBtn.gameObject.SetActive(showFree);
            timerBtn.SetActive(showTimer);
        }
        else
        {
            freeBtn.gameObject.SetActive(false);
            timerBtn.SetActive(false);
        }
        
        // While the animator is off, the scale is set back to one so the button is not left at a
        // size the animation set.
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

    /// <summary>
    /// The price is 20 coins per owned skin, counting at least one, so with 3 skins owned the next
    /// one costs 60.
    /// </summary>
    public int GetNeedCoinCost()
    {
        return G.record.GetUnlockHeliSkinCount() * 20;
    }

    public void RefreshButtonState()
    {
        int cost = GetNeedCoinCost();
        purchaseLabel.text = cost.ToString();
        purchaseBtn.enabled = G.record.coinCount >= cost;
        // Once all nine bits are set, Update hides every unlock button.
        isAllUnlocked = G.record.GetUnlockHeliSkinCount() >= 9;
    }

    void OnEnable()
    {
        G.showPiece.SetHeliSkin(G.record.heliSkin);
        for (int i = 0; i < skinItems.Length; i++)
        {
            var item = skinItems[i];
            item.Refresh();
            item.isSelected = G.record.heliSkin == i;
        }

        Rotary_Mfzs = MonoSingleton<ADManager, ADBase>.Instance.IsAdReady("rotary_mfzs");

        MonoSingleton<TjManager, TjBase>.Instance.TJCustomEvent("onVideoShow", "hdyj_AD_rotary");
    }

    void OnItemClick(int index)
    {
        // Locked skins ignore clicks. An unlocked skin is saved and applied to the helicopter at
        // once; tapping the skin already on the preview closes the skin page.
        if (G.record.IsUnlockHeliSkin(index))
        {
            G.record.heliSkin = index;
            G.record.SaveHeliSkin();
            G.level.helicopter.SetSkin(index);
            if (index != G.showPiece.heliSkinIdx)
            {
                G.showPiece.SetHeliSkin(index);
                for (int i = 0; i < skinItems.Length; i++)
                {
                    skinItems[i].isSelected = index == i;
                }
            }
            else
            {
                G.ui.skinPage.gameObject.SetActive(false);
            }
        }
    }

    public void UnlockRandomOne(bool isFree)
    {
        // The flag is cleared at the end of _UnlockRandomOne; with one or no locked skin the
        // coroutine never yields, so it finishes inside this call.
        isUnlocking = true;
        StartCoroutine(_UnlockRandomOne(isFree));
    }

    public IEnumerator _UnlockRandomOne(bool isFree)
    {
        List<int> lockedList = new List<int>();
        for (int i = 0; i < 9; i++)
        {
            if (!G.record.IsUnlockHeliSkin(i))
            {
                lockedList.Add(i);
            }
        }

        if (lockedList.Count > 0)
        {
            // The price is read before the unlock, because UnlockHeliSkin raises the owned count
            // and the price would then be 20 higher.
            int needMoneyCost = GetNeedCoinCost();
            
            MyTool.Shuffle(lockedList);
            // With a single locked skin there is no roulette and the unlock is immediate.
            if (lockedList.Count > 1)
            {
                // The 20-step roulette is filled backwards so that its last step is the prize,
                // lockedList[0]. With locked skins [a, b, c], a goes to slot 19, b to 18, c to 17
                // and a again to 16, cycling down to slot 0.
                int[] drawList = new int[20];
                for (int i = 0; i < drawList.Length; i++)
                {
                    drawList[drawList.Length - i - 1] = lockedList[i % lockedList.Count];
                }

                for (int i = 0; i < drawList.Length; i++)
                {
                    int idx = drawList[i];
                    for (int k = 0; k < skinItems.Length; k++)
                    {
                        skinItems[k].isHighlighted = k == idx;
                    }
                    // The waits ease from 0.08 s toward 0.3 s; step 19 waits about 0.29 s, and the
                    // whole roulette takes about 3.7 s.
                    yield return new WaitForSeconds(Mathf.Lerp(0.08f, 0.3f, (float) i / drawList.Length));
                }
            }

            int unlockedIdx = lockedList[0];
            G.record.UnlockHeliSkin(unlockedIdx);
            skinItems[unlockedIdx].Refresh();
            for (int k = 0; k < skinItems.Length; k++)
            {
                var item = skinItems[k];
                item.isHighlighted = false;
                item.isSelected = unlockedIdx == k;
            }

            G.ui.unlockPage.ShowUnlock(SkinType.Heli, unlockedIdx, false);

            G.showPiece.SetHeliSkin(unlockedIdx);
            G.record.heliSkin = unlockedIdx;
            G.record.SaveHeliSkin();
            G.level.helicopter.SetSkin(unlockedIdx);

            if (!isFree)
            {
                // Level coins are folded into saved coins first to match the coinCount check: with
                // 30 saved and 40 level coins, a 60-coin skin leaves 10. The result is clamped at
                // zero.
                G.record.AddLevelDCToGameDC();
                G.record.gameCoinCount -= needMoneyCost;
                if (G.record.gameCoinCount < 0)
                {
                    G.record.gameCoinCount = 0;
                }
                G.record.SaveDiamondsAndCoins();
                G.ui.RefreshDiamondsAndCoins();
                G.levelManager.PreSaveNextLevelIdx();
                
                G.ui.retryBtn.hideByPurchase = true;
            }
            else
            {
                // A free unlock restarts the one-hour cooldown from the current UTC time.
                G.record.freeHeliTime = DateTime.UtcNow;
                G.record.SaveFreeHeliTime();
                G.ui.RefreshDiamondsAndCoins();
            }
        }
        isUnlocking = false;
    }
}
