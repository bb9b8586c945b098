/*
 * Wires the cover page's button so one click dismisses the cover and starts play: it hides the
 * page, shows the top bar, refreshes the retry, skip and currency displays, and reports the level
 * entry to analytics.
 */
using UnityEngine;
using UnityEngine.UI;

public class CoverPage : MonoBehaviour
{
    public Button button;

    void Awake()
    {
        button.onClick.AddListener(() =>
        {
            gameObject.SetActive(false);
            G.ui.isCoverShow = false; 
            G.ui.topBar.gameObject.SetActive(true);
            G.ui.retryBtn.Refresh();
            if (G.levelManager.GetCurrentLevelIdx() != 1 && G.levelManager.GetCurrentLevelIdx() != 2)
            {
                G.ui.skipBtn.Refresh();
            }
            G.ui.RefreshDiamondsAndCoins();
            Debug.Log("开始游戏" + G.levelManager.GetCurrentLevelIdx());
            UmengAnalytics.instance.LevelEnter(G.levelManager.GetCurrentLevelIdx());
        });
    }
}
