/*
 * Represents one cell of the level select list. Set fills in the number, tutor ID and thumbnail
 * and stores the owning LevelSelectUI, and a click hands idx back to that owner, so Set must run
 * before the button is pressed.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class LevelSelectSlot : MonoBehaviour
{
    internal LevelSelectUI levelSelectUI;
    
    public Button button;
    public TextMeshProUGUI label;
    
    internal int idx;

    public TextMeshProUGUI tutorIDLabel;
    public RawImage img;
    public Image whiteImg;

    void Awake()
    {
        button.onClick.AddListener(_OnClick);
    }

    public void Set(LevelSelectUI levelSelectUI, int idx, int tutorID, Texture2D thumb, bool hasDuplicateTutorIdx)
    {
        this.levelSelectUI = levelSelectUI;
        this.idx = idx;
        label.text = idx.ToString();
        // A negative tutorID blanks the label, and a duplicated one is shown in red.
        if (tutorID < 0)
        {
            tutorIDLabel.text = "";
        }
        else
        {
            tutorIDLabel.text = tutorID.ToString();
            tutorIDLabel.color = hasDuplicateTutorIdx ? Color.red : Color.black;
        }
        
        // The white overlay is faint (alpha 0.25) over a thumbnail and nearly opaque (0.8) when
        // there is none.
        if (thumb != null)
        {
            img.texture = thumb;
            img.gameObject.SetActive(true);
            whiteImg.color = new Color(1.0f, 1.0f, 1.0f, 0.25f);
        }
        else
        {
            img.gameObject.SetActive(false);
            whiteImg.color = new Color(1.0f, 1.0f, 1.0f, 0.8f);
        }
    }

    void _OnClick()
    {
        levelSelectUI.OnButtonClick(idx);
    }
}
