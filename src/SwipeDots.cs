/*
 * Colours one dot per SwipeView page from the fractional page position the view reports while
 * moving. A dot at distance 0 gets activeColor, at distance 1 or more inactiveColor, and in
 * between a blend.
 */
using UnityEngine;
using UnityEngine.UI;

public class SwipeDots : MonoBehaviour
{
    public SwipeView swipView;
    public Image dotTemplate;
    public Color activeColor = Color.white;
    public Color inactiveColor = Color.gray;

    Image[] dots;

    private void Awake()
    {
        swipView.onSwipe += OnMove;
    }

    // Use this for initialization
    void Start()
    {
        // The template itself is dot 0 and the clones are parented here, so pageCount must be at
        // least 1.
        dots = new Image[swipView.pageCount];
        dots[0] = dotTemplate;
        for (int i = 1; i < dots.Length; i++)
        {
            dots[i] = Instantiate(dotTemplate);
            dots[i].transform.SetParent(transform);
            dots[i].transform.localScale = Vector3.one;
        }
        OnMove(0f);
    }

    void OnMove(float f)
    { 
        float rounded = Mathf.Round(f);
        // Positions within 0.2 of a whole page snap to it: 1.15 becomes 1, so dot 1 is fully
        // active, while 1.5 leaves dots 1 and 2 half blended; Color.Lerp clamps its t, so farther
        // dots stay inactive.
        if(Mathf.Abs(f-rounded) < 0.2f) f = rounded;

        for (int i = 0; i < dots.Length; i++)
        {
            Color c = Color.Lerp(activeColor, inactiveColor, Mathf.Abs(i - f));
            dots[i].color = c;
        }
    }
}
