using System.Linq;
using HeadlessPlayer;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

public class BootTests : GameTest
{
    [Fact]
    public void BootBuildsTheSavedLevelAndShowsTheCover()
    {
        Boot();

        Assert.NotNull(G.ui);
        Assert.NotNull(G.levelMaker);
        Assert.Equal(1, G.levelManager.currLevelIdx);
        Assert.Equal(new Vector3(3.2f, 0, 4.5333333f), G.level.rescuer0.originPos);
        Assert.Equal(G.level.sufferer.originPos, G.goals.GetGoalPosArr()[0]);
        Assert.Equal("关卡 1", G.ui.topBar.levelLabel.text);
        Assert.False(G.ui.blackScreen.activeSelf);
        Assert.True(G.ui.coverPage.gameObject.activeInHierarchy);
        Assert.Empty(Engine.errors);
    }
}
