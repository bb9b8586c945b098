/*
 * One skin tile: it holds its type and index, shows a colour or gray sprite by unlock state, and
 * reports clicks by index through onClick. Selection and the roulette highlight both tint the
 * button through RefreshButtonColor.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SkinItem : MonoBehaviour
{
    public SkinType skinType;
    public Sprite[] skinSprites;
    public Sprite[] graySprites;
    public Image img;
    public Button btn;

    internal int index;

    public Action<int> onClick;

    public Color originColor;
    public Color selectedColor;
    public Color lockColor;

    bool _isSelected;
    bool _isHighlighted;
    public bool isSelected
    {
        set
        {
            _isSelected = value;
            RefreshButtonColor();
        }
    }
    public bool isHighlighted
    {
        set
        {
            _isHighlighted = value;
            RefreshButtonColor();
        }
    }

    void RefreshButtonColor()
    {
        // Either flag alone gives the selected colour, so a highlight during the roulette shows
        // even on unselected tiles.
        btn.image.color = (_isSelected || _isHighlighted) ? selectedColor : originColor;
    }
    [NonSerialized]
    internal bool unlocked;
    void Awake()
    {
        btn.onClick.AddListener(() =>
        {
            onClick?.Invoke(index);
        });
    }

    public void Setup(SkinType skinType, int index)
    {
        this.skinType = skinType;
        this.index = index;
    }

    public void Refresh()
    {
        if (skinType == SkinType.Rescuer)
        {
            unlocked = G.record.IsUnlockRescuerSkin(index);
        }
        else if (skinType == SkinType.Heli)
        {
            unlocked = G.record.IsUnlockHeliSkin(index);
        }


        // index must be valid for both sprite arrays; a skin type other than Rescuer or Heli keeps
        // the previous unlocked value.
        img.sprite = unlocked ? skinSprites[index] : graySprites[index];
        img.color = unlocked ? Color.white : lockColor;
    }
}
