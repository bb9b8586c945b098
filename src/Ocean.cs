/*
 * Tiles a flat ocean from copies of a template quad, up to 8 by 12 tiles. SetSize works out how
 * many tiles cover the given world size, creates missing ones on demand and hides the rest; Awake
 * must run first so the template fills slot [0,0].
 */
using UnityEngine;

public class Ocean : MonoBehaviour
{
    public const int maxGridWidth = 8;
    public const int maxGridHeight = 12;

    //每一格的长宽
    public float quadWidth = 16;
    public float quadHeight = 16;
    //整个地图共多少个格子
    public GameObject[,] grid = new GameObject[maxGridWidth, maxGridHeight];
    public bool[,] bools = new bool[maxGridWidth, maxGridHeight];
    //基本格子
    public GameObject template;
    public Material sharedMat;
    
    private void Awake()
    {
        //格子的初始化
        grid[0, 0] = template;
        //将格子放到正确的位子上
        template.transform.localPosition = new Vector3(-quadWidth * 0.5f, 0, -quadHeight * 0.5f);
        Renderer ren = template.GetComponent<Renderer>();
        sharedMat = ren.sharedMaterial;
    }

    public void SetSize(float worldW, float worldH)
    {
        //2.通过实际大小格式化需要多少个格子，多余的格子隐藏
        int gridW = Mathf.CeilToInt(worldW / quadWidth) + 2;
        int gridH = Mathf.CeilToInt(worldH / quadHeight) + 3;

        if (gridW > maxGridWidth) gridW = maxGridWidth;
        if (gridH > maxGridHeight) gridH = maxGridHeight;

        for (int i = 0; i < maxGridHeight; i++)
        {
            for (int j = 0; j < maxGridWidth; j++)
            {
                if (j < gridW && i < gridH)
                {
                    if (!this.grid[j, i])
                    {
                        GameObject tile = GameObject.Instantiate(template);
                        tile.name = string.Format("Quad[{0},{1}]", j, i);
                        tile.transform.SetParent(this.transform);
                        // Tile j is centred at (j-0.5)×quadWidth, so j=2 lands at 24.
                        tile.transform.localPosition = new Vector3((j - 0.5f) * quadWidth, 0, (i - 0.5f) * quadHeight);
                        this.grid[j, i] = tile;
                    }

                    this.grid[j, i].SetActive(true);
                }
                else
                {
                    // Tiles beyond the needed size are hidden and kept for later reuse.
                    if(this.grid[j, i])
                        this.grid[j, i].SetActive(false);
                }
            }
        }
    }
}
