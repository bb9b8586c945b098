/*
 * Steam particle effect, hidden from Start until Explode switches it on.
 */
using UnityEngine;

public class SteamHole : MonoBehaviour, IRestart
{
    public ParticleSystem steamFX;

    void Start()
    {
        steamFX.gameObject.SetActive(false);
    }

    public void Restart()
    {
    }

    public void Explode()
    {
        steamFX.gameObject.SetActive(true);
    }
}
