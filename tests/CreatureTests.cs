using HeadlessPlayer;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

/// <summary>
/// The creature traps in a round driven as the player drives it: beasts (level 12), hunter and
/// spear (13), meat (14), shark (15) and octopus (17).
/// </summary>
public class CreatureTests : GameTest
{
    /// <summary>The round is lost: the fail fade runs, the level restarts and takes input again.</summary>
    static void AssertLost(int retryCount)
    {
        Assert.True(GameHost.RunUntil(() => G.level.retryCount == retryCount
            && !G.ui.sceneSwiftUI.background.raycastTarget, 200));
        Assert.Contains("过关失败", Engine.log);
    }

    [Fact]
    public void BeastWandersChasesTheLeaderAndFightsABeast()
    {
        Boot(12);
        GameHost.TapCover();
        var a = Trap<Beast>(0);
        var b = Trap<Beast>(1);

        // Nothing reachable: it walks to its marker (x 2.27) and back to where it stood (x 0.8).
        Assert.True(GameHost.RunUntil(() => a.transform.position.x > 2.2f, 120));
        Assert.Equal(PathFinderAgent.State.idle, a.agent.state);
        Assert.True(a.wolf.GetComponent<Animator>().GetBool("isWalking"));
        Assert.True(GameHost.RunUntil(() => a.transform.position.x < 0.9f, 120));

        // A stroke joins its island to the team's: at its next plan it runs at the leader and bites.
        GameHost.Drag(Px(12, 36), Px(26, 50));
        Assert.True(GameHost.RunUntil(() => a.state == Beast.State.run, 35));
        Assert.True(GameHost.RunUntil(() => G.level.rescuer0.isDead, 60));
        Assert.Equal(Beast.State.idle, b.state);
        AssertLost(1);

        // Next round a stroke joins the two beast islands: they run at each other and fight.
        a = Trap<Beast>(0);
        b = Trap<Beast>(1);
        GameHost.Drag(Px(16, 30), Px(50, 30));
        Assert.True(GameHost.RunUntil(() => a.state == Beast.State.fight, 60));
        Assert.Equal(Beast.State.fight, b.state);
        var smoke = a.fightingSmoke ?? b.fightingSmoke;
        Assert.Equal("Fighting", smoke.tag);
        Assert.InRange(smoke.transform.position.x, a.transform.position.x, b.transform.position.x);
        Assert.False(G.level.rescuer0.isDead);
        Assert.Empty(Engine.errors);
    }

    [Fact]
    public void HunterSpearsTheLeaderInItsSightAndABeastKillsTheHunter()
    {
        Boot(13);
        GameHost.TapCover();
        var hunter = Trap<Hunter>();
        var r0 = G.level.rescuer0;

        // The route crosses the hunter's sight cone: the leader is targeted and speared.
        GameHost.Drag(r0.transform.position, G.level.sufferer.transform.position);
        Assert.Equal(Hunter.State.idle, hunter.state);
        Assert.True(GameHost.RunUntil(() => hunter.spear.isFlying, 60));
        Assert.Same(r0.gameObject, hunter.spear.target);
        Assert.True(GameHost.RunUntil(() => r0.isDead, 30));
        Assert.True(hunter.spear.isDead);
        AssertLost(1);

        // Next round a stroke joins the beast's islet to the hunter's back: the beast kills him.
        hunter = Trap<Hunter>();
        var beast = Trap<Beast>();
        GameHost.Drag(Px(65, 30), Px(53, 30));
        Assert.True(GameHost.RunUntil(() => hunter.isDead, 90));
        Assert.False(beast.isDead);
        Assert.False(hunter.spear.isFlying);
        Assert.False(hunter.attackRange.gameObject.activeSelf);
        Assert.Empty(Engine.errors);
    }

    [Fact]
    public void HunterFacingABeastSpearsItAndLives()
    {
        // Level 13 from the data folder, with the hunter turned east, towards the beast's islet.
        UseDiskLevel(13, "\"rotation\":270", "\"rotation\":90");
        Boot(13);
        GameHost.TapCover();
        var hunter = Trap<Hunter>();
        var beast = Trap<Beast>();
        Assert.True(GameHost.RunUntil(() => hunter.spear.isFlying, 60));
        Assert.Same(beast.gameObject, hunter.spear.target);
        Assert.True(GameHost.RunUntil(() => beast.isDead, 60));
        Assert.False(hunter.isDead);
        Assert.Empty(Engine.errors);
    }

    [Fact]
    public void MeatHoldsTheBeastSoTheTeamPasses()
    {
        Boot(14);
        GameHost.TapCover();
        var beast = Trap<Beast>();
        var meat = Trap<Meat>();

        // The beast's only reachable target is the meat: it runs there and eats.
        Assert.True(GameHost.RunUntil(() => beast.state == Beast.State.eat, 90));
        Assert.NotNull(meat.GetComponentInChildren<MeatCrumbs>());

        // The route crosses the beast's island; the eating beast lets the team through.
        Assert.True(GameHost.PlayToWin(1000));
        Assert.Equal(Beast.State.eat, beast.state);
        Assert.Equal(0, G.level.retryCount);
        Assert.Empty(Engine.errors);
    }

    [Fact]
    public void SharkLungesAtTheLeaderInItsLine()
    {
        Boot(15);
        GameHost.TapCover();
        var shark = Trap<Shark>();
        var from = shark.transform.position;
        var r0 = G.level.rescuer0;

        // It looks up the route from below the sufferer's island; the leader walks into its line.
        GameHost.Drag(r0.transform.position, G.level.sufferer.transform.position);
        Assert.False(shark.isDanger);
        Assert.True(GameHost.RunUntil(() => shark.isDanger, 60));
        Assert.True(GameHost.RunUntil(() => r0.isDead, 60));
        Assert.True(GameHost.RunUntil(() => !shark.attackRange.gameObject.activeSelf, 60));
        // The lunge ran through its target point (the marker) and half as far again.
        Assert.InRange(shark.transform.position.z - Vector3.LerpUnclamped(from, Px(24, 38), 1.5f).z, -0.2f, 0.2f);
        AssertLost(1);
        Assert.Empty(Engine.errors);
    }

    [Fact]
    public void TakoAttacksInItsCircleAndDiesWhenPaintedNear()
    {
        Boot(17);
        GameHost.TapCover();
        var tako = Trap<Tako>();
        var anim = tako.model.GetComponent<Animator>();
        var r0 = G.level.rescuer0;
        var sufferer = G.level.sufferer.transform.position;

        // A straight route passes 1.33 units from it, through its marker circle: it emerges and grabs.
        GameHost.Drag(r0.transform.position, sufferer);
        Assert.Equal(Tako.State.idle, tako.state);
        Assert.True(GameHost.RunUntil(() => tako.state == Tako.State.attack, 60));
        Assert.Equal(new[] { "Ready", "Attack" }, anim.triggers);
        Assert.True(GameHost.RunUntil(() => r0.isDead, 60));
        AssertLost(1);

        // Next round, as it emerges, a stroke 0.8 units from it kills it: it stays dead and the team passes.
        tako = Trap<Tako>();
        GameHost.Drag(r0.transform.position, sufferer);
        Assert.True(GameHost.RunUntil(() => tako.state == Tako.State.ready, 60));
        var at = tako.transform.position;
        GameHost.Drag(at + new Vector3(0.8f, 0, 0), at + new Vector3(0.8f, 0, 0.3f));
        Assert.True(tako.isDead);
        Assert.True(tako.deadFX.activeSelf);
        Assert.True(GameHost.RunUntil(() => G.ui.completePage.activeSelf, 1000));
        Assert.True(tako.isDead);
        Assert.Equal(1, G.level.retryCount);
        Assert.Empty(Engine.errors);
    }

    [Fact]
    public void TakoWithoutMarkerAreasKeepsItsFacing()
    {
        // Level 17 from the data folder, its octopus with no marker area.
        UseDiskLevel(17, "\"posIdx0\":0,\"radius0\"", "\"posIdx0\":-1,\"radius0\"");
        Boot(17);
        GameHost.TapCover();
        GameHost.Step();
        Assert.Equal(Vector3.forward, Trap<Tako>().transform.forward);
        Assert.Empty(Engine.errors);
    }
}
