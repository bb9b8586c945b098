/*
 * Animates a helicopter. Fly starts the flying animation, and Update then spins the top rotor
 * about Y and the side rotor about X, speeding up to a cap. Restart stops and zeroes the rotors,
 * plays the standing animation and reapplies the recorded skin.
 */
using UnityEngine;

public class Helicopter : MonoBehaviour, IRestart {
    public GameObject top;
    private float topRotate = 0;
    public GameObject side;

    public float rotateAcc = 2600f;
    public float maxRotateSpeed = 3600f;
    public float rotateSpeed;
    public bool isFlying;
    public Animator anim;

    public Material[] mats;
    private MeshRenderer[] renderers;

    public void Awake() {
        anim = GetComponentInChildren<Animator>();
        renderers = GetComponentsInChildren<MeshRenderer>();
    }

    public void SetSkin(int skinIdx) {
        foreach (var renderer in renderers) {
            // skinIdx indexes mats directly, and every renderer gets the same shared material.
            renderer.sharedMaterial = mats[skinIdx];
        }
    }

    public void SetData(EntityData data) {
        transform.rotation = Quaternion.Euler(0, data.rotation, 0);
        transform.localScale = Vector3.one * data.scale;
    }

    private void Start() {
        SetSkin(G.record.heliSkin);
    }

    public void Restart() {
        rotateSpeed = 0f;
        anim.SetTrigger("Stand");
        isFlying = false;
        topRotate = 0f;
        top.transform.localRotation = Quaternion.Euler(0, topRotate, 0);
        side.transform.localRotation = Quaternion.Euler(topRotate, 0, 0);
        SetSkin(G.record.heliSkin);
    }

    public void Fly() {
        isFlying = true;
        anim.SetTrigger("Fly");
    }

    private void Update() {
        if (isFlying) {
            rotateSpeed += rotateAcc * Time.deltaTime;
            // With the defaults, speed rises by 2600 per second and reaches the 3600 cap after
            // about 1.38 s.
            if (rotateSpeed >= maxRotateSpeed) {
                rotateSpeed = maxRotateSpeed;
            }
            // The angle grows without bound; Euler only uses its value modulo 360.
            topRotate += Time.deltaTime * rotateSpeed;
            top.transform.localRotation = Quaternion.Euler(0, topRotate, 0);
            side.transform.localRotation = Quaternion.Euler(topRotate, 0, 0);
        }
    }
}
