/*
 * A spinning collectible that is a star, coin or diamond. Trigger makes it fly, accelerating, to
 * the matching top-bar icon. On arrival it credits G.stars and deactivates itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Star : MonoBehaviour
{
    public GameObject coin;
    public GameObject diamond;
    public enum Type
    {
        star, 
        coin, 
        diamond,
    }
    public Type type;
    public float rotateSpeed;

    public bool isDead;
    void Start()
    {
        isDead = false;
    }

    public void SetType(Type type)
    {
        this.type = type;
        // The star type shows neither the coin nor the diamond child.
        coin.SetActive(type == Type.coin);
        diamond.SetActive(type == Type.diamond);
    }

    void Update()
    {
        transform.localRotation *= Quaternion.Euler(0, rotateSpeed * Time.deltaTime, 0);
    }

    public void Trigger()
    {
        isDead = true;
        StartCoroutine(OnTirgger());
    }

    IEnumerator OnTirgger()
    {
        // The camera distance is taken once, so the icon target stays at that depth.
        float disToCam = Vector3.Distance(transform.position, Camera.main.transform.position);
        float flySpeed = 2;
        // Speed starts at 2 units per second and grows by 80 per second; after 0.5 s it is 42.
        float flyAcc = 2*40;
        while (true)
        {
            // The icon position is re-read every frame so the flight follows camera motion; stars
            // and coins both head for the coin icon.
            var iconPos = type == Type.diamond
                ? G.ui.topBar.GetDiamondIconWorldPos(disToCam)
                : G.ui.topBar.GetCoinIconWorldPos(disToCam);

            var pos = transform.position;
            pos = Vector3.MoveTowards(pos, iconPos, flySpeed * Time.deltaTime);
            transform.position = pos;
            flySpeed += flyAcc * Time.deltaTime;
            // Counts as arrived within 0.1 units.
            if (Vector3.Distance(iconPos, pos) < 0.1f)
                break;
            yield return null;
        }
        G.stars.AddStar(type);
        gameObject.SetActive(false);
    }
}
