/*
 * Each frame, sets this object's own Image to disableSprite while the nearest Button on this
 * object or a parent has its component disabled, and otherwise to the sprite captured in Awake.
 */
using UnityEngine;
using UnityEngine.UI;

public class CustomDisableImg : MonoBehaviour
{
    Button button;
    Sprite normalSprite;
    public Sprite disableSprite;
    Image image;
    void Awake()
    {
        image = GetComponent<Image>();
        button = GetComponentInParent<Button>();
        normalSprite = image.sprite;
    }

    void Update()
    {
        if (!button.enabled)
        {
            image.sprite = disableSprite;
        }
        else
        {
            image.sprite = normalSprite;
        }
    }
}
