/*
 * Runs a two-page skin screen whose page is chosen by a SwipeView. Each page change shrinks the
 * purchase-button container to zero, waits 0.2 s, switches which purchase button and which view
 * are active, then scales the container back up over 0.2 s. Every frame it shows a blocking mask
 * while either skin page reports isUnlocking, and it hides the close button unless the swipe view
 * is stopped. Opening hides the top bar's level button, turns the show camera on and refreshes
 * currency and banner; closing undoes the first two and refreshes the banner again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class SkinPage : MonoBehaviour
{
    public Button closeBtn;

    public RescuerSkinPage rescuerSkinPage;
    public HeliSkinPage heliSkinPage;

    public GameObject rescuerView;
    public GameObject heliView;

    public GameObject purchaseBtnContainer;
    public GameObject purchaseBtn0;
    public GameObject purchaseBtn1;

    public GameObject mask;

    public SwipeView swipeView;

    private void Awake()
    {
        // A close is refused only while the rescuer page is unlocking; after hiding, the currency
        // labels and the button states that depend on them are refreshed.
        closeBtn.onClick.AddListener(()=>
        {
            if(!rescuerSkinPage.isUnlocking)
            {
                gameObject.SetActive(false);
                G.ui.RefreshDiamondsAndCoins();
            }
        });
        swipeView.onPageChange += (page) =>
        {
            SwichPurchaseBtns(page);
        };
        // Starts on page 0 with no animation, which matches the swipe view's initial currPage of
        // 0.
        SetPage(0);

        // A width/height ratio above 0.7 counts as wide: 1080x1920 gives 0.5625, so the swipe view
        // sits at y -388, while 1536x2048 gives 0.75 and uses -287.
        bool isWide = 1f * Screen.width / Screen.height > 0.7f;
        (swipeView.transform as RectTransform).anchoredPosition = new Vector2(0f, isWide ? -287f : -388f);
    }

    private void Update()
    {
        bool m = false;
        m |= rescuerSkinPage.isUnlocking;
        m |= heliSkinPage.isUnlocking;
        mask.SetActive(m);

        bool closeBtnActive = true;
        closeBtnActive &= swipeView.state == SwipeView.State.stop;
        closeBtn.gameObject.SetActive(closeBtnActive);
    }

    public void RefreshButtonState()
    {
        rescuerSkinPage.RefreshButtonState();
        heliSkinPage.RefreshButtonState();
    }

    void OnEnable()
    {
        G.ui.topBar.ShowLevel(false);
        G.ui.RefreshDiamondsAndCoins();
        G.showPiece.SetCameraActive(true);
        G.ui.RefreshShowBanner();
        // A switch cut short by a close (its coroutine stops on disable) runs again on reopening.
        if(purchaseBtnContainer.transform.localScale == Vector3.zero) SwichPurchaseBtns(switchBtnPage);
    }

    void OnDisable()
    {
        G.ui.topBar.ShowLevel(true);
        G.showPiece.SetCameraActive(false);
        G.ui.RefreshShowBanner();
    }

    public void SwichPurchaseBtns(int page)
    {
        // Stopping the running coroutine and killing its tween keeps a single switch animation
        // driving the container's scale, even when pages change quickly.
        if(switchBtnCorou != null) StopCoroutine(switchBtnCorou);
        if(switchBtnTween != null) switchBtnTween.Kill();
        switchBtnPage = page;
        switchBtnCorou = StartCoroutine(_SwichPurchaseBtns(page));
    }

    Coroutine switchBtnCorou;
    Tween switchBtnTween;
    int switchBtnPage;
    IEnumerator _SwichPurchaseBtns(int page)
    {
        purchaseBtnContainer.transform.localScale = Vector3.zero;
        yield return new WaitForSeconds(0.2f);

        SetPage(page);
        switchBtnTween = purchaseBtnContainer.transform.DOScale(Vector3.one, 0.2f);
        yield return switchBtnTween.WaitForCompletion();
    }

    /// <summary>
    /// Page 0 shows the rescuer view and the first purchase button, page 1 the heli view and the
    /// second; any other number hides all four.
    /// </summary>
    void SetPage(int page)
    {
        purchaseBtn0.SetActive(page == 0);
        purchaseBtn1.SetActive(page == 1);
        rescuerView.SetActive(page == 0);
        heliView.SetActive(page == 1);
    }
}
