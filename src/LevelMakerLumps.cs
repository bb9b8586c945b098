/*
 * Finds connected regions of a level texture whose pixels map to the same lump type and records
 * each as a Lump with its pixel bounding box. ScanLamps stores the texture, then runs one pass per
 * colour channel (red, then green, then blue). Each pass clears the visited grid and flood-fills
 * from every unvisited matching pixel, so list holds red-channel lumps first, then green, then
 * blue. SetupLumpCenter later turns each box into a world position using the level's grid
 * settings, and GetLump and GetLumps query the finished list.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelMakerLumps {
    int width;
    int height;
    /// <summary>
    /// Visited flags indexed [x, y]; reset at the start of each channel pass, so one pixel can
    /// belong to a lump in every channel.
    /// </summary>
    bool[,] scaned;
    Color32[] colors;

    public List<Lump> list = new List<Lump>();

    /// <summary>
    /// Maps one channel of a pixel to a type: red and blue need exact values, while green only
    /// needs to exceed 150; anything else stays unknow, which means no lump starts there.
    /// </summary>
    LumpType GetLumpType(int channel, Color32 c)
    {
        LumpType type = LumpType.unknow;
        if (channel == 0){
            if (c.r == 240) {
                type = LumpType.rescuer;
            } else if (c.r == 190) {
                type = LumpType.sufferer;
            } else if (c.r == 140) {
                type = LumpType.helicopter;
            } else if (c.r == 255) {
                type = LumpType.rock;
            } else if (c.r == 250) {
                type = LumpType.diamond;
            } else if (c.r == 170) {
                type = LumpType.coin;
            }
        }else if (channel == 1) {
            if (c.g > 150) {
                type = LumpType.goal;
            }
        } else if (channel == 2) {
            if (c.b == 255) {
                type = LumpType.trap;
            } else if (c.b == 127) {
                type = LumpType.pos;
            } else if (c.b == 250) {
                type = LumpType.unknow;
            }
        }
        return type;
    }

    public void SetLumps(Lump[] lumpArr) {
        list.Clear();
        list.AddRange(lumpArr);
    }

    public void ScanLamps(int width, int height, Color32[] colors) {
        this.width = width;
        this.height = height;
        this.colors = colors;
        this.scaned = new bool[width, height];
        this.list.Clear();
        ScanLamps1(0);
        ScanLamps1(1);
        ScanLamps1(2);
    }

    void ClearScaned() {
        for (var y = 0; y < height; ++y) {
            for (var x = 0; x < width; ++x) {
                scaned[x, y] = false;
            }
        }
    }

    void ScanLamps1(int channel) {
        ClearScaned();
        for (var y = 0; y < height; ++y) {
            for (var x = 0; x < width; ++x) {
                // Pixels that failed to match during an earlier fill stay unvisited here, so they
                // can start a lump of another type.
                if (!scaned[x, y]) {
                    int idx = MyTool.PosToIdx(x, y, width);
                    var color = colors[idx];
                    var type = GetLumpType(channel, color);
                    if (type != LumpType.unknow) {
                        var lump = new Lump();
                        lump.type = type;
                        lump.color = (Color32Ser)color;
                        ScanLamps2(x, y, lump, channel);
                        list.Add(lump);
                    }
                    scaned[x, y] = true;
                }
            }
        }
    }

    /// <summary>
    /// Recursive four-neighbour fill: stops at the texture edge, at visited pixels and at pixels
    /// whose type differs from the lump's, and widens the lump's bounds for each pixel it takes.
    /// </summary>
    void ScanLamps2(int x, int y, Lump lump, int channel) {
        if (x < 0 || y < 0 || x >= width || y >= height) {
            return;
        }
        if (scaned[x, y]) {
            return;
        }
        int idx = MyTool.PosToIdx(x, y, width);
        var color = colors[idx];
        if (GetLumpType(channel, color) != lump.type){
            return;
        }
        // Marked before recursing so the neighbours do not come back to this pixel.
        scaned[x, y] = true;
        lump.minX = Mathf.Min(lump.minX, x);
        lump.maxX = Mathf.Max(lump.maxX, x);
        lump.minY = Mathf.Min(lump.minY, y);
        lump.maxY = Mathf.Max(lump.maxY, y);
        ScanLamps2(x + 1, y, lump, channel);
        ScanLamps2(x - 1, y, lump, channel);
        ScanLamps2(x, y + 1, lump, channel);
        ScanLamps2(x, y - 1, lump, channel);
    }

    public void SetupLumpCenter() {
        foreach (var lump in list) {
            Vector3 pos = default(Vector3);
            var gridSizePerQuad = G.level.farmGroup.gridSizePerQuad;
            var quadScale = G.level.farmGroup.quadScale;
            // Box centre in pixels scaled to world units; e.g. minX 10, maxX 20, gridSizePerQuad 5
            // and quadScale 2 give 15 / 5 * 2 = 6. Texture y becomes world z, and pos.y stays 0.
            pos.x = (lump.minX + lump.maxX) / 2f / gridSizePerQuad * quadScale;
            pos.z = (lump.minY + lump.maxY) / 2f / gridSizePerQuad * quadScale;
            lump.pos = pos;
        }
    }

    /// <summary>
    /// Returns the first match in scan order, or null if none.
    /// </summary>
    public Lump GetLump(LumpType type) {
        foreach (var lump in list) {
            if (lump.type == type) {
                return lump;
            }
        }
        return null;
    }

    /// <summary>
    /// Clears and fills the caller's list; the parameter hides the field, hence this.list below.
    /// </summary>
    public void GetLumps(LumpType type, List<Lump> list) {
        list.Clear();
        foreach(var lump in this.list) {
            if (lump.type == type) {
                list.Add(lump);
            }
        }
    }
}
