/*
 * A display rescuer for showcase scenes. SetSkin turns on one outfit and one of two models, then
 * records that model's Animator and bone set. LateUpdate aims the arm bones at the stretcher
 * handles so the figure holds the stretcher over its animation. Awake records every renderer's
 * original material so unlock figures can swap between matte and the originals. With isForPhoto,
 * the keys 1 to 9 cycle the outfits.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShowPieceRescuer : MonoBehaviour
{
    public bool isLeader;

    public Stretcher stretcher;

    public Bones bones0;
    public Bones bones1;

    public GameObject model0;
    public GameObject model1;


    [System.NonSerialized]
    public Transform stretcherL;
    [System.NonSerialized]
    public Transform stretcherR;

    Bones currBone;

    Animator anim;

    public bool isForUnlock;

    public bool isForPhoto;

    /// <summary>
    /// Filled in Awake from all child renderers, inactive ones included.
    /// </summary>
    List<RenderMatPair> renderMatList = new List<RenderMatPair>();

    public Material matte;

    void Awake()
    {
        var renderers = GetComponentsInChildren<Renderer>(true);
        foreach(var r in renderers)
        {
            renderMatList.Add(new RenderMatPair() { renderer = r, mat = r.sharedMaterial });
        }
    }

    public void SetSkin(int skinIdx, bool isMatte = false)
    {
        int modelIndex = 0;

        // The array index equals the skin index: index 1 is looked up under model1 and every other
        // index under model0.
        GameObject[] clothes = new GameObject[]
        {
            model0.transform.Find("CH_FireFighter").gameObject,
            model1.transform.Find("MS_FemaleMedic").gameObject,
            model0.transform.Find("CH_Policeman").gameObject,
            model0.transform.Find("CH_StreetMan").gameObject,
            model0.transform.Find("CH_Prostitute").gameObject,
            model0.transform.Find("CH_RiotCop").gameObject,
            model0.transform.Find("CH_Pimp").gameObject,
            model0.transform.Find("CH_Robber").gameObject,
            model0.transform.Find("CH_Woman").gameObject,
        };

        // Only skin 1 selects model1; any other value, including 4 to 8, keeps model0.
        switch (skinIdx)
        {
            case 0: modelIndex = 0; break;
            case 1: modelIndex = 1; break;
            case 2: modelIndex = 0; break;
            case 3: modelIndex = 0; break;
        }

        for(int i=0; i<clothes.Length;i++)
        {
            if (clothes[i] == null)
                continue;
            // Only the outfit at skinIdx stays active; an index outside 0 to 8 hides them all.
            clothes[i].SetActive(i == skinIdx);
        }

        model0.SetActive(false);
        model1.SetActive(false);

        model0.SetActive(modelIndex == 0);
        model1.SetActive(modelIndex == 1);

        // currBone and anim follow the chosen model; LateUpdate reads currBone.
        if (modelIndex == 0)
        {
            currBone = bones0;
            anim = model0.GetComponent<Animator>();
        }
        if (modelIndex == 1)
        {
            currBone = bones1;
            anim = model1.GetComponent<Animator>();
        }

        anim.SetFloat("Speed_f", 0);

        // Only unlock figures get Animation_int 4 and the material swap; for other figures isMatte
        // has no effect.
        if (isForUnlock)
        {
            anim.SetInteger("Animation_int", 4);


            foreach(var rm in renderMatList)
            {
                rm.renderer.sharedMaterial = isMatte ? matte : rm.mat;
            }
        }
    }

    private void Start()
    {
        // Handles are read once here; setting another stretcher later has no effect on them.
        if(stretcher)
        {
            ApplyStretcher(stretcher);
        }
    }

    private void ApplyStretcher(Stretcher stretcher)
    {
        // The leader takes handle01 as left and handle00 as right; the other rescuer takes
        // handle11 and handle10.
        if(isLeader)
        {
            stretcherL = stretcher.handle01;
            stretcherR = stretcher.handle00;
        }
        else
        {
            stretcherL = stretcher.handle11;
            stretcherR = stretcher.handle10;
        }
    }

    void Update()
    {
        
        if(anim)
        {
            // Re-applied every frame: 0.8 normally, 0.4 for photo figures.
            anim.SetFloat("Head_Vertical_f", 0.8f);

            if (isForPhoto)
            {
                anim.SetFloat("Head_Vertical_f", 0.4f);
            }
        }
        if(isForPhoto)
        {
            // Alpha1 to Alpha9 map to skins 0 to 8, never matte.
            if(Input.GetKeyDown(KeyCode.Alpha1))
            {
                SetSkin(0);
            }
            if (Input.GetKeyDown(KeyCode.Alpha2))
            {
                SetSkin(1);
            }
            if (Input.GetKeyDown(KeyCode.Alpha3))
            {
                SetSkin(2);
            }
            if (Input.GetKeyDown(KeyCode.Alpha4))
            {
                SetSkin(3);
            }
            if (Input.GetKeyDown(KeyCode.Alpha5))
            {
                SetSkin(4);
            }
            if (Input.GetKeyDown(KeyCode.Alpha6))
            {
                SetSkin(5);
            }
            if (Input.GetKeyDown(KeyCode.Alpha7))
            {
                SetSkin(6);
            }
            if (Input.GetKeyDown(KeyCode.Alpha8))
            {
                SetSkin(7);
            }
            if (Input.GetKeyDown(KeyCode.Alpha9))
            {
                SetSkin(8);
            }
        }
    }

    void LateUpdate()
    {
        if (!stretcher)
            return;

        // currBone stays null until SetSkin has run.
        if (currBone == null)
            return;

        Transform bone;
        // LateUpdate runs after the Animator, so these LookAt calls replace this frame's animated
        // arm pose. The fixed offsets then correct bone orientation, and the right arm gets an
        // extra 180 degrees about Z.
        Transform target = stretcherL;
        bone = currBone.upperArmL;
        if (bone && target)
        {
            bone.LookAt(target.transform.position);
            bone.localRotation *= Quaternion.Euler(180, -90, 0);
        }
        bone = currBone.lowerArmL;
        if (bone && target)
        {
            bone.LookAt(target.transform.position);
            bone.localRotation *= Quaternion.Euler(180, -90, 0);
        }

        target = stretcherR;
        bone = currBone.upperArmR;
        if (bone && target)
        {
            bone.LookAt(target.transform.position);
            bone.localRotation *= Quaternion.Euler(180, -90, 180);
        }
        bone = currBone.lowerArmR;
        if (bone && target)
        {
            bone.LookAt(target.transform.position);
            bone.localRotation *= Quaternion.Euler(180, -90, 180);
        }
    }

    /// <summary>
    /// Gives the spin bone's position, or the figure's own position before any skin is set or when
    /// the bone is missing.
    /// </summary>
    public Vector3 GetSpinPos()
    {
        if(currBone != null && currBone.spin)
        {
            return currBone.spin.transform.position;
        }
        return transform.position;
    }

    class RenderMatPair
    {
        public Renderer renderer;
        public Material mat;
    }
}
