/*
 * Builds and maintains a pooled grid of level slots from the level manager's lists, and wires
 * buttons that close the panel, reset saved records, grant 3 diamonds and 10 coins, or switch to
 * the skin page. Refresh grows the slot pool to the level count, shows one slot per level and
 * hides the rest. Slot clicks come back through OnButtonClick to jump to a level. The scroll
 * position is restored from PlayerPrefs in Start and saved on every scroll change.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LevelSelectUI : MonoBehaviour
{
    public Button bg;
    public LevelSelectSlot slotTemplate;
    public GameObject grid;
    public Button clearBtn;
    public Button addDCBtn;
    public Button skinBtn;
    /// <summary>
    /// Pool of created slots; Refresh only ever adds to it, so slots beyond the current level count
    /// are hidden rather than destroyed.
    /// </summary>
    List<LevelSelectSlot> slots = new List<LevelSelectSlot>();
    public ScrollRect scrollRect;

    void Awake()
    {
        bg.onClick.AddListener(() =>
        {
            gameObject.SetActive(false);
        });

        clearBtn.onClick.AddListener(() =>
        {
            G.record.ClearDiamondsAndCoins();
            G.record.ClearUnlockSkin();
            G.record.ClearHasOpenSkin();
            G.record.ClearFreeTime();

            G.ui.RefreshDiamondsAndCoins();
        });

        addDCBtn.onClick.AddListener(() =>
        {
            G.record.gameDiamondCount += 3;
            G.record.gameCoinCount += 10;
            G.record.SaveDiamondsAndCoins();

            G.ui.RefreshDiamondsAndCoins();
        });

        skinBtn.onClick.AddListener(() =>
        {
            G.ui.skinPage.gameObject.SetActive(true);
            gameObject.SetActive(false);
        });

        // Clears whatever sits under the grid at load, so the grid holds only the slots Refresh
        // later instantiates.
        MyTool.DestroyChildren(grid.transform);
    }

    void Start()
    {
        // Defaults to 1, the top of a vertical ScrollRect, when no position has been saved yet.
        scrollRect.verticalNormalizedPosition = PlayerPrefs.GetFloat("LevelSelectUI_ViewY", 1f);
        scrollRect.onValueChanged.AddListener(onScrollRectChange);
    }

    void onScrollRectChange(Vector2 value)
    {
        PlayerPrefs.SetFloat("LevelSelectUI_ViewY", value.y);
    }

    public void Refresh()
    {
        List<int> idxs = G.levelManager.levelIdxs;
        List<int> tutorIdxs = G.levelManager.tutorIdxs;
        List<Texture2D> thumbs = G.levelManager.thumbs;

        for (int i = slots.Count; i < idxs.Count; ++i)
        {
            LevelSelectSlot slot = Instantiate(slotTemplate);
            slot.transform.SetParent(grid.transform);
            slot.transform.localPosition = Vector3.zero;
            slot.transform.localScale = Vector3.one;
            slot.gameObject.SetActive(false);
            slots.Add(slot);
        }

        for (int i = 0; i < slots.Count; ++i)
        {
            LevelSelectSlot slot = slots[i];
            if (i < idxs.Count)
            {
                int realIdx = idxs[i];
                // tutorIdxs and thumbs are indexed in step with idxs, so both must be at least as
                // long as idxs.
                int tutorIdx = tutorIdxs[i];
                Texture2D thumb = thumbs[i];
                bool hasDuplicateTutorIdx = false;
                // A slot's tutorial id is marked when any other listed level shares the same tutorial
                // index, so every copy of a shared tutorial is marked, not just the later ones.
                for (int j = 0; j < slots.Count; ++j)
                {
                    if (j < idxs.Count && i != j && tutorIdx == tutorIdxs[j])
                    {
                        hasDuplicateTutorIdx = true;
                        break;
                    }
                }

                slot.gameObject.SetActive(true);
                slot.Set(this, realIdx, tutorIdx, thumb, hasDuplicateTutorIdx);
            }
            else
            {
                slot.gameObject.SetActive(false);
            }
        }
    }

    public void OnButtonClick(int idx)
    {
        G.levelManager.GotoRealIdx(idx, true);
    }
}
