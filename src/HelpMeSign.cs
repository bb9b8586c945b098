/*
 * Shows a direction sign pinned to a world point. Start converts its initial UI position to world
 * space once, and Update maps it back every frame so the sign follows that point. The sign plays
 * its exit after 0.8 s or when painting starts, whichever comes first, and destroys itself once
 * there is no level.
 */
using System.Collections;
using UnityEngine;

public class HelpMeSign : MonoBehaviour
{
    public GameObject[] childs;
    Animator anim;
    public bool isOut;

    Vector3 targetWorldPos;

    void Awake()
    {
        anim = GetComponentInChildren<Animator>();
    }

    IEnumerator Start()
    {
        targetWorldPos = G.ui.UIToWorldPos(transform.localPosition);
        yield return new WaitForSeconds(0.8f);
        if (!isOut)
        {
            isOut = true;
            Out();
        }
    }

    public void SetDir(int dirH, int dirV)
    {
        int idx;
        // Picks one child from the signs of the direction, with zero counted as positive: (0, -3)
        // gives child 1 and (-1, 0) gives child 2.
        if (dirH >= 0 && dirV >= 0)
        {
            idx = 0;
        }
        else if (dirH >= 0 && dirV < 0)
        {
            idx = 1;
        }
        else if (dirH < 0 && dirV >= 0)
        {
            idx = 2;
        }
        else
        {
            idx = 3;
        }

        for (int i = 0; i < childs.Length; i++)
        {
            childs[i].SetActive(i == idx);
        }
    }


    void Update()
    {
        if (G.level == null)
        {
            GameObject.Destroy(this.gameObject);
            return;
        }

        if (!isOut && G.paint.hasStartPaint)
        {
            isOut = true;
            Out();
        }

        this.transform.localPosition = G.ui.WorldToUIPos(targetWorldPos);
    }

    public void Out()
    {
        StartCoroutine(_Out());
    }

    IEnumerator _Out()
    {
        anim.SetTrigger("Out");
        yield return new WaitForSeconds(2f);
        GameObject.Destroy(this.gameObject);
    }
}
