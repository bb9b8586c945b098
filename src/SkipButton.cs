/*
 * Wraps a rewarded-ad button. Awake activates it only if the ad for its placement is ready, and
 * logs show, play and complete events through TjManager. A successful ad marks the tutorial open,
 * adds one to the level's retry count and restarts the level. Refresh decides visibility, and Show
 * slides the button between x 0 (shown) and x 150 (hidden) instead of toggling its object.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Obdatec;
using Obdatec.Extend;
public class SkipButton : MonoBehaviour
{
    public Button button;

    private void Awake()
    {
        button.gameObject.SetActive(false);
        // If the ad is not ready at Awake, the object stays inactive, so later Show calls only
        // move an invisible button.
        if(MonoSingleton<ADManager,ADBase>.Instance.IsAdReady("dj_mfzs"))
        {
             MonoSingleton<TjManager,TjBase>.Instance.TJCustomEvent ("onVideoShow", "hdyj_AD_dj");
            button.gameObject.SetActive(true);
        }
        button.onClick.AddListener(()=>
        {
            MonoSingleton<TjManager,TjBase>.Instance.TJCustomEvent ("onVideoPlay", "hdyj_AD_dj");
            ADManager.Instance.OpenAd("dj_mfzs",(bool State) =>
                    {
                        // Only a true result grants the reward; on false nothing changes beyond
                        // the log line.
                        if (State == true)
                        {
                            Debug.Log("提示广告播放成功");
                            OnRewardVideoClosed(true);
                            MonoSingleton<TjManager,TjBase>.Instance.TJCustomEvent ("onVideoCompleted", "hdyj_AD_dj");
                        }
                        else
                        {
                            Debug.Log("提示广告播放失败");
                        }
                    });
        });
    }

    public void Refresh()
    {
        bool notShowing = !G.ui.coverPage.gameObject.activeSelf;
        bool isTutorOpen = G.ui.tutorUI.isOpen;

        int levelIdx = G.levelManager.GetCurrentLevelIdx();
        int tutorIdx = G.levelManager.GetCurrentTutorIdx();

        bool isLevelTutor = (levelIdx == 1 || levelIdx == 2);

        // Slides in only when the cover page is inactive, the tutorial is not open, the level
        // index is neither 1 nor 2, and the tutor index is zero or more.
        Show(notShowing && !isTutorOpen && !isLevelTutor && tutorIdx >= 0);
    }
       //广告关闭的时候回调的方法,如果广告成功播放完成,result为true,否则result为false
    void OnRewardVideoClosed(bool result)
    {
        //播放完成获取奖励
        if (result)
        {
            int levelIdx = G.levelManager.GetCurrentLevelIdx();
            // Setting isOpen before the restart lets TutorUI's isOpen checks pass in the restarted
            // level.
            G.ui.tutorUI.isOpen = true;
            G.level.retryCount ++;
            G.levelManager.RestartLevel(false);
        }
    }

    void Start()
    {
        // Starting at x 150 leaves the button in its hidden slot until Show moves it to 0.
        var position = button.transform.localPosition;
        position.x = 150;
        button.transform.localPosition = position;
    }

    public void Show(bool b)
    {
        if(b) button.transform.DOLocalMoveX(0, 0.3f).SetEase(Ease.OutCubic);
        else button.transform.DOLocalMoveX(150, 0.3f).SetEase(Ease.OutCubic);
    }

}
