/*
 * Copies the SwipeView content's anchored position onto another content in LateUpdate, after the
 * view's Update has moved it that frame.
 */
using UnityEngine;

public class SwipeViewFollower : MonoBehaviour
{
    public SwipeView swipeView;
    public RectTransform content;
    public RectTransform viewport;

    void LateUpdate()
    {
        content.anchoredPosition = swipeView.content.anchoredPosition;
    }

}
