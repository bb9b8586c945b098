/*
 * Resizes this RectTransform every frame to the screen's safe area, converted into canvas units.
 */
using UnityEngine;
using UnityEngine.UI;

public class SafeArea : MonoBehaviour
{
    RectTransform rectTrans;
    CanvasScaler canvasScaler;

    void Awake()
    {
        rectTrans = transform as RectTransform;
        canvasScaler = GetComponentInParent<CanvasScaler>();
    }

    void Start()
    {
        RefreshSafeArea();
    }

    void Update()
    {
        RefreshSafeArea();
    }

    void RefreshSafeArea()
    {
        // Converts screen pixels to canvas units: a 1080 reference on a 1440-wide screen gives
        // 0.75, so a 1440-pixel safe width becomes 1080.
        float scale = canvasScaler.referenceResolution.x / Screen.width;

        Vector2 size;
        size.x = Screen.safeArea.width * scale;
        size.y = Screen.safeArea.height * scale;
        rectTrans.sizeDelta = size;
    }
}
