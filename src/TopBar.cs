/*
 * Shows diamond, coin and level readouts at the top of the screen, with a level button that
 * toggles the level-select UI. It maps the diamond and coin icons from UI-camera space into
 * main-camera world space, for use as targets. It also plays short scale pops on either icon. Each
 * pop stops any running pop for the same icon before starting, so rapid calls restart instead of
 * stacking.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

public class TopBar : MonoBehaviour
{
    public Image diamondIcon;
    public TextMeshProUGUI diamondLabel;
    public Image coinIcon;
    public TextMeshProUGUI coinLabel;
    public TextMeshProUGUI levelLabel;
    public Button levelBtn;

    // 控制按钮显示
    void Awake()
    {
        // The flag is read once here; if it is false at Awake, the level button gets no listener.
        if(G.canShowUISelect)
        {
            levelBtn.onClick.AddListener(()=>{
                bool active = !G.ui.levelSelectUI.gameObject.activeSelf;
                G.ui.levelSelectUI.gameObject.SetActive(active);
                if(active) 
                {
                    // Scan runs before Refresh only when the panel is being opened, not when it is
                    // closed.
                    G.levelManager.Scan();
                    G.ui.levelSelectUI.Refresh();
                }
            });
        }
    }

    public void ShowLevel(bool isShowLevel) {
        levelBtn.gameObject.SetActive(isShowLevel);
    }

    public void SetLevelIdx(int idx)
    {
        levelLabel.text = "关卡 " + idx;
    }

    public void SetDiamondCount(int count)
    {
        diamondLabel.text = count.ToString();
    }

    public void SetCoinCount(int count)
    {
        coinLabel.text = count.ToString();
    }

    public Vector3 GetDiamondIconWorldPos(float disToCam)
    {
        Camera cam = Camera.main;
        // The icon's screen point under the UI camera becomes a ray from the main camera, and
        // GetPoint returns the point disToCam units along it, for example 10 units in front of the
        // camera, directly behind the icon on screen.
        Vector3 pos = G.ui.uiCam.WorldToScreenPoint(diamondIcon.transform.position);
        return cam.ScreenPointToRay(pos)
            .GetPoint(disToCam);
    }

    public Vector3 GetCoinIconWorldPos(float disToCam)
    {
        Camera cam = Camera.main;
        Vector3 pos = G.ui.uiCam.WorldToScreenPoint(coinIcon.transform.position);
        return cam.ScreenPointToRay(pos)
            .GetPoint(disToCam);
    }

    public void DiamondPop()
    {
        if(diamondCor != null) StopCoroutine(diamondCor);
        if(diamondTween != null) diamondTween.Kill();
        diamondCor = StartCoroutine(_DiamondPop());
    }

    Coroutine diamondCor;
    Tween diamondTween;
    IEnumerator _DiamondPop()
    {
        // Grows the icon to 1.2 times (1.2, 0.9, 0) and shrinks it back to (1.2, 0.9, 0), 0.05 s
        // each way; z stays 0 in both.
        diamondTween = diamondIcon.transform.DOScale(new Vector3(1.2f, 0.9f, 0) * 1.2f, 0.05f);
        yield return diamondTween.WaitForCompletion();
        diamondTween = diamondIcon.transform.DOScale(new Vector3(1.2f, 0.9f, 0), 0.05f);
        yield return diamondTween.WaitForCompletion();
        // Clearing the tween once finished leaves a later pop with nothing to kill.
        diamondTween = null;
    }
    
    public void CoinPop()
    {
        if(coinCor != null) StopCoroutine(coinCor);
        if(coinTween != null) coinTween.Kill();
        coinCor = StartCoroutine(_CoinPop());
    }

    Coroutine coinCor;
    Tween coinTween;
    IEnumerator _CoinPop()
    {
        // The coin pops to 1.2 and back to 1 over 0.1 s in total.
        coinTween = coinIcon.transform.DOScale(Vector3.one * 1.2f, 0.05f);
        yield return coinTween.WaitForCompletion();
        coinTween = coinIcon.transform.DOScale(Vector3.one * 1f, 0.05f);
        yield return coinTween.WaitForCompletion();
        coinTween = null;
    }


}
