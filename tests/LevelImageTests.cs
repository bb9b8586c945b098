/*
 * Reads a 16 × 24 test image and a short json, and checks what
 * LevelMakerUtility.TextureAndJsonToData derives from them: the size, layer count and per-cell
 * grid values, lumps by type with their bounds, and the json fields laid over the defaults.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class LevelImageTests
{
    [Fact]
    public void TextureAndJsonGiveLayersGridLumpsAndOverriddenFields()
    {
        // The png is read from a Data folder next to the test binaries, so it has to be copied
        // into the output directory.
        var png = File.ReadAllBytes(Path.Combine(System.AppContext.BaseDirectory, "Data", "TestMap.png"));
        var tex = Texture2D.FromPng(png, "TestMap");
        // The json sets only theme, tutorID, rescuer.rotation and one trap. Fields it leaves out
        // keep their defaults, such as rescuer.scale and helpMeDirH, both 1.
        string json = "{\"theme\":1,\"tutorID\":4,\"rescuer\":{\"rotation\":180},\"traps\":[{\"type\":\"bomb\",\"scale\":2}]}";

        var data = LevelMakerUtility.TextureAndJsonToData(json, tex);

        Assert.Equal(16, data.width);
        Assert.Equal(24, data.height);
        Assert.Equal(3, data.layerCount);
        Assert.Equal(3, data.grid[0, 0]);
        Assert.Equal(7, data.grid[8, 10]);
        Assert.Equal(8, data.grid[8, 4]);
        Assert.Equal(8, data.grid[11, 10]);
        // Cell [7,10] holds 7 with the 0x10 bit also set, while the cells around it hold plain
        // values.
        Assert.Equal(7 | 0x10, data.grid[7, 10]);

        // Lumps of one type come back in scan order, so the rescuer at (4,15) precedes the one at
        // (4,20).
        var rescuers = data.lumps.Where(l => l.type == LumpType.rescuer).ToArray();
        Assert.Equal(2, rescuers.Length);
        Assert.Equal((4, 15), (rescuers[0].minX, rescuers[0].minY));
        Assert.Equal((4, 20), (rescuers[1].minX, rescuers[1].minY));
        var sufferer = Assert.Single(data.lumps, l => l.type == LumpType.sufferer);
        Assert.Equal((8, 4), (sufferer.minX, sufferer.minY));
        var heli = Assert.Single(data.lumps, l => l.type == LumpType.helicopter);
        Assert.Equal((10, 18), (heli.minX, heli.minY));
        Assert.Single(data.lumps, l => l.type == LumpType.rock);
        Assert.Single(data.lumps, l => l.type == LumpType.trap);
        Assert.Single(data.lumps, l => l.type == LumpType.pos);
        // Goals are told apart by their green channel: sorted high first, the 200 goal spans x 11
        // to 12.
        var goals = data.lumps.Where(l => l.type == LumpType.goal).OrderByDescending(l => l.color.g).ToArray();
        Assert.Equal(new byte[] { 200, 180 }, goals.Select(l => l.color.g).ToArray());
        Assert.Equal((11, 12), (goals[0].minX, goals[0].maxX));

        Assert.Equal(1, data.theme);
        Assert.Equal(4, data.tutorID);
        Assert.Equal(180, data.rescuer.rotation);
        Assert.Equal(1, data.rescuer.scale);
        Assert.Equal(1, data.helpMeDirH);
        Assert.Equal("bomb", Assert.Single(data.traps).type);
        Assert.Equal(2, data.traps[0].scale);
    }
}
