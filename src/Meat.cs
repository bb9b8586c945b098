/*
 * Shows the meat or fish model by level theme and, when eaten, spawns crumbs at its centre facing
 * the beast.
 */
using UnityEngine;

public class Meat : MonoBehaviour
{
    public GameObject meat;
    public GameObject fish;

    void Start()
    {
        var theme = G.level.theme;
        // Themes other than 0 and 1 leave meatType 0, showing meat.
        int meatType = 0;
        if(theme == 0)
        {
            meatType = 0;
        }
        else if(theme == 1)
        {
            meatType = 1;
        }

        meat.SetActive(meatType == 0);
        fish.SetActive(meatType == 1);
    }

    public void OnEaten(Beast beast)
    {
        GameObject obj = Instantiate(G.prefab.meatCrumbs);
        obj.transform.SetParent(transform, true);
        obj.transform.localPosition = Vector3.zero;

        //方向和猛兽方向相对
        Vector3 dir = beast.transform.position - transform.position;
        dir.y = 0;
        obj.transform.forward = dir;
    }
}
