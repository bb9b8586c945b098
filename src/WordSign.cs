/*
 * Floating text label that rises and then removes itself, optionally tracking a world position.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class WordSign : MonoBehaviour
{
    public TextMeshProUGUI text;

    public Vector3 worldPos;
    public bool followWorldPos;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // Recomputed every frame so the label stays 150 units above the projected point.
        if (followWorldPos)
        {
            var localPos = G.ui.WorldToUIPos(worldPos);
            localPos.y += 150;
            transform.localPosition = localPos;

        }
    }

    public void Setup(string str)
    {
        text.text = str;
        // Only these two strings change the font size; any other text keeps the prefab's size.
        if(str == "Good!")
        {
            text.fontSize = 40;
        }
        else if(str == "太棒了!")
        {
            text.fontSize = 50;
        }
        StartCoroutine(Play());
    }

    IEnumerator Play()
    {
        // Rises to local Y 50 over 0.4 s, holds for 0.2 s, then destroys the whole object about
        // 0.6 s after Setup.
        yield return text.transform
            .DOLocalMoveY(50, 0.4f)
            .WaitForCompletion();
        yield return new WaitForSeconds(0.2f);
        Destroy(gameObject);
    }
}
