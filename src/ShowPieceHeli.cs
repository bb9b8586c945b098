/*
 * A display helicopter. SetSkin puts one material on every child MeshRenderer, and while isFlying,
 * Update spins the top rotor about Y and the side rotor about X by the same growing angle.
 */
using UnityEngine;

public class ShowPieceHeli : MonoBehaviour
{
    public GameObject top;
    float topRotate;
    public GameObject side;

    public float rotateSpeed;

    public Animator anim;

    public Material[] mats;

    MeshRenderer[] renderers;
    public bool isFlying;

    public Material matte;

    public void Awake()
    {
        anim = GetComponentInChildren<Animator>();
    }

    public void SetSkin(int skinIdx, bool isMatte = false)
    {
        if (renderers == null)
        {
            // Renderers are collected on the first SetSkin call and reused afterwards.
            renderers = GetComponentsInChildren<MeshRenderer>();
        }

        foreach (var r in renderers)
        {
            // Matte overrides the skin; otherwise skinIdx must be a valid index into mats.
            r.sharedMaterial = isMatte ? matte : mats[skinIdx];
        }
    }

    private void Update()
    {
        if(isFlying)
        {
            topRotate += Time.deltaTime * rotateSpeed;
            top.transform.localRotation = Quaternion.Euler(0, topRotate, 0);
            side.transform.localRotation = Quaternion.Euler(topRotate, 0, 0);
        }
    }
}
