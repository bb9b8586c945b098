/*
 * Shows meat crumbs for theme 0, fish crumbs for theme 1, and neither for other themes.
 */
using UnityEngine;

public class MeatCrumbs : MonoBehaviour
{
    public GameObject meatCrumbs;
    public GameObject fishCrumbs;

    void Start()
    {
        var theme = G.level.theme;
        meatCrumbs.SetActive(theme == 0);
        fishCrumbs.SetActive(theme == 1);
    }
}
