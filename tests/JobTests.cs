/*
 * Exercises each game feature end to end on levels 0 and 1. Every test first calls Game.Start,
 * which resets the SceneMaster spawn fields, held keys and Quitted, points Application.dataPath at
 * a new temporary folder, loads the level, runs 5 frames and clears Sounds. It then drives the
 * host frame by frame by holding keys, walking to an x position or clicking a named button. The
 * asserts read the hero's position and velocity, animator flags, audio sources, particles and the
 * save file. Frame counts and x positions are fixed, so the asserts depend on where the levels
 * place their objects.
 */
using System.IO;
using Cinemachine;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static Game;

/// <summary>One short test a job of ../shared/JOBS.md, in its order.</summary>
public class JobTests
{
    static readonly Controls c = Controls.c;

    [Fact]
    public void Run_speeds_up_to_max_faces_its_way_and_slows_when_let_go()
    {
        Start();
        // After 30 frames of right, the run must sit in its top-speed band of 7 to 8.5.
        Hold(30, c.right);
        Assert.InRange(Velocity.x, 7, 8.5f);
        Assert.True(Hero.x > 3);
        // Quaternion.Euler wraps angles into [0, 360), so facing left reads 180 and not -180.
        Assert.Equal(0, Player.player.tr.eulerAngles.y);
        Hold(30, c.left);
        Assert.Equal(180, Player.player.tr.eulerAngles.y);
        Hold(30);
        // Thirty frames with no key held must bring the horizontal speed to 0, to two decimals.
        Assert.Equal(0, Velocity.x, 2);
    }

    [Fact]
    public void Jump_rises_lands_and_plays_its_sounds_and_a_wall_jump_kicks_off_the_wall()
    {
        Start();
        Hold(1, c.up);
        Hold(10);
        Assert.True(Hero.y > 1.5f);
        Hold(60);
        Assert.Equal(0.5f, Hero.y, 2);
        // Because Start cleared Sounds, a single jump must leave exactly these two entries, in
        // this order.
        Assert.Equal(new[] { "PlayerJump 1", "PlayerLand 1" }, Host.Sounds);

        // Sixty frames of left bring the hero to the wall. After a jump and 12 frames its x speed
        // is 0, and a second up then kicks it off with x above 3 and y above 5.
        Hold(60, c.left);
        Hold(1, c.up);
        Hold(12);
        Assert.Equal(0, Velocity.x, 2);
        Hold(1, c.up);
        Hold(1);
        Assert.True(Velocity.x > 3 && Velocity.y > 5);
    }

    [Fact]
    public void Dash_throws_the_hero_lights_up_shakes_the_camera_and_comes_back()
    {
        Start();
        // The noise component is taken before the dash so that its amplitude can be read both
        // during the shake and after it.
        var noise = Find<CinemachineVirtualCamera>("Camera").GetCinemachineComponent<CinemachineBasicMultiChannelPerlin>();
        Hold(2, c.dash, c.up);
        Assert.True(Velocity.y > 30);
        Assert.Equal(0, Player.player.rb.gravityScale);
        Assert.True(Player.player.scr.lightDash.enabled);
        Assert.True(Player.player.scr.particleDash.isPlaying);
        Assert.Equal(2, noise.m_AmplitudeGain);
        Assert.Contains("PlayerDash 1", Host.Sounds);
        Hold(5);
        Assert.Equal(0, noise.m_AmplitudeGain);
        Assert.False(Player.player.scr.lightDash.enabled);
        // One hundred frames let the hero land and recover before the second dash, this time to
        // the right.
        Hold(100);
        Hold(2, c.dash, c.right);
        Assert.True(Velocity.x > 30);
    }

    [Fact]
    public void Enemy_kills_the_hero_who_respawns_at_the_checkpoint_but_a_dash_destroys_it()
    {
        Start();
        WalkTo(36.5f);
        var transition = Find<Animator>("SceneTransitions");
        bool died = false;
        // The loop stops once the hero is back behind x 30 or after 200 frames. Death is OR-ed in
        // on each frame because the flag may clear again before the respawn.
        for (int i = 0; i < 200 && Hero.x > 30; i++)
        {
            Hold(1);
            died |= transition.GetBool("Death");
        }
        Assert.True(died);
        // The respawn lands on the checkpoint at x 20, to one decimal.
        Assert.Equal(20, Hero.x, 1);

        Start();
        var enemy = GameObject.Find("Enemy").transform;
        // Steps right until the enemy is at most 2.5 units ahead, so that the dash passes through
        // it.
        for (int i = 0; i < 300 && enemy.position.x - Hero.x > 2.5f; i++) Hold(1, c.right);
        Hold(3, c.dash, c.right);
        Hold(30);
        Assert.Null(GameObject.Find("Enemy"));
        Assert.False(Find<Animator>("SceneTransitions").GetBool("Death"));
        Assert.True(Hero.x > 37);
        // Saving and loading after the kill must not bring the enemy back, which shows that its
        // destroyed state is saved and restored.
        Click("Save");
        Click("Load");
        Hold(3);
        Assert.Null(GameObject.Find("Enemy"));
    }

    [Fact]
    public void Checkpoint_passed_becomes_the_respawn_place()
    {
        Start();
        WalkTo(21);
        // Host.Load is used here without Start, so the SceneMaster statics set by the checkpoint
        // at x 20 survive the reload.
        Host.Load(0);
        Hold(2);
        Assert.Equal(20, Hero.x, 2);
    }

    [Fact]
    public void Door_fades_out_and_loads_its_level_where_the_hero_stands_at_its_door()
    {
        Start(1);
        Assert.Equal(3, Hero.x, 2);
        // The hero walks off and back onto the door, because standing on it when the level starts
        // does not count.
        Hold(20, c.right);
        WalkTo(3);
        Assert.True(Find<Animator>("SceneTransitions").GetBool("Exit"));
        Hold(60);
        Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
        // After the fade, level 0 is active and the hero stands at its door at x 48.
        Assert.Equal(48, Hero.x, 2);
    }

    [Fact]
    public void Music_starts_by_itself_fades_in_and_a_new_song_replaces_it_until_a_point_stops_it()
    {
        Start();
        Hold(80);
        Assert.True(Song("Level").isPlaying);
        Assert.Equal(1, Song("Level").volume);
        WalkTo(11);
        Assert.True(Song("Cave").isPlaying);
        Assert.False(Song("Level").isPlaying);
        // Stopping and then starting the cave music directly must leave the cave song playing once
        // the 30 frames have passed.
        Find<MusicPoint>("CaveMusicEnd").Use();
        Find<MusicPoint>("CaveMusic").Use();
        Hold(30);
        Assert.True(Song("Cave").isPlaying);
        WalkTo(29);
        Assert.False(Song("Cave").isPlaying);
    }

    [Fact]
    public void Layer_point_starts_a_layer_in_step_with_layer_0_and_another_stops_all_layers()
    {
        Start();
        Hold(30);
        WalkTo(5);
        var layers = MusicMaster.MM.layeredSongs[0].layers;
        Assert.True(layers[0].source.isPlaying && layers[1].source.isPlaying);
        // Equal playback times show that layer 1 was started in step with layer 0.
        Assert.Equal(layers[0].source.time, layers[1].source.time);
        WalkTo(27);
        Assert.False(layers[0].source.isPlaying || layers[1].source.isPlaying);
        // Walking back to x 5 must start the layers again after the stop, with layer 0 at full
        // volume.
        WalkTo(5);
        Assert.True(layers[0].source.isPlaying);
        Assert.Equal(1, layers[0].source.volume);
    }

    [Fact]
    public void Ambience_fades_in_and_out_when_its_triggers_call_it()
    {
        Start();
        var wind = SFXMaster.SM.ambience[0].source;
        WalkTo(7.5f);
        // Fifty frames give the wind time to fade up to volume 1.
        Hold(50);
        Assert.True(wind.isPlaying);
        Assert.Equal(1, wind.volume);
        WalkTo(30.5f);
        // Thirty frames let the fade-out finish and stop the source.
        Hold(30);
        Assert.False(wind.isPlaying);
    }

    [Fact]
    public void Save_writes_the_level_the_enemies_and_the_hero_to_the_xml_file()
    {
        Start();
        WalkTo(5);
        // The Enemy that GameObject.Find returns is the second of the three saved entries: it is
        // saved as disabled, while its position of x 40 is still kept.
        GameObject.Find("Enemy").SetActive(false);
        Click("Save");
        // The save goes to the temporary folder that Start set, so tests never read each other's
        // files.
        Assert.Contains("<level>0</level>", File.ReadAllText(Application.dataPath + "/save.xml"));
        var data = SaveMaster.master.Load();
        Assert.Equal(Hero.x, data.playerPos.x);
        Assert.Equal(new[] { true, false, true }, data.enemiesEna);
        Assert.Equal(40, data.enemiesPos[1].x);
    }

    [Fact]
    public void Load_returns_to_the_saved_level()
    {
        Start();
        WalkTo(5);
        float x = Hero.x;
        Click("Save");
        Host.Load(1);
        Hold(5);
        // Loading from level 1 must switch back to level 0 and put the hero at its saved x.
        Click("Load");
        Hold(3);
        Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
        Assert.Equal(x, Hero.x, 2);
    }

    [Fact]
    public void Molly_moves_on_at_each_of_her_points()
    {
        Start();
        var molly = Find<Animator>("Molly");
        WalkTo(13);
        Assert.Equal(1, molly.GetInteger("Point"));
        WalkTo(18);
        Assert.Equal(2, molly.GetInteger("Point"));
    }

    [Fact]
    public void Cutscene_holds_the_hero_until_it_ends()
    {
        Start();
        // Log captures the console while the hero walks, so the test can check that no
        // missing-script line was printed.
        var log = Log(() => WalkTo(23.5f));
        Assert.DoesNotContain("Missing cutscene script", log);
        Assert.True(Find<Animator>("Cutscene").GetBool("Cutscene"));
        float x = Hero.x;
        // While the cutscene runs, 10 frames of right must not move the hero; after 30 idle frames
        // the same input moves it more than 0.5.
        Hold(10, c.right);
        Assert.Equal(x, Hero.x, 2);
        Hold(30);
        Hold(10, c.right);
        Assert.True(Hero.x > x + 0.5f);
    }

    [Fact]
    public void Trigger_fires_once_with_useOnce_and_each_time_without()
    {
        Start();
        int once = 0, every = 0;
        Find<Trigger>("Wind").playEvent.AddListener(() => once++);
        Find<Trigger>("WindOff").playEvent.AddListener(() => every++);
        // The walks to 31, then 6, then 31 cross WindOff three times and Wind at least twice. Wind
        // fires only once because it is set to use once.
        WalkTo(31);
        WalkTo(6);
        WalkTo(31);
        Assert.Equal(1, once);
        Assert.Equal(3, every);
    }

    [Fact]
    public void Chunk_is_on_only_while_the_hero_is_near()
    {
        Start();
        var chunk = Object.FindObjectsOfType<ChunkMaster>()[0].chunks[0];
        Assert.False(chunk.objects[0].activeSelf);
        Assert.False(chunk.spriteRenderers[0].enabled);
        // The chunk at index 0 is off at the start, turns on near x 35 and turns off again at x
        // 33.
        WalkTo(35);
        Assert.True(chunk.objects[0].activeSelf);
        Assert.True(chunk.spriteRenderers[0].enabled);
        WalkTo(33);
        Assert.False(chunk.objects[0].activeSelf);
    }

    [Fact]
    public void Rain_plays_each_time_it_is_enabled()
    {
        Start();
        var rain = Object.FindObjectsOfType<ChunkMaster>()[0].chunks[0].objects[0].GetComponent<ParticleRainController>();
        // The rain is off before its chunk is enabled and plays once it is.
        Assert.False(rain.particle.isPlaying);
        WalkTo(35);
        Assert.True(rain.particle.isPlaying);
    }

    [Fact]
    public void Panel_scales_in_from_flat_each_time_it_is_enabled()
    {
        Start();
        // Steps right, for at most 1000 frames, until the panel is active. Its y scale is checked
        // at once, while it is still scaling in from flat.
        for (int i = 0; i < 1000 && GameObject.Find("EndPanel") == null; i++) Hold(1, c.right);
        var panel = GameObject.Find("EndPanel").transform;
        Assert.True(panel.localScale.y < 0.5f);
        Hold(10);
        Assert.Equal(1, panel.localScale.y);
    }

    [Fact]
    public void End_screen_opens_the_invite_and_quits()
    {
        Start();
        WalkTo(33);
        // The stub's OpenURL prints the address, so the console capture shows the invite link.
        Assert.Contains("Open URL: https://discord.gg/", Log(() => Click("Discord")));
        Click("Quit");
        Assert.True(Host.Quitted);
    }
}
