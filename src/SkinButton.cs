/*
 * Controls the skin-page button: it opens the page on click, slides in or out, and shows a warning
 * badge. Refresh lights the badge when a rescuer or heli skin is affordable or free, unless all
 * nine of that type are unlocked. It also sets the record's hasOpenSkin flag once diamonds or
 * coins suffice, and Show only slides the button in once that flag is set.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Obdatec.Extend;

public class SkinButton : MonoBehaviour
{
    public Button button;
    public GameObject warning;

    void Awake()
    {
        button.onClick.AddListener(() =>
        {
            G.ui.skinPage.gameObject.SetActive(true);
            MonoSingleton<Obdatec.ADManager, Obdatec.ADBase>.Instance.CloseAd("yuans");
            MonoSingleton<Obdatec.ADManager, Obdatec.ADBase>.Instance.OpenAd("banner", null);// 打开banner
        });
    }

    void Start()
    {
        RectTransform rect = button.transform as RectTransform;
        var p = rect.anchoredPosition;
        // Starts parked at x = -180, the same hidden position Show uses.
        p.x = -180;
        rect.anchoredPosition = p;
    }

    public void Refresh()
    {
        bool show = false;
        bool showHeli = false;

        if (G.record.diamondCount >= 3)
        {
            G.record.SetHasOpenSkin();
        }
        // With 2 rescuer skins unlocked the price is 10, so 10 or more diamonds lights the badge.
        if (G.record.diamondCount >= G.ui.skinPage.rescuerSkinPage.GetNeedDiamondCost())
        {
            G.record.SetHasOpenSkin();
            show = true;
        }
        if (G.record.IsRescuerFreeAvaliable(out TimeSpan timeSpan))
        {
            show = true;
        }
        // Nine unlocked overrides both checks above, since nothing remains to buy.
        if (G.record.GetUnlockRescuerSkinCount() >= 9)
        {
            show = false;
        }

        if (G.record.coinCount >= G.ui.skinPage.heliSkinPage.GetNeedCoinCost())
        {
            G.record.SetHasOpenSkin();
            showHeli = true;
        }
        if (G.record.IsHeliFreeAvaliable(out timeSpan))
        {
            showHeli = true;
        }
        if (G.record.GetUnlockHeliSkinCount() >= 9)
        {
            showHeli = false;
        }
        warning.SetActive(show | showHeli);
    }

    public void Show(bool b, bool immedi = false)
    {
        Refresh();
        RectTransform rect = button.transform as RectTransform;
        var pos = rect.anchoredPosition;
        // Vertical position follows the banner top, 230 units above it, and is reapplied on every
        // call before the slide.
        pos.y = UIManager.bannerTopY + 230;
        rect.anchoredPosition = pos;

        if (b && G.record.hasOpenSkin)
        {
            if (immedi)
            {
                var p = button.transform.localPosition;
                p.x = 0;
                button.transform.localPosition = p;
            }
            else
            {
                button.transform.DOLocalMoveX(0, 0.3f).SetEase(Ease.OutQuart);
            }
        }
        else
        {
            if (immedi)
            {
                var p = button.transform.localPosition;
                p.x = -180;
                button.transform.localPosition = p;
            }
            else
            {
                button.transform.DOLocalMoveX(-180, 0.3f).SetEase(Ease.OutQuart);
            }
        }


    }
}
