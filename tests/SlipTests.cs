/*
 * Checks three components by their visible results: skin unlock bit masks and counts in Record,
 * the AttackRange cone mesh vertices, and where SteamArea.SetData puts its images.
 */
using UnityEngine;
using Xunit;

public class SlipTests : GameTest
{
    [Fact]
    public void SkinMasksAnswerPerBitAndCountsFollow()
    {
        var record = new Record();
        // Start runs before the unlocks, and the test expects it to leave rescuer skin 0 already
        // unlocked.
        record.Start();
        record.UnlockRescuerSkin(3);
        record.UnlockHeliSkin(5);

        Assert.True(record.IsUnlockRescuerSkin(0));
        Assert.True(record.IsUnlockRescuerSkin(3));
        Assert.False(record.IsUnlockRescuerSkin(5));
        Assert.Equal(2, record.GetUnlockRescuerSkinCount());
        Assert.False(record.IsUnlockHeliSkin(3));
        // Only heli skin 5 was unlocked, so a count of 2 means Start set one other heli bit, not
        // bit 3.
        Assert.Equal(2, record.GetUnlockHeliSkinCount());
    }

    [Fact]
    public void SightConeRimSpansTheWholeAngle()
    {
        var go = new GameObject("Range");
        go.AddComponent<MeshFilter>();
        go.AddComponent<MeshRenderer>();
        var range = go.AddComponent<AttackRange>();

        range.SetRange(120, 2f);

        var verts = range.mesh.vertices;
        // One centre vertex plus 25 rim vertices; 25 points across 120 degrees sit 5 degrees
        // apart.
        Assert.Equal(26, verts.Length);
        Assert.Equal(Vector3.zero, verts[0]);
        Assert.Equal(Quaternion.Euler(0, -60, 0) * Vector3.forward * 2f, verts[1]);
        Assert.Equal(Quaternion.Euler(0, 60, 0) * Vector3.forward * 2f, verts[25]);
    }

    [Fact]
    public void SteamImagesAreLowered()
    {
        var area = new GameObject("Steam").AddComponent<SteamArea>();
        var img = new GameObject("Img");
        img.transform.SetParent(area.transform);
        img.transform.localPosition = new Vector3(1, 0.3f, 2);
        area.imgs = new[] { img };

        area.SetData(new TrapData { pos = new Vector3(4, 0, 5), scale = 2 });

        // The image ends at y -0.49 whatever its local 0.3, checked to four decimal places.
        Assert.Equal(-0.49f, img.transform.position.y, 4);
        // x is 6, which is 4 plus the local 1 times scale 2.
        Assert.Equal(new Vector3(6, 0, 9).x, img.transform.position.x, 4);
    }
}
