/*
 * Shows the "yuans" ad in place of the banner while this object is active, sized and placed from
 * its RectTransform, and restores the banner when it is disabled.
 */
using UnityEngine;
using Obdatec;
using Obdatec.Extend;

public class YuanSheng : MonoBehaviour
{
    
    void OnEnable(){
        if(!G.level.IsUnlock){
            return;
        }
        ADManager.Instance.CloseAd("banner");
        Debug.Log("宽：" + Screen.width+"高："+Screen.height);
        RectTransform r=gameObject.GetComponent<RectTransform>();
        Debug.Log("打开原生");
        ADManager.Instance.OpenAd("yuans", (int)r.sizeDelta.x, (int)r.sizeDelta.y, (int)r.anchoredPosition.x, Mathf.Abs((int)r.anchoredPosition.y), 800, 1422);
    }

    void OnDisable()
    {
        // Runs even when OnEnable returned early; clearing the flag means a later enable shows
        // nothing until the flag is set again.
        G.level.IsUnlock=false;
        ADManager.Instance.CloseAd("yuans");
        ADManager.Instance.OpenAd("banner");
    }

}
