/*
 * Turns the level label into a toggle for the level select panel whenever G.canShowUISelect allows
 * it, and formats its text, for example 7 as Lv.7.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LevelLabel : MonoBehaviour
{
    Button button;

    public TextMeshProUGUI label;

    void Awake()
    {
        button = GetComponent<Button>();
        button.onClick.AddListener(() =>
        {
            if (G.canShowUISelect)
            {
                var active = !G.ui.levelSelectUI.gameObject.activeSelf;
                G.ui.levelSelectUI.gameObject.SetActive(active);
                // Scan and then Refresh run only when the panel opens; closing it calls neither.
                if (active)
                {
                    G.levelManager.Scan();
                    G.ui.levelSelectUI.Refresh();
                }
            }
        });
    }

    public void SetLevelIdx(int levelIdx)
    {
        label.text = "Lv." + levelIdx.ToString();
    }
}
