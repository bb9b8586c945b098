/*
 * Each frame, swaps the button's image between the sprite it had at Awake and disableSprite,
 * following the Button component's enabled flag rather than its interactable state.
 */
using UnityEngine;
using UnityEngine.UI;

public class CustomDisableBtn : MonoBehaviour
{
    Button button;
    Sprite normalSprite;
    public Sprite disableSprite;
    void Awake()
    {
        button = GetComponent<Button>();
        normalSprite = button.image.sprite;
    }

    void Update()
    {
        if (!button.enabled)
        {
            button.image.sprite = disableSprite;
        }
        else
        {
            button.image.sprite = normalSprite;
        }
    }
}
