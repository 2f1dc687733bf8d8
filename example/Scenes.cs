/*
 * Builds each scene's objects in code and wires their components by setting fields right after
 * AddComponent. Make creates a named, tagged object under an optional parent. Text adds
 * TextMeshPro labels, and Sound makes an AudioEvent holding one blank half-second clip named after
 * it. Level keeps its prefabs under an inactive Prefabs root, so they stay out of searches and
 * updates and are only copied. One skater sprite instance is shared by the player's view and the
 * ghost's lookup tables, so those tables match the player's sprite by reference.
 */
using System.Collections.Generic;
using Ghosts;
using Scene_Controls;
using Tiger.Audio;
using Tiger.Jam.Scripts.Menu;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The scenes in build order, made in code as the editor's scenes would hold them. Art and clips are blank.
/// </summary>
public static class Scenes
{
    public static void Menu()
    {
        // Index 1 is Level, the second scene in the build order the class summary names.
        Make("StartMenu").AddComponent<StartOptions>().sceneToStart = 1;
        Make("SceneControls").AddComponent<SceneControls>();
    }

    public static void Level()
    {
        // A copy of one of this root's children comes out active, since Copy takes only the
        // child's own active flag and the root itself is not copied.
        var prefabs = Make("Prefabs", active: false).transform;
        var speaker = Make("Speaker", prefabs).AddComponent<AudioSource>();
        var spark = Make("Spark", prefabs);
        var skater = new Sprite { name = "skater" };

        var ground = Make("Ground");
        ground.transform.rotation = Quaternion.Euler(-90, 0, 0);
        ground.AddComponent<MeshFilter>();
        ground.AddComponent<MeshCollider>();
        // Fields set after AddComponent reach Awake as long as the scene is built under
        // Engine.Build, whose building flag holds back Wake until the whole scene exists.
        var torus = ground.AddComponent<Torus>();
        (torus.curveRadius, torus.pipeRadius, torus.curveSegmentCount, torus.pipeSegmentCount) = (40, 8, 48, 12);

        var player = Make("Player", tag: "Player");
        // Starts on the Finish gate's point, (0, 8.5, -40), turned 90 degrees about y so its
        // forward is +x, toward the Checkpoint.
        player.transform.SetPositionAndRotation(new Vector3(0, 8.5f, -40), Quaternion.Euler(0, 90, 0));
        player.AddComponent<Rigidbody>();
        player.AddComponent<BoxCollider>();
        var view = Make("View", player.transform);
        view.AddComponent<SpriteRenderer>().sprite = skater;
        // Tagged MainCamera and placed 2 up and 6 back in the view's local space, so it moves with
        // the view.
        var camera = Make("Camera", view.transform, "MainCamera");
        camera.transform.localPosition = new Vector3(0, 2, -6);
        camera.AddComponent<Camera>();
        camera.AddComponent<PlayerCameraController>();
        player.AddComponent<SkatingMomentumTransfer>().view = view.transform;
        var controller = player.AddComponent<PlayerController3D>();
        (controller.view, controller.playerSpriteAnimator) = (view.transform, view.AddComponent<Animator>());
        var sounds = player.AddComponent<PlaySkateSounds>();
        (sounds.skootSounds, sounds.jumpSounds, sounds.landSounds) = (Sound("skoot"), Sound("jump"), Sound("land"));
        (sounds._sourceM, sounds._sourceR, sounds._sourceL) = (player.AddComponent<AudioSource>(), player.AddComponent<AudioSource>(), player.AddComponent<AudioSource>());
        player.AddComponent<CheckpointMechanic>().RequiredLaps = 2;
        player.AddComponent<AlignSpriteWithCollisionNormal>().view = view.transform;

        var ui = Make("UI");
        ui.AddComponent<AudioSource>();
        var hud = Make("HUD", ui.transform);
        // A three-second countdown; both of its texts sit under HUD.
        var countdown = ui.AddComponent<CountdownController>();
        (countdown.countdownTime, countdown.CountdownDisplay, countdown.LapTimer) = (3, Text("Countdown", hud), Text("LapTimer", hud));
        var lapCounter = ui.AddComponent<LapCounterController>();
        lapCounter.counterPanel = Make("LapCounter", hud.transform);
        lapCounter.laps = Text("Laps", lapCounter.counterPanel);
        var bars = ui.AddComponent<ControllerUI>();
        (bars.ProgressBarL, bars.ProgressBarR) = (Make("BarL", hud.transform).AddComponent<Image>(), Make("BarR", hud.transform).AddComponent<Image>());
        var gameOver = ui.AddComponent<GameOverController>();
        (gameOver.preEffect, gameOver.gameOverEffect, gameOver.HUDPanel) = (Sound("whistle"), Sound("crash"), hud);
        (gameOver.gameOverPanel, gameOver.outOfTimePanel) = (Make("GameOver", ui.transform), Make("OutOfTime", ui.transform));
        var gameWon = ui.AddComponent<GameWonController>();
        (gameWon.preEffect, gameWon.finalEffect, gameWon.gameWonPanel, gameWon.HUDPanel) = (Sound("cheer"), Sound("fanfare"), Make("Won", ui.transform), hud);

        // Lives under Prefabs with tag Ghost, a trigger collider and a Rigidbody, and is handed to
        // GhostMaker below as ghostPrefab.
        var ghost = Make("Ghost", prefabs, "Ghost");
        ghost.AddComponent<BoxCollider>().isTrigger = true;
        ghost.AddComponent<Rigidbody>();
        Make("Trail", ghost.transform).AddComponent<TrailRenderer>().time = 1;
        var body = ghost.AddComponent<GhostBody>();
        (body.spawnEffect, body.backView, body.sideView) = (spark, Make("Back", ghost.transform).AddComponent<SpriteRenderer>(), Make("Side", ghost.transform).AddComponent<SpriteRenderer>());
        // Keyed by the very skater sprite the player's view shows; a new Sprite with the same name
        // would not match, since Object equality is by reference.
        body.lookupBack = new Dictionary<Sprite, Sprite> { [skater] = new Sprite { name = "ghost back" } };
        body.lookupSide = new Dictionary<Sprite, Sprite> { [skater] = new Sprite { name = "ghost side" } };
        Make("Ghosts").AddComponent<GhostMaker>().ghostPrefab = ghost;

        var road = Make("RoadCenter");
        for (int i = 1; i <= 3; i++)
            Make("Buoy" + i, road.transform).transform.position = new Vector3(20 * i, 12, -40);
        road.AddComponent<RoadCenter>().target = Make("CutsceneTarget", road.transform).transform;
        Make("SceneControls").AddComponent<SceneControls>();

        var track = Make("Track", prefabs);
        track.AddComponent<MeshFilter>();
        var piece = track.AddComponent<Track>();
        (piece.trackRadius, piece.trackSegmentCount, piece.arcDistance) = (2, 8, 2);
        (piece.minCurveRadius, piece.maxCurveRadius, piece.minCurveSegmentCount, piece.maxCurveSegmentCount) = (10, 20, 4, 8);
        var tracks = Make("Tracks").AddComponent<TrackSystem>();
        (tracks.trackPrefab, tracks.trackCount) = (piece, 3);

        foreach (var (gate, z) in new[] { ("Finish", 0f), ("Checkpoint", 30f) })
        {
            var trigger = Make(gate, tag: gate);
            // The tuple's second value, named z, is used as the x coordinate: Finish at x 0 and
            // Checkpoint at x 30, both on the player's line.
            trigger.transform.position = new Vector3(z, 8.5f, -40);
            trigger.AddComponent<BoxCollider>().isTrigger = true;
            trigger.AddComponent<PlaySoundOnCollision>().soundEffect = Sound(gate == "Finish" ? "horn" : "bell");
        }
        var box = Make("Box");
        box.transform.position = new Vector3(10, 9, -38);
        box.AddComponent<Rigidbody>();
        box.AddComponent<BoxCollider>();
        var kick = box.AddComponent<GhostExplosion>();
        (kick.soundEffect, kick.audioPrefab, kick.effectPrefab) = (Sound("kick"), speaker, spark);
        var click = Make("Button").AddComponent<ClickablePlaySound>();
        (click.sound, click.audioSourcePrefab) = (Sound("click"), speaker);
    }

    public static void Level2D()
    {
        Make("Player", tag: "Player").AddComponent<Rigidbody2D>().gameObject.AddComponent<PlayerController2D>();
        Make("SceneControls").AddComponent<SceneControls>();
    }

    static GameObject Make(string name, Transform parent = null, string tag = "Untagged", bool active = true)
    {
        // The tag is set at creation, and SetParent with worldPositionStays false keeps the zero
        // local position. SetActive calls Wake, which does nothing while Engine.building is set or
        // the object is inactive.
        var gameObject = new GameObject(name) { tag = tag };
        gameObject.transform.SetParent(parent, false);
        gameObject.SetActive(active);
        return gameObject;
    }

    static TextMeshProUGUI Text(string name, GameObject parent) => Make(name, parent.transform).AddComponent<TextMeshProUGUI>();

    static AudioEvent Sound(string name)
    {
        var sound = ScriptableObject.CreateInstance<AudioEvent>();
        // Half a second long, so AudioEvent.PlayAtPoint destroys its copy 0.5 seconds after the
        // delay.
        sound.clips = new[] { new AudioClip { name = name, length = 0.5f } };
        return sound;
    }
}
