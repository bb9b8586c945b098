/*
 * Keeps an icon beside a text label by moving it, each frame, to the left edge of the label's
 * rendered text plus offset, using the label's horizontal alignment to find that edge.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class IconValueSet : MonoBehaviour
{
    public Image icon;
    public TextMeshProUGUI label;
    public float offset;
    
    void LateUpdate()
    {
        Vector3 iconPos = icon.transform.localPosition;
        Vector2 labelRenderSize = label.GetRenderedValues(true);
        // The low alignment bits mark left, center and right; if none is set, the icon's x is left
        // alone. For example, centered text 100 wide at x 0 with offset -10 puts the icon at -60.
        bool left = ((int)label.alignment & 1) > 0;
        bool center = ((int)label.alignment & 2) > 0;
        bool right = ((int)label.alignment & 4) > 0;
        if (left)
        {
            iconPos.x = label.transform.localPosition.x + offset;
        }

        if (center)
        {
            iconPos.x = label.transform.localPosition.x - labelRenderSize.x * 0.5f + offset;
        }

        if (right)
        {
            iconPos.x = label.transform.localPosition.x - labelRenderSize.x + offset;
        }

        icon.transform.localPosition = iconPos;
    }
}
