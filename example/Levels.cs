using System.Collections.Generic;
using Cinemachine;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Experimental.Rendering.Universal;
using UnityEngine.UI;

/// <summary>
/// The two levels, built in code as the game's scenes would hold them. Clips, sprites and materials
/// are blank placeholders. Ground is on layer 6, the hero on layer 8; x grows to the right, the
/// ground's top is y 0.
/// </summary>
public static class Levels
{
    /// <summary>
    /// Layer numbers, not masks; the masks below are built as 1 &lt;&lt; Ground = 64 and 1 &lt;&lt;
    /// Hero = 256.
    /// </summary>
    const int Ground = 6, Hero = 8;

    public static void Register()
    {
        // The index given here is the one a Door's sceneToLoad names; Level0's door sets 1 to
        // reach Level1.
        Host.Register(0, Level0);
        Host.Register(1, Level1);
    }

    static void Level0()
    {
        // Centre (30, -0.5), size 100 by 1: the ground runs from x -20 to 80 and its top is y 0.
        Solid("Ground", 30, -0.5f, 100, 1);
        // Spans x -4 to -3 and y 0 to 6, to the left of the player's start at x 0.
        Solid("Wall", -3.5f, 3, 1, 6);
        var player = MakePlayer();
        new GameObject("SceneMaster").AddComponent<SceneMaster>();
        var triggers = new GameObject("LevelTriggers").transform;
        Area("Spawn0", triggers, 0).AddComponent<SpawnPoint>();
        Area("Spawn1", triggers, 20).AddComponent<SpawnPoint>();
        var door = Area("Door", triggers, 48).AddComponent<Door>();
        door.sceneToLoad = 1;
        player.transitionAnimator = new GameObject("SceneTransitions").AddComponent<Animator>();

        var enemy = Make("Enemy", new GameObject("Enemies").transform, 40, 0.5f).AddComponent<Enemy>();
        enemy.rb = enemy.gameObject.AddComponent<Rigidbody2D>();
        enemy.gameObject.AddComponent<BoxCollider2D>();
        // Make takes world coordinates even under a parent, so the feet sit at world (40, -0.05).
        // That is 0.55 below the enemy's centre and just under its 1 by 1 box, whose bottom is y
        // 0.
        enemy.feet = Make("feet", enemy.transform, 40, -0.05f).transform;
        enemy.activeDist = 4;
        enemy.speed = 0.3f;
        enemy.jump = 8;
        enemy.delay = 0.3f;
        enemy.jumpLayer = 1 << Ground;

        var sfx = Masters();
        var music = Make("LevelMusic", null, 0, 30).AddComponent<MusicPoint>();
        // Sets both JustPlay and start to true.
        music.start = music.JustPlay = true;
        music.songName = "Level";
        var cave = Area("CaveMusic", null, 10).AddComponent<MusicPoint>();
        cave.start = true;
        cave.songName = "Cave";
        // Same song as the CaveMusic point at x 10, but start is left unset here.
        Area("CaveMusicEnd", null, 28).AddComponent<MusicPoint>().songName = "Cave";
        var layerOn = Area("LayerOn", null, 4).AddComponent<LayerMusicPoint>();
        layerOn.start = true;
        layerOn.songName = "Layers";
        layerOn.layer = 1;
        var layersOff = Area("LayersOff", null, 26).AddComponent<LayerMusicPoint>();
        layersOff.songName = "Layers";
        layersOff.layer = 1;
        layersOff.stopAll = true;
        // Ambience 0 is the Wind entry made in Masters.
        MakeTrigger("Wind", 7, () => sfx.PlayAmbience(0));
        MakeTrigger("WindOff", 30, () => sfx.StopAmbience(0, false)).useOnce = false;

        var molly = Make("Molly", null, 13, 0.5f).AddComponent<Molly>();
        molly.animator = molly.gameObject.AddComponent<Animator>();
        molly.playerLayer = 1 << Hero;
        molly.waitingPoints = new[]
        {
            new Molly.WaitingPoint { pos = Make("Wait0", molly.transform, 13, 1).transform, moveArea = new Vector2(2, 2) },
            new Molly.WaitingPoint { pos = Make("Wait1", molly.transform, 17, 1).transform, moveArea = new Vector2(2, 2) },
        };

        var cutscene = Area("Cutscene", null, 24);
        cutscene.AddComponent<StartCutscenePoint>();
        var master = cutscene.AddComponent<CutsceneMaster>();
        master.animator = cutscene.AddComponent<Animator>();
        master.length = 1;

        var chunks = new GameObject("ChunkMaster").AddComponent<ChunkMaster>();
        // The rain, the cloud and the chunk position all sit at x 284, past the ground's end at x
        // 80.
        var rain = Make("Rain", null, 284, 10).AddComponent<ParticleRainController>();
        rain.gameObject.AddComponent<ParticleSystem>();
        rain.isActive = true;
        chunks.positions = new List<Vector2> { new Vector2(284, 0) };
        chunks.chunks = new List<ChunkMaster.Chunk>
        {
            new ChunkMaster.Chunk
            {
                objects = new List<GameObject> { rain.gameObject },
                spriteRenderers = new List<SpriteRenderer> { Make("Cloud", null, 284, 12).AddComponent<SpriteRenderer>() },
            },
        };

        var camera = new GameObject("Camera");
        camera.AddComponent<CinemachineVirtualCamera>();
        player.shaker = camera.AddComponent<CinemachineCameraShaker>();
        player.shaker.intensity = 2;

        var panel = new GameObject("EndPanel");
        panel.AddComponent<TweenScaleIn>();
        var end = panel.AddComponent<PreliminaryEnd>();
        Make("Discord", panel.transform, 0, 0).AddComponent<Button>().onClick.AddListener(end.ToDiscord);
        Make("Quit", panel.transform, 0, 0).AddComponent<Button>().onClick.AddListener(end.End);
        panel.SetActive(false);
        // The panel stays hidden until this trigger at x 32 plays.
        MakeTrigger("EndTrigger", 32, () => panel.SetActive(true));
    }

    static void Level1()
    {
        // Ground from x -5 to 10. The walls below fill x -6 to -5 and x 10 to 11, closing both
        // ends.
        Solid("Ground", 2.5f, -0.5f, 15, 1);
        Solid("WallLeft", -5.5f, 3, 1, 6);
        Solid("WallRight", 10.5f, 3, 1, 6);
        var player = MakePlayer();
        new GameObject("SceneMaster").AddComponent<SceneMaster>();
        // This door's sceneToLoad is not set here.
        Area("Door", new GameObject("LevelTriggers").transform, 3).AddComponent<Door>();
        player.transitionAnimator = new GameObject("SceneTransitions").AddComponent<Animator>();
        new GameObject("Enemies");
        Masters();
    }

    /// <summary>
    /// The position is set before SetParent, which keeps the world position. So x and y are world
    /// coordinates, not offsets from the parent.
    /// </summary>
    static GameObject Make(string name, Transform parent, float x, float y)
    {
        var o = new GameObject(name);
        o.transform.position = new Vector3(x, y);
        o.transform.SetParent(parent);
        return o;
    }

    /// <summary>
    /// x and y are the box's centre; its top is at y + height / 2.
    /// </summary>
    static void Solid(string name, float x, float y, float width, float height)
    {
        var o = Make(name, null, x, y);
        o.layer = Ground;
        o.AddComponent<BoxCollider2D>().size = new Vector2(width, height);
    }

    /// <summary>A trigger one unit wide and two high, standing on the ground at x.</summary>
    static GameObject Area(string name, Transform parent, float x)
    {
        // Centre y 0.5 with height 2 spans y -0.5 to 1.5 and x - 0.5 to x + 0.5. This covers a 1
        // by 1 box standing on the ground top at y 0.
        var o = Make(name, parent, x, 0.5f);
        var box = o.AddComponent<BoxCollider2D>();
        box.size = new Vector2(1, 2);
        box.isTrigger = true;
        return o;
    }

    static Trigger MakeTrigger(string name, float x, UnityAction action)
    {
        var trigger = Area(name, null, x).AddComponent<Trigger>();
        trigger.playEvent = new UnityEvent();
        trigger.playEvent.AddListener(action);
        return trigger;
    }

    static Player MakePlayer()
    {
        // At (0, 0.5), the player's 1 by 1 box (the collider's default size) rests on the ground
        // top at y 0.
        var o = Make("Player", null, 0, 0.5f);
        o.layer = Hero;
        var p = o.AddComponent<Player>();
        p.rb = o.AddComponent<Rigidbody2D>();
        o.AddComponent<BoxCollider2D>().sharedMaterial = new PhysicsMaterial2D();
        p.animator = o.AddComponent<Animator>();
        p.renderer = o.AddComponent<SpriteRenderer>();
        p.materialDash = new Material { name = "Dash" };
        p.materialStandard = new Material { name = "Standard" };

        // These four points are given in world coordinates and line up only because the player is
        // made at (0, 0.5). Feet at y 0 is the box bottom, and left and right at x -0.5 and 0.5
        // are its sides.
        p.derotator = Make("derotator", o.transform, 0, 0.5f).transform;
        p.feetPoint = Make("feet", p.derotator, 0, 0).transform;
        p.leftPoint = Make("left", p.derotator, -0.5f, 0.5f).transform;
        p.rightPoint = Make("right", p.derotator, 0.5f, 0.5f).transform;
        p.feetSize = new Vector2(0.9f, 0.1f);
        p.sideGrabLength = 0.1f;
        p.FeetPoints = new[]
        {
            new Vector3(0.3f, -0.45f), new Vector3(0.3f, -0.35f), new Vector3(0.3f, -0.25f),
            new Vector3(-0.3f, -0.45f), new Vector3(-0.3f, -0.35f), new Vector3(-0.3f, -0.25f),
        };
        p.wallGrabPoints = new[] { new Vector3(-0.55f, 0), new Vector3(0.55f, 0) };
        p.jumpableLayer = 1 << Ground;

        p.light = Make("light", o.transform, 0, 0.5f);
        p.lightDash = Make("DashLight", o.transform, 0, 0.5f).AddComponent<Light2D>();
        p.lightDash.enabled = false;
        p.particleDash = Make("DashParticles", o.transform, 0, 0.5f).AddComponent<ParticleSystem>();

        p.max = 8;
        p.acceleration = 1;
        p.jumpHeight = 12;
        p.slowingVelocity = 20;
        p.wallJumpMult = new Vector2(0.8f, 1);
        p.coyoteTime = 0.1f;
        p.manualDrag = 0.2f;
        p.airForceMult = 0.5f;
        p.downGravity = 5;
        p.upGravity = 1.5f;
        p.dashRegain = 0.5f;
        p.dashRegainGround = 0.2f;
        p.dashForce = 30;
        p.noGravTime = 0.2f;
        return p;
    }

    /// <summary>The music, sound and save masters, and the menu's Save and Load buttons.</summary>
    static SFXMaster Masters()
    {
        var o = new GameObject("Masters");
        var music = o.AddComponent<MusicMaster>();
        music.fadeUpdateFrequency = 10;
        // These names are the ones Level0's MusicPoints ask for: Level and Cave.
        music.songs = new[] { Song("Level"), Song("Cave") };
        music.layeredSongs = new[]
        {
            new MusicMaster.LayeredSong
            {
                // Asked for by the LayerOn and LayersOff points in Level0.
                name = "Layers",
                layers = new[] { new MusicMaster.LayeredSong.Layer { clip = Clip("Layers0") }, new MusicMaster.LayeredSong.Layer { clip = Clip("Layers1") } },
            },
        };

        var sfx = o.AddComponent<SFXMaster>();
        sfx.sfxs = new[] { Sfx("PlayerJump"), Sfx("PlayerDash"), Sfx("PlayerLand") };
        sfx.ambience = new[] { new SFXMaster.Ambience { name = "Wind", loop = true, clip = Clip("Wind") } };

        var save = o.AddComponent<SaveMaster>();
        save.path = "/save.xml";
        Make("Save", o.transform, 0, 0).AddComponent<Button>().onClick.AddListener(() =>
        {
            SaveMaster.master.AddDataToData();
            SaveMaster.master.Save(null);
        });
        Make("Load", o.transform, 0, 0).AddComponent<Button>().onClick.AddListener(() => SaveMaster.master.LoadDataToWorld(SaveMaster.master.Load()));
        // Level0 uses the returned SFXMaster for its wind triggers; Level1 ignores it.
        return sfx;
    }

    /// <summary>
    /// A blank clip that holds only its name.
    /// </summary>
    static AudioClip Clip(string name) => new AudioClip { name = name };
    static MusicMaster.Song Song(string name) => new MusicMaster.Song { name = name, song = Clip(name) };
    static SFXMaster.SFX Sfx(string name) => new SFXMaster.SFX { name = name, clip = Clip(name) };
}
