/*
 * Sets up the opening camera and picks NavModule's mode. SetData decides whether the camera
 * follows and stores where the help sign goes. PlayOpeningCam's coroutine either pans from the
 * sufferer toward the rescuers, then switches to finger camera and followFinger navigation, or
 * frames the whole grid statically and uses shortest navigation. Both branches end by showing the
 * level's tutorial.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using DG.Tweening.Core;


public class RehearsalModule : MonoBehaviour
{
    [Header("-")]
    private CameraFollower camFollower;
    public Rescuer rescuer0;
    public Rescuer rescuer1;
    public Sufferer sufferer;
    public FarmGroup farmGroup;

    [Header("-")]
    int helpMeDirV = 1;
    int helpMeDirH = 1;
    Vector3 helpMePos;
    bool doCamFollow;


    void Awake()
    {
        camFollower = G.level.camFollower;
        rescuer0 = G.level.rescuer0;
        rescuer1 = G.level.rescuer1;
        sufferer = G.level.sufferer;
        farmGroup = G.level.farmGroup;
    }

    public void SetData (LevelFileData data)
    {
        // In automatic mode, the camera follows when the grid is wider than 20 or deeper than 36
        // quads.
        if (data.cameraFollow == 0) { // 自动
            if (farmGroup.quadNumX > 20 || farmGroup.quadNumY > 36) {
                doCamFollow = true;
            }
            else {
                doCamFollow = false;
            }
        }
        else if (data.cameraFollow == 1) { // 关
            doCamFollow = false;
        }
        else { // 开
            doCamFollow = true;
        }

        helpMePos = data.helpMePos;
        helpMeDirH = data.helpMeDirH;
        helpMeDirV = data.helpMeDirV;
    }

    DG.Tweening.Tween cameraTween;

    public void GameStart ()
    {
        // Stops a pan still running from an earlier attempt from changing shiftValue.
        if (cameraTween != null) {
            cameraTween.Kill();
        }
    }

    public void PlayOpeningCam ()
    {
        StartCoroutine(_PlayOpeningCam());
    }

    IEnumerator _PlayOpeningCam ()
    {
        if (doCamFollow) {
            if (G.level.retryCount == 0) {
                // The level stays in the opening state during the pan and becomes rescue when the
                // branch finishes.
                G.level.state = LevelState.opening; // 临时状态

                // Aims at the grid's centre in x and at 40% of its depth. The pan's end point
                // moves at most 10 units toward it.
                float wm = farmGroup.quadNumX * farmGroup.quadScale;
                float hm = farmGroup.quadNumY * farmGroup.quadScale;
                var framingPos = new Vector3(wm * 0.5f, 0, hm * 0.4f);

                camFollower.pattern = CameraFollower.Pattern.from_to;
                camFollower.fromPos = sufferer.transform.position;
                camFollower.fromPos.x = 8;
                camFollower.toPos = (rescuer0.transform.position + rescuer1.transform.position) / 2f;
                camFollower.toPos.x = 8;
                camFollower.toPos = Vector3.MoveTowards(camFollower.toPos, framingPos, 10);
                camFollower.offsetScale = 1;
                camFollower.shiftValue = 0;
                camFollower.RefreshCamPos(-1);

                while (G.ui.isCoverShow) {
                    yield return null; // 等遮罩结束
                }

                yield return null;
                G.ui.ShowHelpSign(helpMePos, helpMeDirH, helpMeDirV);
                yield return new WaitForSeconds(1.5f); // 显示求救标志一段时间

                // Tweens shiftValue from its current value, 0, to 1 over 1.5 s. Retries skip the
                // tween and set 1 directly.
                cameraTween = DOTween.To(()=> camFollower.shiftValue, x=> camFollower.shiftValue = x, 1, 1.5f); // 改变相机偏移缩放
                cameraTween.SetEase(Ease.InOutSine);
                yield return cameraTween.WaitForCompletion();
            }

            camFollower.shiftValue = 1;
            G.level.state = LevelState.rescue;
            camFollower.pattern = CameraFollower.Pattern.finger;
            // Both finger points start where the pan ended, so the finger camera begins from that
            // view.
            camFollower.fingerObj0 = camFollower.fingerObj1 = camFollower.toPos;
            G.nav.mode = NavModule.Mode.followFinger;
        }
        else {
            float wm = farmGroup.quadNumX * farmGroup.quadScale;
            float hm = farmGroup.quadNumY * farmGroup.quadScale;
            float minScaleX = 1;
            // The static zoom is the largest of 1, width/16 and depth/28.8. For example, a 20 by
            // 36 grid at quadScale 1 gives 1.25 for both ratios, so the zoom is 1.25.
            float tempMinScaleX = wm / 16f;
            float tempMinScaleY = hm / 28.8f;

            camFollower.targetPos = new Vector3(wm * 0.5f, 0, hm * 0.4f);
            camFollower.offsetScale = Mathf.Max(minScaleX, tempMinScaleX, tempMinScaleY); //超过8m，就开始扩大偏移量
            camFollower.RefreshCamPos(-1);

            while (G.ui.isCoverShow) {
                yield return null; // 等遮罩结束
            }

            // The help sign is shown only on the first attempt.
            if (G.level.retryCount == 0) {
                yield return null;
                G.ui.ShowHelpSign(helpMePos, helpMeDirH, helpMeDirV);
            }

            G.nav.mode = NavModule.Mode.shortest;
        }

        G.ui.tutorUI.ShowByLevelIdx(G.levelManager.GetCurrentLevelIdx());
    }
}
