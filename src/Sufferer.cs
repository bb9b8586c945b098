/*
 * Casualty figure that shows one of five skins, lies in a death pose on Restart, and shows blood
 * when bitten. Only the beach and ice skins get an Animator after SetData; for the others every
 * animator call is skipped by the null checks.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Sufferer : MonoBehaviour
{
    public GameObject beachMan;
    public GameObject iceMan;
    public GameObject girl;
    public GameObject penguin;
    public GameObject mermaid;

    Animator anim;

    /// <summary>
    /// Captured in Awake; SetData does not move the figure, so Restart returns it to its spawn
    /// position.
    /// </summary>
    internal Vector3 originPos;
    Quaternion originRot;

    public GameObject helpMeSign;

    public GameObject blood;

    void Awake()
    {
        anim = GetComponentInChildren<Animator>();
        originPos = transform.position;
        originRot = transform.rotation;
    }

    public void SetData(EntityData data)
    {
        // The level theme picks a default of 0 or 1, with 0 for any other theme; a known skinName
        // overrides it, e.g. theme 1 with skinName penguin shows index 3.
        int visibleIdx = 0;
        if (G.level.theme == 0)
            visibleIdx = 0;
        else if (G.level.theme == 1)
            visibleIdx = 1;
        if (data.skinName == "beach")
            visibleIdx = 0;
        if (data.skinName == "ice")
            visibleIdx = 1;
        if (data.skinName == "girl")
            visibleIdx = 2;
        if (data.skinName == "penguin")
            visibleIdx = 3;
        if (data.skinName == "mermaid")
            visibleIdx = 4;

        beachMan.SetActive(visibleIdx == 0);
        iceMan.SetActive(visibleIdx == 1);
        girl.SetActive(visibleIdx == 2);
        penguin.SetActive(visibleIdx == 3);
        mermaid.SetActive(visibleIdx == 4);

        anim = null;
        if (visibleIdx == 0) anim = beachMan.GetComponent<Animator>();
        if (visibleIdx == 1) anim = iceMan.GetComponent<Animator>();

        originRot = Quaternion.Euler(0, data.rotation, 0f);
        transform.localScale = Vector3.one * data.scale;
    }

    void Start()
    {
        Restart();
    }

    public void Restart()
    {
        // Stops any running death coroutine before a new one starts.
        StopAllCoroutines();

        transform.position = originPos;
        transform.localRotation = originRot;

        PlayDead();

        blood.SetActive(false);
        // Head angles for the lying pose; OnPick straightens the horizontal one.
        anim?.SetFloat("Head_Horizontal_f", -0.8f);
        anim?.SetFloat("Head_Vertical_f", -0.4f);
    }

    public void PlayDead()
    {
        StartCoroutine(_PlayDead());
    }

    public IEnumerator _PlayDead()
    {
        if (G.level.retryCount > 0)
        {
            anim?.SetInteger("DeathType_int", 3);
            anim?.SetBool("Death_b", true);
        }
        else
        {
            anim?.SetInteger("DeathType_int", 3);
            anim?.SetBool("Death_b", true);
        }
        yield return null;
    }

    public void OnPick()
    {
        anim?.SetFloat("Head_Horizontal_f", 0);
    }

    public void Bitten(Beast beast)
    {
        blood.SetActive(true);
        // Points the blood effect toward the beast that bit.
        blood.transform.LookAt(beast.transform.position);
    }
}
