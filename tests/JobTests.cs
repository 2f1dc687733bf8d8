/*
 * Drives the game's scenes in xunit tests by feeding text commands (wait, send, touch, untouch,
 * place, press) to Game.Run, then checking objects, UI text and the printed sound lines. Each test
 * opens a scene first, directly or through the helpers brought in with using static Play, and its
 * later checks depend on the state left by the earlier commands. The private helpers chain steps:
 * Win finishes a one-lap race, Ghost races until a ghost exists, and ReloadsAfter brackets when a
 * reload happens.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Ghosts;
using Tiger.Jam.Scripts.Menu;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Play;

public class JobTests
{
    [Fact]
    public void CountdownHoldsThePlayerThenReleasesIt()
    {
        // At 1.1 s the countdown reads 3 with every axis frozen. At 3.5 s it reads JAM! and only
        // rotation about X and Z stays frozen, so the body can move and turn about Y. At 4.8 s the
        // countdown is hidden.
        Run(1, "wait 1.1");
        var body = Get<Rigidbody>("Player");
        Assert.Equal("3", Text("Countdown"));
        Assert.Equal(RigidbodyConstraints.FreezeAll, body.constraints);
        Game.Run("wait 2.4");
        Assert.Equal("JAM!", Text("Countdown"));
        Assert.Equal(RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ, body.constraints);
        Game.Run("wait 1.3");
        Assert.False(Shows("Countdown"));
    }

    [Fact]
    public void PushGoesForwardAndToItsSideMoveTurnsResetReturnsToSpawn()
    {
        Racing();
        var body = Get<Rigidbody>("Player");
        var view = GameObject.Find("View").transform;
        // A right push must give a clear speed along the view's forward (dot above 0.5) and a
        // smaller share toward the view's right (above 0.1).
        Game.Run("send Player OnSkootR", "wait 0.5");
        Assert.True(Vector3.Dot(body.velocity, view.forward) > 0.5f);
        Assert.True(Vector3.Dot(body.velocity, view.right) > 0.1f);
        Game.Run("send Player OnMove 1 0", "wait 0.2");
        Assert.True(body.angularVelocity.y > 0);
        // Reset puts the body back at (0, 8.5, -40) with zero velocity, and needs no wait.
        Game.Run("send Player OnResetPlayer");
        Assert.Equal(new Vector3(0, 8.5f, -40), body.transform.position);
        Assert.Equal(Vector3.zero, body.velocity);
    }

    [Fact]
    public void GroundContactKeepsGroundedAndSidewaysSpeedTurnsForward()
    {
        Racing();
        Game.Run("wait 0.1");
        var body = Get<Rigidbody>("Player");
        var view = GameObject.Find("View").transform;
        Assert.True(Get<SkatingMomentumTransfer>("Player").Grounded);
        // A sideways speed of 5 along the view's right must turn into more than 1 forward within
        // 0.05 s, which is two or three fixed steps of 0.02 s.
        body.velocity = view.right * 5;
        Game.Run("wait 0.05");
        Assert.True(Vector3.Dot(body.velocity, view.forward) > 1f);
    }

    [Fact]
    public void PushSideBarFillsTheOtherTurnsPinkBothDrain()
    {
        Racing();
        Game.Run("send Player OnSkootR", "wait 0.5");
        var left = Get<Image>("BarL");
        var right = Get<Image>("BarR");
        // After one right push the right bar is over 0.4 full, the left bar takes the pink colour
        // (0.9, 0.3, 0.5) and the right bar stays white.
        Assert.True(right.fillAmount > 0.4f);
        Assert.Equal(new Color(0.9f, 0.3f, 0.5f), left.color);
        Assert.Equal(Color.white, right.color);
        // Three seconds later both bars read 0.1, within 0.01, so they drain to that level rather
        // than to empty.
        Game.Run("wait 3");
        Assert.Equal(0.1f, right.fillAmount, 0.01f);
        Assert.Equal(0.1f, left.fillAmount, 0.01f);
    }

    [Fact]
    public void ViewTurnsTowardTheSurfaceNormal()
    {
        // Once the countdown is over, the player is placed on the ground and touched to it. Half a
        // second later the view's up must have tipped toward +z by more than 0.4.
        Run(1, "wait 3.5", "place Player 0 8.3 -35", "touch Player Ground", "wait 0.5");
        Assert.True(GameObject.Find("View").transform.up.z > 0.4f);
    }

    [Fact]
    public void SkateSoundsFollowPushesLandingsAndJumps()
    {
        Run(1, "wait 3.5");
        // Before any touch with Ground a push plays no skoot. A touch plays land, each of two
        // pushes then plays one skoot, and leaving the ground plays jump within half a second.
        Assert.DoesNotContain("skoot", Heard("send Player OnSkootR"));
        Assert.Contains("sound land at Player", Heard("touch Player Ground", "wait 0.1"));
        Assert.Equal(2, Regex.Matches(Heard("send Player OnSkootR", "send Player OnSkootL"), "sound skoot at Player").Count);
        Assert.Contains("sound jump at Player", Heard("untouch Player Ground", "wait 0.5"));
    }

    [Fact]
    public void LapCountsOnlyThroughTheCheckpoint()
    {
        Racing();
        StartLap();
        var laps = Get<CheckpointMechanic>("Player");
        Assert.True(Shows("LapTimer"));
        Assert.True(Get<GhostMaker>("Ghosts").isRecording);
        // Touching and leaving Finish right after the lap starts must not count a lap:
        // RequiredLaps stays 2 until FinishLap, which takes it to 1.
        Game.Run("touch Player Finish", "wait 0.1", "untouch Player Finish", "wait 0.1");
        Assert.Equal(2, laps.RequiredLaps);
        FinishLap();
        Assert.Equal(1, laps.RequiredLaps);
    }

    /// <summary>
    /// Brackets a reload: the player object is still alive after almost seconds and destroyed
    /// within the next 0.3 s. With 2.8, the reload lands between 2.8 and 3.1 s.
    /// </summary>
    static void ReloadsAfter(string almost)
    {
        var player = GameObject.Find("Player");
        Game.Run("wait " + almost);
        Assert.True(player);
        Game.Run("wait 0.3");
        Assert.False(player);
    }

    [Fact]
    public void LapTimerRunsOutToTheOutOfTimePanelAndReloadsAfterThreeSeconds()
    {
        Racing();
        // LapTime is set to 2 before the lap starts, so the timer shows 0:01 just after StartLap
        // and runs out within the next 2 s.
        Get<CheckpointMechanic>("Player").LapTime = 2;
        StartLap();
        Assert.Equal("0:01", Text("LapTimer"));
        Game.Run("wait 2");
        // Running out shows only the OutOfTime panel and hides the HUD, then reloads about three
        // seconds later.
        Assert.True(Shows("OutOfTime"));
        Assert.False(Shows("GameOver"));
        Assert.False(Shows("HUD"));
        ReloadsAfter("2.8");
    }

    [Fact]
    public void LapCounterShowsTheLapsLeftThenHides()
    {
        Racing();
        StartLap();
        Assert.Equal("2", Text("Laps"));
        // The counter shows 2 laps left at the start and is hidden again within 3 s.
        Game.Run("wait 3");
        Assert.False(Shows("LapCounter"));
    }

    [Fact]
    public void FallingStopsTheTimerThenShowsGameOverAndReloadsAfterFiveSeconds()
    {
        Racing();
        StartLap();
        // Dropping to y = -10 must freeze timeRemaining across the next 0.5 s and hide the HUD
        // without showing GameOver yet. Only at y = -200 does GameOver appear, followed by a
        // reload about five seconds later.
        Game.Run("place Player 0 -10 -40", "wait 0.1");
        var countdown = Get<CountdownController>("UI");
        float left = countdown.timeRemaining;
        Game.Run("wait 0.5");
        Assert.Equal(left, countdown.timeRemaining);
        Assert.False(Shows("HUD"));
        Assert.False(Shows("GameOver"));
        Game.Run("place Player 0 -200 -40", "wait 0.1");
        Assert.True(Shows("GameOver"));
        Assert.False(Shows("OutOfTime"));
        ReloadsAfter("4.8");
    }

    /// <summary>
    /// Finishes a one-lap race, which wins it.
    /// </summary>
    static void Win()
    {
        Racing();
        Get<CheckpointMechanic>("Player").RequiredLaps = 1;
        StartLap();
        FinishLap();
    }

    [Fact]
    public void LastLapWinsRemovesThePlayerAndAKeyLoadsTheNextLevel()
    {
        // On a win the Won panel shows, the HUD hides and the camera follows CutsceneTarget. The
        // player is gone within 0.5 s, and a left click loads scene 2. Winning there, pressing key
        // 1 before the click ends in scene 1 instead.
        Win();
        Assert.True(Shows("Won"));
        Assert.False(Shows("HUD"));
        Assert.Same(GameObject.Find("CutsceneTarget").transform, Get<PlayerCameraController>("Camera").target);
        Game.Run("wait 0.5");
        Assert.False(Shows("Player"));
        Game.Run("press <Mouse>/leftButton", "wait 0.1");
        Assert.Equal(2, Scene);
        Win();
        Game.Run("press <Keyboard>/1", "wait 0.1", "press <Mouse>/leftButton", "wait 0.1");
        Assert.Equal(1, Scene);
    }

    [Fact]
    public void CutsceneTargetGlidesFromBuoyToBuoyAndLoops()
    {
        Win();
        var target = GameObject.Find("CutsceneTarget").transform;
        Vector3 buoy(int i) => GameObject.Find("Buoy" + i).transform.position;
        // The target is within 1 unit of Buoy1 at 2 s, of Buoy3 at 6 s and of Buoy1 again at 8 s,
        // so the path loops.
        Game.Run("wait 2");
        Assert.True(Near(buoy(1), target.position, 1f));
        Game.Run("wait 4");
        Assert.True(Near(buoy(3), target.position, 1f));
        Game.Run("wait 2");
        Assert.True(Near(buoy(1), target.position, 1f));
    }

    /// <summary>
    /// Runs a three-lap race at 5 units per second along +x. The first lap, about 1 s long, leaves
    /// no ghost, while the second, over 2.5 s, leaves one, which is returned.
    /// </summary>
    static GhostBody Ghost()
    {
        Racing();
        Get<CheckpointMechanic>("Player").RequiredLaps = 3;
        StartLap();
        Get<Rigidbody>("Player").velocity = new Vector3(5, 0, 0);
        Game.Run("wait 1");
        FinishLap();
        Assert.Null(Object.FindObjectOfType<GhostBody>());
        Game.Run("untouch Player Finish", "wait 2.5");
        FinishLap();
        return Object.FindObjectOfType<GhostBody>();
    }

    [Fact]
    public void LongLapBecomesALoopingGhostShortLapDoesNot()
    {
        var ghost = Ghost();
        Assert.Same(GameObject.Find("Ghosts").transform, ghost.transform.parent);
        Assert.Same(ghost.transform, ghost.backView.transform.parent);
        Assert.Equal("ghost back", ghost.backView.sprite.name);
        Assert.Equal("ghost side", ghost.sideView.sprite.name);
        // Replaying the +x run, the ghost must move over 2 units in 1 s and trail as it goes. Its
        // back view's alpha must equal the absolute dot of its forward with the camera's, so it is
        // opaque seen from behind or ahead and clear side-on.
        var start = ghost.transform.position;
        Game.Run("wait 1");
        Assert.True(ghost.transform.position.x > start.x + 2);
        Assert.True(ghost.GetComponentInChildren<TrailRenderer>().emitting);
        Assert.Equal(Mathf.Abs(Vector3.Dot(ghost.transform.forward, Camera.main.transform.forward)), ghost.backView.color.a, 0.05f);
        // Waits in 0.1 s steps, for up to 10 s, until a step is silent and the ghost is back
        // within 1 unit of its start, which shows the replay loops.
        Assert.Contains(Enumerable.Range(0, 100), _ => Heard("wait 0.1") == "" && Near(start, ghost.transform.position, 1f));
        var body = Get<Rigidbody>("Player");
        // A near-still lap, during which the player is moved 20 units across, must still leave
        // every ghost with fewer than 300 recorded entries.
        body.velocity = new Vector3(0.001f, 0, 0);
        Game.Run("untouch Player Finish", "wait 0.5", "place Player 20 8.5 -40", "wait 2");
        FinishLap();
        Assert.All(Object.FindObjectsOfType<GhostBody>(), g => Assert.True(g.GhostInTimeData.Count < 300));
    }

    [Fact]
    public void GhostBlowsAwayWhatItTouches()
    {
        var ghost = Ghost();
        var box = Get<Rigidbody>("Box");
        // A box 2 units along +x from the ghost, once touched by it, must play kick from a spawned
        // Speaker, gain more than 1 of +x speed and add exactly one Spark clone.
        box.transform.position = ghost.transform.position + new Vector3(2, 0, 0);
        int sparks = Count("Spark(Clone)");
        Assert.Contains("sound kick at Speaker(Clone)", Heard("touch Ghost(Clone) Box", "wait 0.05"));
        Assert.True(box.velocity.x > 1);
        Assert.Equal(sparks + 1, Count("Spark(Clone)"));
    }

    [Fact]
    public void CameraTrailsWithinReachAboveTheGroundAndLooksHomeAfterDeath()
    {
        Racing();
        var camera = Get<PlayerCameraController>("Camera");
        var player = GameObject.Find("Player").transform;
        // The camera starts within 0.5 of the point 2 above and 6 behind the player. After a jump
        // of 100 units, one 0.02 s step leaves it no more than 20 away, allowing 0.01 of slack.
        Assert.True(Near(player.position + player.up * 2 - player.forward * 6, camera.transform.position, 0.5f));
        Game.Run("place Player 100 8.5 -40", "wait 0.02");
        Assert.True(Vector3.Distance(player.position, camera.transform.position) <= 20.01f);
        camera.minimumHeight = 2.9f;
        Game.Run("place Player 0 8.5 -40", "wait 1");
        // With minimumHeight at 2.9, a ray cast down the view's up against layer 0 (mask 1) must
        // meet the ground more than 2.85 below the camera.
        Assert.True(Physics.Raycast(new Ray(camera.transform.position, -camera.view.up), out RaycastHit hit, 10f, 1));
        Assert.True(hit.distance > 2.85f);
        // After a fall to y = -60, the camera must face the world origin, with a dot above 0.9.
        Game.Run("place Player 0 -60 -40", "wait 1");
        Assert.True(Vector3.Dot(camera.transform.forward, -camera.transform.position.normalized) > 0.9f);
    }

    [Fact]
    public void KeysReloadLoadWrappingScenesAndGoThroughTheStartMenu()
    {
        Game.Open(1);
        var player = GameObject.Find("Player");
        // Backspace reloads scene 1 and destroys the old player. Key 4 prints exactly one Loading
        // Scene line but leaves scene 1 active, and OnNextLevel goes from 1 to 2, then wraps to 0.
        Game.Run("press <Keyboard>/backspace", "wait 0.02");
        Assert.False(player);
        Assert.Equal(1, Scene);
        Assert.Single(Regex.Matches(Heard("press <Keyboard>/4", "wait 0.02"), "Loading Scene"));
        Assert.Equal(1, Scene);
        Game.Run("send SceneControls OnNextLevel", "wait 0.02");
        Assert.Equal(2, Scene);
        Game.Run("send SceneControls OnNextLevel", "wait 0.02");
        Assert.Equal(0, Scene);
        var menu = Get<StartOptions>("StartMenu");
        // In the menu scene backspace reloads, leaving sceneToStart at 0 and the old menu
        // destroyed. Key 2 on the new menu then sets sceneToStart to 2 and loads scene 2.
        Game.Run("press <Keyboard>/backspace", "wait 0.02");
        Assert.Equal(0, menu.sceneToStart);
        Assert.False(menu);
        menu = Get<StartOptions>("StartMenu");
        Game.Run("press <Keyboard>/2", "wait 0.02");
        Assert.Equal(2, menu.sceneToStart);
        Assert.Equal(2, Scene);
    }

    [Fact]
    public void StartButtonLoadsTheLevel()
    {
        Run(0, "send StartMenu StartButtonClicked", "wait 0.02");
        Assert.Equal(1, Scene);
    }

    [Fact]
    public void ClickPunchesTheScaleAndPlaysASound()
    {
        Game.Open(1);
        var button = GameObject.Find("Button").transform;
        // A click plays click from a spawned Speaker and swells the button past 1.1 in x within
        // 0.1 s. One second later its scale is back to one.
        Assert.Contains("sound click at Speaker(Clone)", Heard("send Button OnMouseDown", "wait 0.1"));
        Assert.True(button.localScale.x > 1.1f);
        Game.Run("wait 1");
        Assert.Equal(Vector3.one, button.localScale);
    }

    [Fact]
    public void OnlyTheTaggedObjectRingsTheTrigger()
    {
        Game.Open(1);
        // Player rings the bell on touching Checkpoint, while Box touching it stays silent.
        Assert.Contains("sound bell at Checkpoint", Heard("touch Player Checkpoint", "wait 0.05"));
        Assert.DoesNotContain("bell", Heard("touch Box Checkpoint", "wait 0.05"));
    }

    [Fact]
    public void Player2DMovesAtMostUnitSpeedAndJumpsOncePerStep()
    {
        // A move input of length 2 yields an x speed of 5. Two interacts sent before the wait
        // leave a y speed of 20, and with no gravity in the stub both speeds stay as set.
        Run(2, "send Player OnMove 2 0", "send Player OnInteract", "send Player OnInteract", "wait 0.5");
        var body = Get<Rigidbody2D>("Player");
        Assert.Equal(5f, body.velocity.x, 0.1f);
        Assert.Equal(20f, body.velocity.y, 0.01f);
    }

    [Fact]
    public void TorusMeshServesTheColliderAndRebuildsWhenTicked()
    {
        Game.Open(1);
        var torus = Get<Torus>("Ground");
        var mesh = Get<MeshCollider>("Ground").sharedMesh;
        var down = new Ray(new Vector3(-40.3f, 20, 1), -Vector3.up);
        // The mesh has 48 × 12 × 4 = 2304 vertices, four per quad, as the first quad's triangles 0
        // 1 2 and 2 1 3 share an edge. A ray straight down at x -40.3, z 1 meets the surface at y
        // 8.
        Assert.Equal(48 * 12 * 4, mesh.vertices.Length);
        Assert.Equal(new[] { 0, 1, 2, 2, 1, 3 }, mesh.triangles.Take(6));
        Assert.True(Physics.Raycast(down, out RaycastHit hit, 30f, 1));
        Assert.Equal(8f, hit.point.y, 0.1f);
        (torus.isOuterTorus, torus.curveCircumferencePercentage, torus.rerender) = (false, 50, true);
        Game.Run("wait 0.02");
        Assert.False(torus.rerender);
        Assert.Equal(new[] { 0, 2, 1, 1, 2, 3 }, mesh.triangles.Take(6));
        Assert.False(Physics.Raycast(down, out hit, 30f, 1));
        var vertices = mesh.vertices;
        // A curve segment count of 0 leaves the mesh's vertex array as the same object, while 24
        // rebuilds it to 24 × 12 × 4 = 1152 vertices.
        torus.curveSegmentCount = 0;
        torus.Rerender();
        Assert.Same(vertices, mesh.vertices);
        torus.curveSegmentCount = 24;
        torus.Rerender();
        Assert.Equal(24 * 12 * 4, mesh.vertices.Length);
    }

    [Fact]
    public void TrackPiecesChainEndToStartAndTheOldestMovesToTheEnd()
    {
        Game.Open(1);
        var system = Object.FindObjectOfType<TrackSystem>();
        // A piece starts at local (0, CurveRadius) and ends CurveAngle along that circle. With
        // CurveAngle at 90, the end is (CurveRadius, 0).
        Vector3 start(Track t) => t.transform.TransformPoint(new Vector3(0, t.CurveRadius));
        Vector3 end(Track t) => t.transform.TransformPoint(new Vector3(Mathf.Sin(t.CurveAngle * Mathf.Deg2Rad), Mathf.Cos(t.CurveAngle * Mathf.Deg2Rad)) * t.CurveRadius);
        // There must be three pieces, the first must start at the world origin, and every other
        // piece must start where some piece ends.
        void chained(Track first)
        {
            var pieces = Object.FindObjectsOfType<Track>();
            Assert.Equal(3, pieces.Length);
            Assert.True(Near(Vector3.zero, start(first)));
            Assert.All(pieces.Where(p => p != first), p => Assert.Contains(pieces, q => Near(end(q), start(p))));
        }
        // After SetupNextTrack a different piece starts at the origin, and no piece starts where
        // the old first piece ends, so that piece has been moved.
        var oldest = system.SetupFirstTrack();
        chained(oldest);
        var next = system.SetupNextTrack();
        Assert.NotSame(oldest, next);
        chained(next);
        Assert.DoesNotContain(Object.FindObjectsOfType<Track>(), p => Near(end(oldest), start(p)));
    }
}
