/*
 * Pages a content RectTransform across a viewport one viewport width at a time, driven by drag
 * events or the optional left and right buttons. State runs stop, drag, swipe, stop. Dragging
 * moves the content directly. Releasing or pressing a button sets swipeDir to -1, 0 or 1 and
 * enters swipe, and Update then eases the content toward the target page until it is within 1.414
 * units, where currPage is committed. While moving, onSwipe gets the clamped fractional page;
 * onPageChange fires at the start of a swipe, with the clamped target, only when that target
 * differs from currPage.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class SwipeView : MonoBehaviour,
IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public enum Direction
    {
        horizontal, vertical
    }
    public enum State
    {
        stop, drag, swipe
    }

    public RectTransform content;
    public RectTransform viewport;
    public Direction direction;
    
    public Button leftButton;
    public Button rightButton;

    public int pageCount = 0;

    public float swipeMinMagnitude = 10f;
    public float swipeSpeed = 5f;
    public float endDragThreshold = 10f;
    public float velocityThreshold = 800f;

    /// <summary>
    /// SkinPage reads this to hide its close button unless it is stop.
    /// </summary>
    internal State state = State.stop;
    /// <summary>
    /// Set only in Awake, so a later viewport resize does not change the page step.
    /// </summary>
    internal float pageWidth;
    /// <summary>
    /// -1 heads to the previous page, 1 to the next, 0 back to currPage; it is reset to 0 when a
    /// swipe is committed.
    /// </summary>
    int swipeDir;
    internal int currPage;

    float beginSwipeTime;
    Vector2 beginSwipePos;

    public System.Action<int> onPageChange;
    public System.Action<float> onSwipe;

    internal List<GameObject> hideObjsWhenSwipe = new List<GameObject>();

    private void Awake()
    {
        pageWidth = viewport.rect.width;
        state = State.stop;
        if(leftButton)
        {
            leftButton.onClick.AddListener(()=>{
                Swipe(-1);
            });
            hideObjsWhenSwipe.Add(leftButton.gameObject);
        }
        if(rightButton)
        {
            rightButton.onClick.AddListener(()=>{
                Swipe(1);
            });
            hideObjsWhenSwipe.Add(rightButton.gameObject);
        }
    }

    private void Update()
    {
        if(state == State.swipe)
        {
            RefreshSwipe();
        }

        if(state == State.drag || state == State.swipe)
        {
            RefreshOnMove();
        }
        
        RefreshLeftRightButtons();
    }

    void RefreshLeftRightButtons()
    {
        if(state == State.stop)
        {
            if(leftButton) leftButton.gameObject.SetActive(currPage > 0);
            // With pageCount 3 and currPage 2, only the left arrow shows; both arrows hide during
            // drag or swipe.
            if(rightButton) rightButton.gameObject.SetActive(currPage < pageCount - 1);
        }
        else
        {
            if(leftButton) leftButton.gameObject.SetActive(false);
            if(rightButton) rightButton.gameObject.SetActive(false);
        }
    }

    void RefreshSwipe()
    {
        Vector2 pos = content.anchoredPosition;
        int targetPage = currPage + swipeDir;
        if (targetPage < 0) targetPage = 0;
        if (targetPage >= pageCount) targetPage = pageCount - 1;

        Vector2 targetPos = new Vector2(-targetPage * pageWidth, 0f);
        float magnitude = (targetPos - pos).magnitude;
        // The step grows with the remaining distance, so motion slows near the end, and the floor
        // of swipeMinMagnitude keeps it from stalling: 400 units away at speed 5 moves about 33
        // units per frame at 60 fps, while 5 units away uses the floor of 10 and moves about 0.83.
        if (magnitude < swipeMinMagnitude) magnitude = swipeMinMagnitude;
        pos = Vector2.MoveTowards(pos, targetPos, magnitude * swipeSpeed * Time.deltaTime);
        content.anchoredPosition = pos;

        // Inside 1.414 units the content snaps exactly onto the page, currPage advances and state
        // returns to stop.
        if (Vector2.Distance(pos, targetPos) < 1.414f)
        {
            content.anchoredPosition = targetPos;
            ReorderPages();
            ResetPagesPosition();
            state = State.stop;
        }
    }

    void RefreshOnMove()
    {
        // A content x of -1.5 page widths maps to 1.5; overscroll past either end is clamped to 0
        // or pageCount - 1.
        float pos = -content.anchoredPosition.x / pageWidth;
        if (pos < 0f) pos = 0f;
        if (pos > pageCount - 1) pos = pageCount - 1;

        if(onSwipe != null) onSwipe(pos);
    }

    public void Swipe(int swipeDir)
    {
        // A press during a running swipe first commits the earlier one, so two quick right presses
        // from page 0 end on page 2 instead of aiming at page 1 twice.
        if(state == State.swipe)
        {
            //quick swipe,end last
            ReorderPages();
            ResetPagesPosition();
        }
        this.swipeDir = swipeDir;
        state = State.swipe;

        // Fires before any motion, so SkinPage starts its button switch while the content is still
        // sliding.
        OnPageChange();
    }
    
    void ReorderPages()
    {
        // Clamping means a swipe past the first or last page leaves currPage where it is.
        currPage += swipeDir;
        if (currPage < 0) currPage = 0;
        if (currPage >= pageCount) currPage = pageCount - 1;

        swipeDir = 0;
    }

    void ResetPagesPosition()
    {
        content.anchoredPosition = new Vector2(-currPage * pageWidth, 0f);
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        if(state == State.swipe)
        {
            //quick swipe,end last
            ReorderPages();
            ResetPagesPosition();
        }
        state = State.drag;
        beginSwipeTime = Time.time;
        beginSwipePos = eventData.position;

    }

    public void OnDrag(PointerEventData eventData)
    {
        Vector2 pos = content.anchoredPosition;

        bool isCappingY = false;
        // Past either end the content follows only 0.3 of the pointer delta instead of 0.5, which
        // gives the edges resistance; the test uses x even in vertical mode.
        if (pos.x > 0) isCappingY = true;
        else if (pos.x < -(pageCount - 1) * pageWidth) isCappingY = true;

        if (direction == Direction.horizontal) pos.x += eventData.delta.x * (isCappingY ? 0.3f : 0.5f);
        if (direction == Direction.vertical) pos.y += eventData.delta.y * (isCappingY ? 0.3f : 0.5f);
        content.anchoredPosition = pos;
        state = State.drag;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        float dTime = Time.time - beginSwipeTime;
        // Velocity is in screen pixels per second over the whole drag: 300 pixels in 0.25 s gives
        // 1200, above the 800 default, and rightward motion leads to the previous page.
        float velocity = (eventData.position.x - beginSwipePos.x) / dTime;
        // A last frame delta or an average velocity past its threshold picks the direction.
        // Otherwise the content must be dragged more than half a page from the current page.
        // swipeDir keeps its earlier value, normally 0, when nothing matches.
        if (eventData.delta.x > endDragThreshold || velocity > velocityThreshold)
            swipeDir = -1;
        else if (eventData.delta.x < -endDragThreshold || velocity < -velocityThreshold)
            swipeDir = 1;
        else if (content.anchoredPosition.x + currPage * pageWidth > pageWidth * 0.5f)
            swipeDir = -1;
        else if (content.anchoredPosition.x + currPage * pageWidth < -pageWidth * 0.5f)
            swipeDir = 1;

        // Entering swipe even with swipeDir 0 lets RefreshSwipe ease the content back to the
        // current page.
        state = State.swipe;

        OnPageChange();
    }

    void OnPageChange()
    {
        // Uses the same clamp as ReorderPages, so listeners get the page the swipe will settle on.
        int newPage = currPage + swipeDir;
        newPage = Mathf.Clamp(newPage, 0, pageCount-1);
        if(newPage != currPage)
        {
            if(onPageChange != null) onPageChange(newPage);
        }
    }

}
