/*
 * Persistent preview holder registered as G.showPiece; it applies the chosen rescuer skin to both
 * preview rescuers and the heli skin to the preview heli, with cameras off until SetCameraActive
 * turns them on.
 */
using System;
using UnityEngine;

public class ShowPiece : MonoBehaviour
{
    public Camera rescuerCam;
    public Camera heliCam;

    public ShowPieceRescuer rescuer0;
    public ShowPieceRescuer rescuer1;

    public ShowPieceHeli heli;

    [NonSerialized]
    internal int rescuerSkinIdx;

    [NonSerialized]
    internal int heliSkinIdx;

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
        G.showPiece = this;
        SetCameraActive(false);
    }

    public void SetRescuerSkin(int skinIdx)
    {
        rescuerSkinIdx = skinIdx;
        rescuer0.SetSkin(skinIdx);
        rescuer1.SetSkin(skinIdx);
    }

    public void SetHeliSkin(int skinIdx)
    {
        heliSkinIdx = skinIdx;
        heli.SetSkin(skinIdx);
    }

    public void SetCameraActive(bool b)
    {
        if (heliCam)
        {
            heliCam.gameObject.SetActive(b);
        }
        if (rescuerCam)
        {
            rescuerCam.gameObject.SetActive(b);
        }
    }
}
