/*
 * Keeps a pointer image under the player's finger or mouse. Each frame it reads the first touch on
 * mobile, or the held left mouse button elsewhere, and moves itself to that point on the canvas;
 * with no input it hides the image.
 */
using UnityEngine;
using UnityEngine.UI;

public class FingerUI : MonoBehaviour
{
    Image img;
    Canvas canvas;

    void Awake()
    {
        img = GetComponentInChildren<Image>();
    }

    void Start()
    {
        canvas = G.ui.GetComponent<Canvas>();
    }

    void Update()
    {
        bool inputting = false;
        Vector3 screenPos = new Vector3(0, 0, 0);
        if (Application.isMobilePlatform) {
            if (Input.touchCount > 0) {
                var touch = Input.GetTouch(0);
                inputting = true;
                screenPos = new Vector3(touch.position.x, touch.position.y, 0);
            }
        } else {
            inputting = Input.GetMouseButton(0);
            screenPos = Input.mousePosition;
        }

        if (inputting)
        {
            Vector2 uiPos;
            // The screen point is mapped into the canvas rect's local space through
            // canvas.worldCamera, and TransformPoint then turns it into a world position for this
            // transform.
            RectTransformUtility.ScreenPointToLocalPointInRectangle (canvas.transform as RectTransform,
                screenPos, canvas.worldCamera, out uiPos);
            transform.position = canvas.transform.TransformPoint (uiPos);
            img.enabled = true;
        }
        else
        {
            img.enabled = false;
        }
    }
}
