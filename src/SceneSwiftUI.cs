/*
 * Drives a black overlay that darkens to half opacity and back, blocking raycasts while dark.
 * After every fade-out it also opens the level_fail ad and reports level status -1 for the current
 * level, so FadeOutFadeIn doubles as the level-failure transition. Stop cancels any running fade
 * and clears the overlay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Obdatec.Extend;

public class SceneSwiftUI : MonoBehaviour
{
    public Image background;

    void Awake()
    {
        background.color = new Color(0, 0, 0, 0);
        background.raycastTarget = false;
    }

    public void Stop()
    {
        StopAllCoroutines();
        background.color = new Color(0, 0, 0, 0);
        background.raycastTarget = false;
    }

    public void FadeOutFadeIn(float outTime, float inTime)
    {
        StartCoroutine(_FadeOutFadeIn(outTime, inTime));
    }

    IEnumerator _FadeOutFadeIn(float outTime, float inTime)
    {
        // Nested yields make the fade-in wait until the fade-out, ad call and status report have
        // finished.
        yield return StartCoroutine(_FadeOut(outTime));
        yield return StartCoroutine(_FadeIn(inTime));
    }

    IEnumerator _FadeOut(float time)
    {
        background.raycastTarget = true;
        float tick = 0;
        while (tick < time)
        {
            tick += Time.deltaTime;
            float factor = tick / time;
            // Alpha climbs from 0 toward 0.5 as tick approaches time.
            background.color = new Color(0, 0, 0, factor * 0.5f);

            yield return null;
        }
            Debug.Log("过关失败");
            MonoSingleton<Obdatec.ADManager, Obdatec.ADBase>.Instance.OpenAd("level_fail", null);// 打开插屏

        UmengAnalytics.instance.LevelStatus("-1",G.levelManager.GetCurrentLevelIdx());

        
    }

    IEnumerator _FadeIn(float time)
    {
        float tick = 0;
        while (tick < time)
        {
            tick += Time.deltaTime;
            float factor = 1f - (tick / time);
            background.color = new Color(0, 0, 0, factor * 0.5f);

            yield return null;
        }
        background.raycastTarget = false;
    }
}
