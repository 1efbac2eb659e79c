/*
 * Drives the whole game through the Play scenes and checks the behaviour by reading the log and
 * the objects' positions. Every test object redirects the console to its own writer and calls
 * Scenes.Start, which boots the global engine state afresh, so no test sees another's objects or
 * input. Log clears the captured text, runs one input line and returns only what that line
 * printed. Match and Duel build on Scenes.Run to reach a running game, and the tests then give
 * further input lines and check the output.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

// the stand-in's state is global: one test at a time
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// One test for each thing the game does, through the scenes of examples/Play, then the rules they rest on.
public class GameTests
{
    /// <summary>
    /// Collects everything Debug.Log writes, because the constructor points Console at it.
    /// </summary>
    readonly StringWriter log = new StringWriter();

    public GameTests()
    {
        // The console is redirected before Start, so the lines logged while booting also land in
        // this test's writer.
        Console.SetOut(log);
        Scenes.Start();
    }

    string Log(string line)
    {
        // Only lines given through Log clear the writer first; output from direct Scenes.Run calls
        // piles up until the next Log.
        log.GetStringBuilder().Clear();
        Scenes.Run(line);
        return log.ToString();
    }

    /// <summary>
    /// GameObject.Find skips inactive and destroyed objects, so Player and Position throw
    /// NullReferenceException for a player who is out or never joined.
    /// </summary>
    static GameObject Find(string name) => GameObject.Find(name);
    static PELVETRO_PlayerController Player(int number) => Find("player_" + number).GetComponent<PELVETRO_PlayerController>();
    static Vector3 Position(int number) => Find("player_" + number).transform.position;
    /// <summary>
    /// y is set to 0, which is the top face of the Ground box.
    /// </summary>
    static void Place(int number, float x, float z) => Find("player_" + number).transform.position = new Vector3(x, 0, z);

    // joins the players from the menu and waits through the countdown into the game
    void Match(params int[] players)
    {
        // The first frame brings up the menu, and each join is a one-frame line, so its button
        // counts in that frame only.
        Scenes.Run("1");
        foreach (var number in players) Scenes.Run("1 P" + number + "_jump");
        // The countdown test shows the game loading 54 + 12 + 60 + 60 = 186 frames after the
        // second join, so 190 frames leave a margin of 4.
        Scenes.Run("190");
    }

    // a match with P1 at the origin, facing +z, and P2 at (x, 0, z)
    void Duel(float x, float z)
    {
        Match(1, 2);
        Place(1, 0, 0);
        Place(2, x, z);
    }

    [Fact]
    public void Boot_keeps_its_three_objects_through_every_scene()
    {
        var activePlayers = Find("ActivePlayers").GetComponent<ActivePlayers>();
        activePlayers.player3 = true;
        Assert.Contains("scene Menu", Log("1"));
        // The flag set before the first frame is false again once the menu scene has loaded.
        Assert.False(activePlayers.player3);
        Match(1, 2);
        Assert.NotNull(Find("GameController"));
        Assert.Null(Find("Menu"));
        foreach (var name in new[] { "ActivePlayers", "SoundManager", "CameraBG" }) Assert.NotNull(Find(name));
    }

    [Fact]
    public void Join_counts_each_player_once_and_one_player_starts_nothing()
    {
        var menu = Log("1") + Log("1");
        Assert.Contains("music music_menu", menu);
        Assert.Contains("Player4 plays PlayerButtonFadeIn", menu);
        Assert.NotNull(Find("Logo"));
        var joined = Log("1 P1_jump");
        Assert.Contains("Player1 plays PlayerButtonActive", joined);
        Assert.Matches("sound counter[1-4]", joined);
        Assert.True(Find("ActivePlayers").GetComponent<ActivePlayers>().player1);
        Assert.DoesNotContain("counter", Log("1 P1_jump"));
        // With one player joined, 240 frames (four seconds) pass with no countdown.
        Assert.DoesNotContain("cd_three", Log("240"));
    }

    [Fact]
    public void Countdown_says_three_two_one_a_second_apart_then_loads_the_game()
    {
        Scenes.Run("1");
        Scenes.Run("1 P1_jump");
        Assert.Contains("sound cd_three", Log("1 P2_jump"));
        // cd_two must come after frame 54 and by frame 66 following cd_three, which brackets one
        // second at 60 frames.
        Assert.DoesNotContain("cd_two", Log("54"));
        Assert.Contains("sound cd_two", Log("12"));
        var one = Log("60");
        Assert.Contains("sound cd_one", one);
        Assert.DoesNotContain("scene", one);
        Assert.Contains("scene Game", Log("60"));
    }

    [Fact]
    public void Match_start_keeps_only_the_joined_players_and_hands_them_the_game()
    {
        Scenes.Run("1");
        Scenes.Run("1 P1_jump");
        var game = Log("1 P3_jump") + Log("190");
        // The regex only requires the start offset that AudioSource.Play prints to begin with 3.
        Assert.Matches(@"music music_game from 3\.", game);
        Assert.NotNull(Find("player_1"));
        Assert.NotNull(Find("shadow_3"));
        // Players 2 and 4 never joined, so they and their shadows are gone from the game scene.
        foreach (var name in new[] { "player_2", "player_4", "shadow_2", "shadow_4" }) Assert.Null(Find(name));
        Assert.Same(Find("GameController").GetComponent<PELVETRO_GameController>(), Player(3).enemy_provider);
        Assert.Same(Find("SoundManager").GetComponent<SoundManager>(), Player(1).soundManager);
    }

    [Fact]
    public void Walk_accelerates_to_max_velocity_faces_its_motion_and_stops()
    {
        Match(1, 2);
        // Starting in the (-9, -9) corner keeps 40 frames of walking along (1, 0.5) on the 20 by
        // 20 ground.
        Place(1, -9, -9);
        Assert.Contains("WALK", Log("20 P1_X=1 P1_Y=0.5"));
        var before = Position(1);
        Scenes.Run("20 P1_X=1 P1_Y=0.5");
        // The second 20 frames, a third of a second after the first 20 have passed, must cover
        // between 6 and 7.3 units.
        Assert.InRange((Position(1) - before).magnitude, 6f, 7.3f);
        var forward = Find("player_1").transform.forward;
        Assert.Equal(Mathf.Cos(30 * Mathf.Deg2Rad), forward.x, 3);
        Assert.Equal(Mathf.Sin(30 * Mathf.Deg2Rad), forward.z, 3);
        // The shadow follows the player's x and z at a fixed height of 0.1.
        Assert.Equal(new Vector3(Position(1).x, .1f, Position(1).z), Find("shadow_1").transform.position);
        Assert.Contains("STAND", Log("60"));
        var stopped = Position(1);
        Scenes.Run("30");
        Assert.Equal(stopped, Position(1));
    }

    [Fact]
    public void Jump_double_jumps_once_then_lands_on_the_ground()
    {
        Match(1, 2);
        Assert.Contains("sound jump", Log("20 P1_jump"));
        Assert.True(Position(1).y > 0);
        Assert.Contains("DOUBLE_JUMP", Log("30 P1_jump"));
        // A third press in the air logs nothing that contains "jump", neither a sound nor a state.
        Assert.DoesNotContain("jump", Log("10 P1_jump"));
        Assert.True(Position(1).y > 0);
        Assert.Contains("sound land", Log("120"));
        // The player comes to rest on the ground's top at y 0.
        Assert.Equal(0, Position(1).y, 3);
        Assert.Contains("sound jump", Log("1 P1_jump"));
    }

    [Theory]
    [InlineData(0, 2, true)]     // in front
    [InlineData(2, -.5f, true)]  // to the side, within 120 degrees
    [InlineData(0, -2, false)]   // behind
    [InlineData(0, 4, false)]    // out of reach
    public void Attack_hits_an_enemy_in_reach_in_front(float x, float z, bool hit)
    {
        Duel(x, z);
        var attack = Log("30 P1_attack");
        Assert.Contains("sound attack", attack);
        Assert.Equal(hit, attack.Contains("sound impact"));
    }

    [Fact]
    public void Combo_inside_its_window_dashes_forward_and_hits()
    {
        Duel(0, 4.5f);
        // At 4.5 units the first attack misses; the combo dashes P1 past z = 2 and reaches P2.
        Assert.DoesNotContain("impact", Log("20 P1_attack"));
        var combo = Log("30 P1_attack");
        Assert.Contains("COMBO_ATTACK", combo);
        Assert.Contains("sound impact", combo);
        Assert.True(Position(1).z > 2);
        Assert.Contains("STAND", Log("20"));
    }

    [Fact]
    public void Damage_pushes_along_the_attackers_facing_20_percent_more_each_hit()
    {
        Duel(0, 2);
        Assert.Contains("DAMAGE", Log("30 P1_attack"));
        Scenes.Run("60");
        var first = Position(2).z - 2;
        Assert.Equal(0, Position(2).x);
        // Putting P1 back 2 units behind P2 makes the second attack start from the same distance
        // as the first.
        Place(1, 0, Position(2).z - 2);
        var before = Position(2).z;
        Scenes.Run("30 P1_attack");
        Scenes.Run("60");
        // The second push must be 1.4 to 1.48 times the first, a band around 1.2 × 1.2 = 1.44.
        Assert.InRange((Position(2).z - before) / first, 1.4f, 1.48f);
    }

    [Fact]
    public void Falling_out_of_the_world_is_out_and_the_last_player_standing_ends_the_match()
    {
        Match(1, 2, 3);
        var player = Find("player_2");
        // P2 starts at x 4 and walks +x for three seconds, off the ground's edge at x 10; with P1
        // and P3 left, no scene change follows.
        var fell = Log("180 P2_X=1");
        Assert.Contains("sound fall", fell);
        Assert.DoesNotContain("scene", fell);
        Assert.False(player.activeSelf);
        Assert.Null(Find("shadow_2"));
        // P3 walks off the ground, which leaves P1 alone, and the menu loads, where a new join
        // works again.
        Assert.Contains("scene Menu", Log("180 P3_Y=-1"));
        Assert.Contains("Player4 plays PlayerButtonActive", Log("1 P4_jump"));
    }

    [Fact]
    public void Animation_shows_one_step_at_a_time_looping_or_holding_the_last()
    {
        Match(1, 2);
        var animation = Find("player_1").GetComponent<PELVETRO_Animation>();
        // Steps last 0.1 s, which is 6 frames, so frame 9 shows step 1 and frame 15 has looped
        // back to step 0.
        Scenes.Run("9 P1_X=1");
        Assert.True(animation.anim_walk.steps[1].activeSelf);
        Assert.False(animation.anim_walk.steps[0].activeSelf);
        Scenes.Run("6 P1_X=1");
        Assert.True(animation.anim_walk.steps[0].activeSelf);
        Scenes.Run("60");
        Scenes.Run("15 P1_jump");
        // Fifteen frames is past both jump steps (12 frames), so the last one stays shown and the
        // stand steps stay hidden.
        Assert.True(animation.anim_jump.steps[1].activeSelf);
        Assert.DoesNotContain(animation.anim_stand.steps, step => step.activeSelf);
    }

    [Fact]
    public void Sounds_play_their_clips_and_the_music_loops_until_stopped()
    {
        Scenes.Run("2");
        var sound = Find("SoundManager").GetComponent<SoundManager>();
        var clips = new[] { "jump", "fall", "attack", "impact", "counter[1-4]", "land", "cd_three", "cd_two", "cd_one", "cd_fight" };
        foreach (var id in Enum.GetValues<SOUND>())
        {
            log.GetStringBuilder().Clear();
            sound.Play(id);
            // Clips are indexed by the SOUND value, so this array must follow the enum's order.
            Assert.Matches("sound " + clips[(int)id] + "$", log.ToString().Trim());
        }
        // The counter clip is picked at random; the chance that 100 plays miss one of four is
        // about 4 × 0.75^100, which is negligible.
        for (int i = 0; i < 100; i++) sound.Play(SOUND.COUNTER);
        for (int i = 1; i <= 4; i++) Assert.Contains("sound counter" + i, log.ToString());
        sound.PlayMusic(MUSIC.MENU);
        Assert.True(sound.sourceMusic.loop);
        sound.StopMusic();
        Scenes.Run("30");
        // Stop resets the offset and ends playing, so the time stays 0 while frames pass.
        Assert.Equal(0, sound.sourceMusic.time);
    }

    [Fact]
    public void Player_colour_goes_to_every_renderer_of_the_player()
    {
        Match(1, 2);
        // Each child of the player is an animation step that carries a Renderer.
        foreach (Transform step in Find("player_2").transform) Assert.Equal("color_2", step.GetComponent<Renderer>().material.name);
    }

    [Fact]
    public void Dummies_jump_and_attack_every_frame_without_input()
    {
        Match(1, 2);
        // With the IDs "_attack" and "_lol", both players act with no input line at all.
        Player(1).player_ID = "_attack";
        Player(2).player_ID = "_lol";
        var acted = Log("30");
        Assert.Contains("COMBO_ATTACK", acted);
        Assert.Contains("DOUBLE_JUMP", acted);
    }

    [Fact]
    public void Attack_is_not_cut_short_and_combos_only_inside_its_window()
    {
        Match(1, 2);
        Assert.Contains("ATTACK", Log("1 P1_attack"));
        // Pressing again within 10 frames does not restart the attack, and walking is ignored, so
        // x stays at its start of -4.
        Assert.DoesNotContain("ATTACK", Log("10 P1_attack"));
        Assert.DoesNotContain("WALK", Log("10 P1_X=1"));
        Assert.Equal(-4, Position(1).x);
        Scenes.Run("15");
        // After 36 frames the combo window has closed, so a press starts a plain ATTACK.
        var late = Log("1 P1_attack");
        Assert.Contains("ATTACK", late);
        Assert.DoesNotContain("COMBO", late);
        Assert.Contains("STAND", Log("40"));
        Assert.Contains("WALK", Log("1 P1_X=1"));
    }

    [Fact]
    public void Damage_blocks_moving_and_further_hits_but_not_jumping()
    {
        Duel(0, 2);
        Assert.Contains("sound impact", Log("20 P1_attack"));
        // The combo 20 frames after a hit lands no impact, because P2 is still damaged.
        var combo = Log("20 P1_attack");
        Assert.Contains("COMBO_ATTACK", combo);
        Assert.DoesNotContain("impact", combo);
        Assert.DoesNotContain("WALK", Log("20 P2_X=1"));
        Assert.Equal(0, Position(2).x);
        Assert.Contains("JUMP", Log("1 P2_jump"));
    }
}
