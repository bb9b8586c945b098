/*
 * Builds level file data from a JSON text and a level texture: the JSON fills the settings, while
 * the texture's pixels give the size, the height grid, the layer count and the lumps found by
 * LevelMakerLumps.
 */
using UnityEngine;

public class LevelMakerUtility
{
    public static LevelFileData GetDefaultData()
    {
        // Sub-objects are created so they are non-null even when the JSON is absent or lacks them.
        var dstData = new LevelFileData();
        dstData.rescuer = new EntityData();
        dstData.sufferer = new EntityData();
        dstData.helicopter = new EntityData();
        return dstData;
    }

    public static LevelFileData TextureAndJsonToData(string txt, Texture2D tex)
    {
        LevelFileData dstData = GetDefaultData();

        // With null text, or text that fails to parse, the defaults are kept and the texture is
        // still read; tex must not be null.
        if (txt != null)
        {
            try
            {
                JsonUtility.FromJsonOverwrite(txt, dstData);
            }
            catch
            {
                Debug.LogErrorFormat("Wrong Format : " + tex.name);
            }
        }

        // Read texture
        int width = tex.width;
        int height = tex.height;
        // GetPixels32 needs a texture that is readable from script.
        Color32[] colors = tex.GetPixels32();

        // Calc LayerCount by G
        int layerCount = GetLayerCount(width, height, colors);
        byte[,] farmGrid = GetFarmGrid(width, height, colors);

        LevelMakerLumps lumps = new LevelMakerLumps();
        lumps.ScanLamps(width, height, colors);

        // Return Data
        dstData.width = width;
        dstData.height = height;
        dstData.layerCount = layerCount;
        dstData.grid = farmGrid;
        dstData.lumps = lumps.list.ToArray();
        
        return dstData;
    }

    static int GetLayerCount(int width, int height, Color32[] colors)
    {
        int result = 0;
        for (int y = 0; y < height; ++y)
        {
            for (int x = 0; x < width; ++x)
            {
                int idx = MyTool.PosToIdx(x, y, width);
                var color = colors[idx];
                // Green in 1..150 maps to 6 - floor(g / 30), which is 9 minus the grid value
                // below; e.g. g 100 gives 3. Taking the maximum means the lowest such green
                // decides, and no pixel in range gives 0.
                if (color.g <= 150 && color.g > 0) {
                    result = Mathf.Max(8 - ((Mathf.FloorToInt(color.g / 30f) + 3) - 1), result);
                }
            }
        }
        return result;
    }

    static byte[,] GetFarmGrid(int width, int height, Color32[] colors)
    {
        byte[,] result = new byte[width, height];
        for (int y = 0; y < height; ++y)
        {
            for (int x = 0; x < width; ++x)
            {
                byte value = 0;
                int idx = MyTool.PosToIdx(x, y, width);
                var color = colors[idx];
                var g = color.g;
                if (g > 150) {
                    g = 150;
                }
                // Green clamped to 150 gives floor(g / 30) + 3 in 3..8, which stays below bit
                // 0x10, the flag for red 90 or 255; e.g. g 100 with r 255 gives 6 | 0x10 = 0x16.
                value = (byte) (Mathf.FloorToInt(g / 30f) + 3);
                var hasTrigger = (color.r == 90 || color.r == 255);
                value |= (byte)(hasTrigger == true ? 0x10 : 0);
                result[x, y] = value;
            }
        }
        return result;
    }
}
