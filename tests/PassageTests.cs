using System.Linq;
using HeadlessPlayer;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

/// <summary>
/// The objects that pass the team on or hold it up: fruit and monkey (level 16), cave pair (level
/// 18), raft (level 19), mermaid (level 20). Each round is started by the
/// cover tap and played by mouse strokes over the shallows, as a player does.
/// </summary>
public class PassageTests : GameTest
{
    static Vector3 P(float x, float z) => new Vector3(x, 0f, z);

    static bool Lost() => Engine.log.Exists(l => l.Contains("过关失败"));

    static float Dis(Component a, Component b) => Vector3.Distance(a.transform.position, b.transform.position);

    void StartRound(int level)
    {
        Boot(level);
        GameHost.TapCover();
        Assert.True(GameHost.RunUntil(() => G.level.state == LevelState.rescue, 300));
        GameHost.Step();
    }

    [Fact]
    public void MonkeyJumpsOnAnEmptyStretcherAndHugsACarriedFruit()
    {
        StartRound(16);
        var monkey = G.level.traps.OfType<Monkey>().Single();

        // Straight down to the sufferer, past the fruit's islet: the team enters the circle empty-handed.
        GameHost.Drag(P(3.2f, 9.8f), P(3.2f, 1.1f));
        Assert.True(GameHost.RunUntil(() => monkey.state == Monkey.State.fall, 120));
        Assert.Null(G.level.stretcher.carriedObj);
        Assert.True(GameHost.RunUntil(() => G.level.rescuer0.isDead, 60));
        Assert.Equal(LevelState.rescue, G.level.state);
        Assert.True(GameHost.RunUntil(Lost, 120));

        // The retry: a stroke to the fruit's islet (goal 1), then one on through the circle.
        Assert.True(GameHost.RunUntil(() => G.level.retryCount == 1 && !G.ui.sceneSwiftUI.background.raycastTarget, 120));
        monkey = G.level.traps.OfType<Monkey>().Single();
        var fruit = G.level.traps.OfType<Fruit>().Single();
        GameHost.Drag(P(2.6f, 9.6f), P(1.07f, 7.73f));
        Assert.True(GameHost.RunUntil(() => G.level.stretcher.carriedObj == fruit.gameObject, 100));
        Assert.Equal(Monkey.State.idle, monkey.state);

        GameHost.Drag(P(1.07f, 7.73f), P(3.2f, 1.1f));
        Assert.True(GameHost.RunUntil(() => monkey.state == Monkey.State.hug, 100));
        Assert.Null(G.level.stretcher.carriedObj);
        Assert.True(GameHost.RunUntil(() => G.level.state == LevelState.pick, 100));
        Assert.True(monkey.banana.activeSelf);
        Assert.False(fruit.gameObject.activeSelf);
        Assert.False(G.level.rescuer0.isDead);
        Assert.Equal(1, Engine.log.Count(l => l.Contains("过关失败")));
        Assert.Empty(Engine.errors);
    }

    [Fact]
    public void CaveMouthTakesTheClosedUpTeamToTheOtherCaveBothWays()
    {
        StartRound(18);
        // caves[0] beside the sufferer (the brighter goal), caves[1] on the islet below the team.
        var caves = G.level.traps.OfType<Cave>().OrderBy(c => c.transform.position.z).ToArray();
        Assert.Same(caves[0], caves[1].other);

        GameHost.Drag(P(3.2f, 8.4f), P(5.07f, 5.87f));
        Assert.True(GameHost.RunUntil(() => G.nav.needCloserTwoRescuer, 150));
        Assert.Same(caves[1], G.team.cave);
        Assert.True(GameHost.RunUntil(() => !G.nav.needCloserTwoRescuer, 60));
        Assert.True(G.nav.twoRescuerDis < 0.5f);
        Assert.True(Dis(G.level.rescuer0, caves[0]) < 0.5f);
        Assert.True(Dis(G.level.rescuer1, caves[0]) < 0.5f);

        // The sufferer's island has no way to the team's but the caves.
        Assert.True(GameHost.RunUntil(() => G.level.state == LevelState.pick, 120));
        Assert.True(GameHost.RunUntil(() => G.level.state == LevelState.back, 60));
        Assert.True(GameHost.RunUntil(() => G.team.cave == caves[1], 120));
        Assert.True(GameHost.RunUntil(() => G.level.state == LevelState.leave, 120));
        Assert.True(Vector3.Distance(G.level.rescuer0.transform.position, G.level.rescuer1.originPos) < 0.3f);
        Assert.Empty(Engine.errors);
    }

    [Fact]
    public void RaftFerriesTheTeamOverAndBack()
    {
        StartRound(19);
        var raft = G.level.traps.OfType<Raft>().Single();
        var r0 = G.level.rescuer0;

        // A stroke from the team island to the pier; open water lies beyond it.
        GameHost.Drag(P(3.2f, 10f), P(3.2f, 7.6f));
        Assert.True(GameHost.RunUntil(() => raft.state == Raft.State.ready, 120));
        Assert.Same(raft, G.team.raft);
        Assert.True(GameHost.RunUntil(() => raft.isSailing, 60));
        GameHost.Step();
        Vector3 raftAt = raft.transform.position, r0At = r0.transform.position;
        for (int i = 0; i < 10; i++)
        {
            GameHost.Step();
        }
        Assert.True(raft.transform.position.z < raftAt.z - 0.5f);
        Assert.True(Vector3.Distance(raft.transform.position - raftAt, r0.transform.position - r0At) < 0.001f);
        Assert.True(Vector3.Distance(raft.seat0.transform.position, r0.transform.position) < 0.1f);
        Assert.True(Vector3.Distance(raft.seat1.transform.position, G.level.rescuer1.transform.position) < 0.1f);

        Assert.True(GameHost.RunUntil(() => !raft.isSailing, 120));
        Assert.Equal(1, raft.currPosIdx);
        Assert.True(GameHost.RunUntil(() => G.level.state == LevelState.pick, 120));

        Assert.True(GameHost.RunUntil(() => raft.isSailing, 120));
        Assert.Equal(LevelState.back, G.level.state);
        Assert.True(GameHost.RunUntil(() => G.level.state == LevelState.leave, 200));
        Assert.Equal(0, raft.currPosIdx);
        Assert.Empty(Engine.errors);
    }

    [Fact]
    public void MermaidsHeartCharmsTheTeamOffTheFloor()
    {
        StartRound(20);
        var mermaid = G.level.traps.OfType<Mermaid>().Single();
        var r0 = G.level.rescuer0;

        // A stroke to the islet (goal 1) that the mermaid's westward hearts fly over.
        GameHost.Drag(P(3.2f, 8.4f), P(2.13f, 5.33f));
        Assert.True(GameHost.RunUntil(() => G.team.isCharmed, 200));
        Assert.Same(mermaid, G.team.mermaid);
        Assert.Equal(Mermaid.State.sing, mermaid.state);
        Assert.True(mermaid.singObj.activeSelf);
        float before = Dis(r0, mermaid);

        Assert.True(GameHost.RunUntil(() => G.level.rescuer1.isDead, 120));
        Assert.True(r0.isDead);
        Assert.True(Dis(r0, mermaid) < before - 1.5f);
        Assert.Equal(LevelState.rescue, G.level.state);
        Assert.True(GameHost.RunUntil(Lost, 120));
        Assert.Empty(Engine.errors);
    }
}
