/*
 * Tests the rules and edge cases behind the jobs: how held keys change a jump, which way and how
 * often a dash goes, how spawning chooses between door and spawn point, how songs are looked up
 * and kept playing, and what the error paths do. Each test, or a helper it calls, restarts through
 * Game.Start, so no state carries from one measurement to the next.
 */
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static Game;

/// <summary>The rules, branches and error paths that the jobs rest on.</summary>
public class RuleTests
{
    static readonly Controls c = Controls.c;

    /// <summary>
    /// Restarts, jumps, holds the given keys for 60 frames and returns the highest y reached. Each
    /// call restarts, so the compared apexes are independent.
    /// </summary>
    static float Apex(params KeyCode[] held)
    {
        Start();
        Hold(1, c.up);
        float top = 0;
        for (int i = 0; i < 60; i++)
        {
            Hold(1, held);
            top = System.Math.Max(top, Hero.y);
        }
        return top;
    }

    [Fact]
    public void Jump_rises_higher_with_up_held_and_falls_faster_with_down_held()
    {
        Assert.True(Apex(c.up) > Apex() + 1);
        Assert.True(Apex(c.down) < Apex() - 0.5f);
    }

    /// <summary>
    /// Leaves the hero in mid-jump, having moved right, with no dash used yet.
    /// </summary>
    static void Airborne()
    {
        Start();
        Hold(1, c.right);
        Hold(10);
        Hold(1, c.up);
        Hold(10);
    }

    [Fact]
    public void Dash_goes_the_facing_way_once_in_the_air_and_a_hard_landing_with_down_slides()
    {
        Start();
        Hold(10, c.left);
        Hold(30);
        // With no direction held, the dash goes the way the hero faces, here left after walking
        // left.
        Hold(2, c.dash);
        Assert.True(Velocity.x < -30);

        Airborne();
        Hold(2, c.dash);
        Assert.Equal(0, Velocity.y, 1);

        // A second dash in the same jump must not reach full speed; x stays under 20.
        Airborne();
        Hold(2, c.dash, c.up);
        Hold(30);
        Hold(2, c.dash, c.right);
        Assert.True(Velocity.x < 20);

        Airborne();
        // A downward dash into the ground turns into a slide with x speed above 8.
        Hold(5, c.dash, c.down);
        Hold(2);
        Assert.True(Velocity.x > 8);
    }

    [Fact]
    public void Enemy_jumps_after_a_hero_above_it()
    {
        Start();
        WalkTo(36.2f);
        Hold(1, c.up);
        Hold(20, c.up);
        Assert.True(GameObject.Find("Enemy").transform.position.y > 0.7f);
    }

    [Fact]
    public void Spawn_uses_the_door_or_spawn_point_that_exists_whatever_lastInDoor_held()
    {
        Start(1);
        Assert.True(SceneMaster.lastInDoor);
        Assert.Equal(3, Hero.x, 2);

        Start();
        var master = Find<SceneMaster>("SceneMaster");
        SceneMaster.lastInDoor = true;
        // Forcing lastInDoor on level 0 sends the hero to the door at x 48. With no doors left,
        // the spawn point at x 0 is used and the flag is cleared.
        master.Spawn();
        Assert.Equal(48, Hero.x, 2);
        master.doors = new Door[0];
        master.Spawn();
        Assert.False(SceneMaster.lastInDoor);
        Assert.Equal(0, Hero.x, 2);
    }

    [Fact]
    public void Door_ignores_the_hero_standing_on_it_when_the_level_starts()
    {
        Start(1);
        Hold(100);
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
        Assert.False(Find<Animator>("SceneTransitions").GetBool("Exit"));
    }

    [Fact]
    public void GetSongIndex_looks_in_songs_then_layered_songs_and_gives_minus_1_when_missing()
    {
        Start();
        Assert.Equal(1, MusicMaster.MM.GetSongIndex("Cave"));
        // Cave is at index 1 in songs and Layers at index 0 in layeredSongs, so the index alone
        // does not tell which list it came from.
        Assert.Equal(0, MusicMaster.MM.GetSongIndex("Layers"));
        Assert.Equal(-1, MusicMaster.MM.GetSongIndex("Nothing"));
    }

    [Fact]
    public void Playing_the_song_already_playing_does_not_restart_it()
    {
        Start();
        Hold(100);
        float time = Song("Level").time;
        Find<MusicPoint>("LevelMusic").Use();
        Hold(1);
        // The playback time keeps growing after Use, so the song was not restarted.
        Assert.True(Song("Level").time > time);
        Assert.Equal(1, Song("Level").volume);
    }

    [Fact]
    public void Molly_past_her_last_point_stays_there_and_says_so()
    {
        Start();
        Assert.Contains("Last point has been reached", Log(() => WalkTo(18)));
        Hold(10);
        Assert.Equal(2, Find<Animator>("Molly").GetInteger("Point"));
    }

    [Fact]
    public void Load_without_a_save_file_fails_and_leaves_the_level()
    {
        Start();
        // Start's new folder holds no save.xml, so Load throws. Clicking the button passes the
        // exception out and leaves level 0 loaded.
        Assert.Throws<FileNotFoundException>(() => SaveMaster.master.Load());
        Assert.Throws<FileNotFoundException>(() => Click("Load"));
        Hold(2);
        Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
    }
}
