/*
 * Picks one of three ocean renderers by param.type (0 tiled normal, 1 tiled cartoon, 2 low-poly
 * dynamic mesh), activates only that one and sizes it to the level. The tiled oceans are sized
 * through Ocean.SetSize; the dynamic one is centred on the level, gets a grid size from the level
 * size plus a margin, is regenerated and scaled, and is given a shore colour.
 */
using LPWAsset;
using UnityEngine;

public class OceanGroup : MonoBehaviour
{
    public Ocean ocean_normal;
    public Ocean ocean_cartoon;
    public LowPolyWaterScript ocean_dynamic;

    public const float quadWidth = 16;
    public const float quadHeight = 16;

    public void SetSize(OceanParam param, float worldW, float worldH)
    {
        int type = param.type;
        
        this.ocean_normal.gameObject.SetActive(type == 0);
        this.ocean_cartoon.gameObject.SetActive(type == 1);
        this.ocean_dynamic.gameObject.SetActive(type == 2);

        ocean_normal.SetSize(worldW, worldH);
        if (type == 0)
        {
            this.ocean_normal.SetSize(worldW, worldH);
        }
        else if(type == 1)
        {
            this.ocean_cartoon.SetSize(worldW, worldH);
        }
        else if(type == 2)
        {
            // Margins of 32 and 48 world units are added around the level.
            float sizeW = worldW + 32;
            float sizeH = worldH + 48;

            // With showShore fixed at 1, the dynamic ocean sits at -0.18 and gets a white shore.
            int showShore = 1;

            float scale = 0.8f;

            if(showShore != 0)
            {
                ocean_dynamic.transform.localPosition =
                    new Vector3(worldW * 0.5f, -0.18f, worldH * 0.5f);
            }
            else
            {
                ocean_dynamic.transform.localPosition =
                new Vector3(worldW * 0.5f, -0.3f, worldH * 0.5f);
            }

            // For worldW 40: sizeW 72, so 36 / 0.8660254 ≈ 41.57, divided by 0.8 ≈ 51.96, giving
            // sizeX 52.
            ocean_dynamic.sizeX = Mathf.RoundToInt(sizeW * 0.5f / 0.8660254f / scale);
            ocean_dynamic.sizeZ = Mathf.RoundToInt(sizeH * 0.5f / 0.8660254f / scale);
            ocean_dynamic.Generate();

            // The 0.8 scale applied after Generate matches the divisor above, so the scaled mesh
            // spans the intended size.
            ocean_dynamic.transform.localScale = new Vector3(scale, 1, scale);

            if(showShore != 0)
            {
                ocean_dynamic.material.SetColor("_ShoreColor", Color.white);
            }
            else
            {
                ocean_dynamic.material.SetColor("_ShoreColor", new Color(1, 1, 1, 0));
            }
        }
    }
}
