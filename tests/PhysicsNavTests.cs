using System.Linq;
using HeadlessPlayer;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

// Issue 3: the stand-in NavMesh follows painted ground; the stand-in overlap test sends triggers.
public class PhysicsNavTests : GameTest
{
    [Fact]
    public void PaintingTheShallowStripMakesTheSuffererReachable()
    {
        Boot();
        var finder = G.nav.pathFinder;
        var from = G.level.rescuer0.transform.position;
        var to = G.level.sufferer.transform.position;
        Assert.Equal(-1, finder.FindPath(from, to));

        var paint = G.level.farmGroup.layers.Single(l => l.farmIdx == 8).GetComponent<FarmPaint>();
        for (float t = 0; t <= 1; t += 0.05f)
        {
            paint.Paint(Vector3.Lerp(from, to, t), 0.8f, false, true);
        }
        GameHost.Step();

        Assert.Equal(0, finder.FindPath(from, to));
        Assert.Equal(Vector3.Distance(from, to), finder.totalLen, 3);
        Assert.Empty(Engine.errors);
    }

    [Fact]
    public void ARescuerOverlappingACoinTriggersItAndTheCoinIsCounted()
    {
        Boot(2);
        GameHost.TapCover();
        Assert.True(GameHost.RunUntil(() => !G.level.delayStart, 10));
        var coin = G.stars.starParent.GetComponentsInChildren<Star>().Single(s => s.type == Star.Type.coin);
        coin.transform.position = G.level.rescuer0.transform.position + new Vector3(0.3f, 0, 0);

        GameHost.Step();
        Assert.True(coin.isDead);
        Assert.Equal(0, G.record.levelCoinCount);
        Assert.True(GameHost.RunUntil(() => !coin.gameObject.activeSelf, 120));
        Assert.Equal((1, "1"), (G.record.levelCoinCount, G.ui.topBar.coinLabel.text));
        Assert.Empty(Engine.errors);
    }
}
