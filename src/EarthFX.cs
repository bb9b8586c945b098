/*
 * Shows the beach or ice particle effect to match the level theme and keeps that system's emission
 * module, so setting rateOverTime changes its emission rate.
 */
using UnityEngine;

public class EarthFX : MonoBehaviour, IRestart {
    public ParticleSystem beachFX;
    public ParticleSystem iceFX;
    private ParticleSystem.EmissionModule emission;

    public void Start() {
        Restart();
    }

    public void Restart() {
        beachFX.gameObject.SetActive(G.level.theme == 0);
        iceFX.gameObject.SetActive(G.level.theme == 1);
        if (G.level.theme == 0) {
            emission = beachFX.emission;
        }
        if (G.level.theme == 1) {
            emission = iceFX.emission;
        }
    }

    public float rateOverTime {
        set {
            emission.rateOverTime = value;
        }
    }
}
