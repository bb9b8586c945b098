/*
 * Registers itself in G.screenCapture on Awake. TakeScreenShot starts the capture coroutine only
 * while isCapturing is false and then sets it, so repeat calls are ignored; the coroutine hides
 * gizmos and waits for the end of the frame.
 */
using System.Collections;
using UnityEngine;

public class ScreenCapture : MonoBehaviour
{
    public bool isCapturing = false;
    public RenderTexture renderTexture;
    public Texture2D screenShot;

    void Awake()
    {
        G.screenCapture = this;
    }

    public void TakeScreenShot()
    {
        if (!isCapturing)
        {
            isCapturing = true;
            StartCoroutine(_TakeScreenShot());
        }
    }

    public IEnumerator _TakeScreenShot()
    {
        GizmoManager.Show = false;
        yield return new WaitForEndOfFrame();
    }
}
