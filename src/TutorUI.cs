/*
 * Plays tutorial finger animations named "Tutor" plus an index through an Animator, each call
 * gated by isOpen. step counts changes of animation index, and ShowByLevelIdx starts the tutorial
 * only while step is 0. Restart hides the tutorial and resets that count. On wide screens, with
 * aspect above 0.7, the object scales by the aspect ratio.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorUI : MonoBehaviour
{

    public Animator anim;
    public Image finger;

    public bool isOpen = false;  //刚刚看完视频的玩家回到游戏第一关本是显示提示信息，现在要求不显示。

    internal int step = 0;
    int lastPlayedAnimIdx = 0;

    private void Awake()
    {
        bool isWide = 1f * Screen.width / Screen.height > 0.7f;
        if(isWide)
        {
            // 1536x2048 gives 0.75, so the tutorial is scaled to 0.75 on each axis.
            float scale = 1f * Screen.width / Screen.height;
            transform.localScale = new Vector3(scale, scale, scale);
        }
    }

    public void ShowByLevelIdx(int levelIdx)
    {
        // Levels 1 and 2 force the tutorial open and refresh the skip button, which keeps itself
        // out of view on those levels.
        if(levelIdx == 1 || levelIdx == 2)
        {
            isOpen = true;
            G.ui.skipBtn.Refresh();
        }

        if(!isOpen) return;
        if(step > 0) return;

        int startTutorIdx = G.levelManager.GetCurrentTutorIdx();
        // A negative tutor index hides the tutorial instead of playing anything.
        if(startTutorIdx >= 0)
        {
            PlayAnim(startTutorIdx);
        }
        else Stop();
    }

    public void ShowByAnimIdx(int tutorIdx, int animIdx)
    {
        if(!isOpen) return;

        int currentTutorIdx = G.levelManager.GetCurrentTutorIdx();
        if(currentTutorIdx == tutorIdx)
        {
            PlayAnim(animIdx);
        }
    }

    public void PlayAnim(int idx)
    {
        if(!isOpen) return;
        finger.color = Color.white;
        gameObject.SetActive(true);
        anim.Play("Tutor" + idx);
        // Replaying the same index restarts the animation but does not advance step.
        if(lastPlayedAnimIdx != idx)
        {
            Debug.Log("Tutor" + idx);
            step++;
        }
        lastPlayedAnimIdx = idx;
    }

    public void Restart()
    {
        Stop();
        step = 0;
    }

    public void Stop()
    {
        gameObject.SetActive(false);
    }
}
