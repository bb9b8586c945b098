/*
 * Before painting, FindPath from the rescuer to the sufferer returns -1. After one stroke of paint
 * along the straight line between them, it returns 0, with totalLen equal to the straight
 * distance.
 */
using System.Linq;
using HeadlessPlayer;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

// Ground painted through the game's FarmPaint becomes walkable, and the game's PathFinder finds the way.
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
        // Discs of radius 0.8 every 5 % of the way overlap into one strip, and a frame is stepped
        // before searching.
        for (float t = 0; t <= 1; t += 0.05f)
        {
            paint.Paint(Vector3.Lerp(from, to, t), 0.8f, false, true);
        }
        GameHost.Step();

        Assert.Equal(0, finder.FindPath(from, to));
        Assert.Equal(Vector3.Distance(from, to), finder.totalLen, 3);
        Assert.Empty(Engine.errors);
    }
}
