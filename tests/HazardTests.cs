using System.Collections.Generic;
using System.Linq;
using HeadlessPlayer;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

/// <summary>
/// Rocks and the hazard traps in a round driven as the player drives it: rocks (level 8), vulcano (9),
/// steam (10), tornado (11) and swirl (22); the bomb is in RoundTests (level 24).
/// </summary>
public class HazardTests : GameTest
{
    static Rescuer R0 => G.level.rescuer0;

    /// <summary>One stroke from the leader straight to the sufferer.</summary>
    static void StrokeToSufferer()
    {
        GameHost.Drag(R0.transform.position, G.level.sufferer.transform.position);
    }

    /// <summary>The round is lost: the fail fade runs, the level restarts and takes input again.</summary>
    static void AssertLost()
    {
        Assert.True(GameHost.RunUntil(() => G.level.retryCount == 1 && !G.ui.sceneSwiftUI.background.raycastTarget, 200));
        Assert.Contains("过关失败", Engine.log);
    }

    [Fact]
    public void RocksStandOnTheirLumpsStayUnpaintedAndStopTheSpear()
    {
        Boot(8);
        GameHost.TapCover();
        var stones = G.level.stoneParent.GetComponentsInChildren<Rock>();
        Assert.Equal(new[] { Px(32, 22), Px(27, 25) }, stones.Select(s => s.transform.position));
        Assert.Equal(Quaternion.Euler(0, 252, 0), stones[1].transform.localRotation);
        Assert.All(stones, s => Assert.True(s.CompareTag("Rock")));

        // The stroke passes beside the rock at (27, 25): its cell stays shallow, its neighbour is land.
        StrokeToSufferer();
        var grid = G.level.farmGroup.globalGrid;
        Assert.Equal((0x17, 8), (grid[27, 25], grid[26, 25]));

        // The leader walks into the hunter's line; the spear flies at him and stops at the rock between.
        var spear = Trap<Hunter>().spear;
        Assert.True(GameHost.RunUntil(() => spear.isFlying, 60));
        Assert.Same(R0.gameObject, spear.target);
        Assert.True(GameHost.RunUntil(() => spear.isDead, 20));
        var at = spear.transform.position;
        Assert.InRange(at.x, stones[0].transform.position.x, Trap<Hunter>().transform.position.x);
        GameHost.RunUntil(() => false, 10);
        Assert.Equal(at, spear.transform.position);
        Assert.True(GameHost.RunUntil(() => G.ui.completePage.activeSelf, 600));
        Assert.Equal(0, G.level.retryCount);
        Assert.Empty(Engine.errors);
    }

    [Fact]
    public void VulcanoThrowsBurstsIntoItsSectorAndARockKillsTheTeam()
    {
        Boot(9);
        GameHost.TapCover();
        var v = Trap<Vulcano>();
        var center = v.transform.position;
        Transform[] Rocks() => v.GetComponentsInChildren<Transform>().Where(t => t.CompareTag("FireRock")).ToArray();

        // A burst of rockAmount (4) rocks every interval0 (1.5 s); each arcs high and lands in the sector.
        Assert.True(GameHost.RunUntil(() => Rocks().Length > 0, 150));
        Assert.Equal(4, Rocks().Length);
        var landing = new Dictionary<Transform, Vector3>();
        float top = 0;
        Assert.True(GameHost.RunUntil(() =>
        {
            foreach (var r in Rocks().Where(r => r.position.y > 0.01f))
            {
                landing[r] = r.position;
                top = Mathf.Max(top, r.position.y);
            }
            return Rocks().Length == 0;
        }, 90));
        Assert.Equal(4, landing.Count);
        Assert.True(top > v.firePos.transform.position.y + 1);
        foreach (var p in landing.Values)
        {
            var d = p - center;
            Assert.InRange(new Vector2(d.x, d.z).magnitude, 1.95f, 2.2f);
            Assert.InRange(System.MathF.Atan2(d.x, d.z) * 180 / System.MathF.PI + 360, 267, 273);
        }

        // The team walks to the goal islet inside the sector and waits there: a rock lands on the leader.
        GameHost.Drag(R0.transform.position, Px(24, 24));
        Assert.True(GameHost.RunUntil(() => R0.isDead, 200));
        Assert.Contains(R0.rigid.forces, f => f.mode == ForceMode.VelocityChange);
        AssertLost();
        Assert.Empty(Engine.errors);
    }

    [Fact]
    public void SteamHoleOpensOnThePathAndExplodesUnderTheLeader()
    {
        Boot(10);
        GameHost.TapCover();
        var steam = Trap<SteamArea>();
        SteamHole Hole() => G.level.trapParent.GetComponentInChildren<SteamHole>();
        Assert.Null(Hole());

        StrokeToSufferer();
        Assert.True(GameHost.RunUntil(() => Hole() != null, 30));
        var hole = Hole();
        GameHost.Step();
        Assert.False(R0.isDead);
        Assert.False(hole.steamFX.gameObject.activeSelf);
        Assert.True(steam.IsInArea(hole.transform.position));
        Assert.Equal(R0.transform.position.x, hole.transform.position.x, 2);

        Assert.True(GameHost.RunUntil(() => hole.steamFX.gameObject.activeSelf, 60));
        Assert.True(R0.isDead);
        Assert.Contains(R0.rigid.forces, f => f.force.y > 0);
        AssertLost();
        Assert.Empty(Engine.errors);
    }

    [Fact]
    public void TornadoWandersKillsTheTeamAndABeastDisarmsIt()
    {
        Boot(11);
        GameHost.TapCover();
        var t = Trap<Tornado>();
        bool top = false, bottom = false;

        // It ping-pongs on the route between its lump (z 4.8) and its marker (z 4.0).
        Assert.True(GameHost.RunUntil(() =>
        {
            var p = t.transform.position;
            Assert.Equal(Px(28, 0).x, p.x, 3);
            Assert.InRange(p.z, 3.99f, 4.81f);
            top |= p.z > 4.7f;
            bottom |= p.z < 4.1f;
            return top && bottom;
        }, 240));

        // The route down to the sufferer's island passes it: it takes the team.
        GameHost.Drag(R0.transform.position, Px(24, 12));
        Assert.True(GameHost.RunUntil(() => R0.isDead, 60));
        Assert.False(t.isDanger);
        GameHost.Step();
        Assert.Contains(R0.rigid.forces, f => f.kind == "Force");
        AssertLost();

        // Next round a stroke brings the beast from its islet up the route to the team: it dies in it.
        t = Trap<Tornado>();
        var beast = Trap<Beast>();
        GameHost.Drag(Px(44, 10), Px(44, 20), Px(28, 20), Px(28, 50));
        Assert.True(GameHost.RunUntil(() => beast.isDead, 120));
        Assert.False(t.isDanger);
        Assert.False(R0.isDead);

        // Disarmed, it lets the team through on the same route.
        GameHost.Drag(R0.transform.position, Px(24, 12));
        Assert.True(GameHost.RunUntil(() => G.ui.completePage.activeSelf, 600));
        Assert.Equal(1, G.level.retryCount);
        Assert.Empty(Engine.errors);
    }

    [Fact]
    public void SwirlTakesBothBearersErasesTheFloorAndSwallowsABeast()
    {
        Boot(22);
        GameHost.TapCover();
        var sw = Trap<Swirl>();
        var r1 = G.level.rescuer1;
        var grid = G.level.farmGroup.globalGrid;

        // The leader crosses it first: nothing yet. When the second bearer enters, the round is lost.
        StrokeToSufferer();
        Assert.Equal(8, grid[28, 34] & 15);
        Assert.True(GameHost.RunUntil(() => R0.swirl == sw, 60));
        Assert.False(R0.isDead);
        Assert.True(GameHost.RunUntil(() => r1.swirl == sw, 60));
        Assert.True(R0.isDead && sw.isActive && r1.coll.isTrigger);
        Assert.Equal(7, grid[28, 34] & 15);
        Assert.NotEmpty(G.level.trapParent.GetComponentsInChildren<SwirlScrap>());
        Assert.True(GameHost.RunUntil(() => r1.transform.position.y < -0.3f, 40));
        AssertLost();

        // Next round a stroke joins the beast's islet to the team across the swirl: it is sucked in.
        sw = Trap<Swirl>();
        var beast = Trap<Beast>();
        GameHost.Drag(Px(47, 28), Px(28, 28), Px(28, 50));
        Assert.True(GameHost.RunUntil(() => beast.isDead, 120));
        Assert.True(sw.isActive);
        Assert.All(beast.GetComponentsInChildren<Collider>(), c => Assert.True(c.isTrigger));
        Assert.True(GameHost.RunUntil(() => beast.transform.position.y < -0.3f, 40));
        Assert.False(R0.isDead);
        Assert.Empty(Engine.errors);
    }
}
