/*
 * Slides the retry button in or out, and on click restarts the level and opens the restart_game
 * ad; it stays hidden while the cover page is active or after hideByPurchase is set.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Obdatec.Extend;

public class RetryButton : MonoBehaviour
{
    public Button button;

    bool _hideByPurchase;
    public bool hideByPurchase
    {
        set
        {
            _hideByPurchase = value;
            Refresh();
        }
    }

    public void Refresh()
    {
        var show = G.ui.coverPage.gameObject.activeSelf; // 原生页面是否显示
        // Shown only when the cover page is inactive and no purchase has hidden it.
        Show(!show && !_hideByPurchase);
    }
    void Awake()
    {
        button.onClick.AddListener(() =>
        {
            //重新开始
            G.level.retryCount++;
            G.levelManager.RestartLevel(false);
            Debug.Log("点击重新开始");
            MonoSingleton<Obdatec.ADManager, Obdatec.ADBase>.Instance.OpenAd("restart_game", null);// 打开插屏
        });
    }

    public void Show(bool b)
    {
        if (b)
        {
            button.transform.DOLocalMoveX(0, 0.3f).SetEase(Ease.OutQuart);
        }
        else
        {
            button.transform.DOLocalMoveX(-180, 0.3f).SetEase(Ease.OutQuart);
        }
    }
}
