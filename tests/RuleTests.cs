/*
 * Checks two player rules in the racing scene: how skoot pushes combine while one is building, and
 * how long grounding lasts after contact ends.
 */
using UnityEngine;
using Xunit;
using static Play;

public class RuleTests
{
    [Fact]
    public void SameSidePushMidBuildIsIgnoredTheOtherSideIsTaken()
    {
        Racing();
        var controller = Get<PlayerController3D>("Player");
        Game.Run("send Player OnSkootR", "wait 0.3");
        float built = controller.GetSkootBuildTime();
        Assert.True(built > 0);
        Game.Run("send Player OnSkootR");
        Assert.Equal(built, controller.GetSkootBuildTime());
        Game.Run("send Player OnSkootL");
        Assert.Equal(0, controller.GetSkootBuildTime());
        Assert.Equal(-1, controller.GetControllerInput());
    }

    [Fact]
    public void GroundedLapsesTimeBeforeAirborneAfterTheLastContact()
    {
        Racing();
        var momentum = Get<SkatingMomentumTransfer>("Player");
        Game.Run("wait 0.1", "untouch Player Ground", "wait 0.15");
        Assert.True(momentum.Grounded);
        // Contact ended 0.15s ago and Player still counts as grounded; 0.1s more, 0.25s in total,
        // and it no longer does, which brackets the lapse time.
        Game.Run("wait 0.1");
        Assert.False(momentum.Grounded);
    }
}
