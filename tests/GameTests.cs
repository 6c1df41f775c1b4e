// Each test loads its scene through the host's loader and plays it the way the host does.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// xUnit makes a new instance for each test, so the constructor rebuilds the gameplay scene every
/// time. Tests share the prefs file and static engine state, which is why parallel runs are turned
/// off above.
/// </summary>
public class GameTests
{
    readonly StringWriter output = new StringWriter();
    /// <summary>
    /// These are read on every use rather than stored, so a reload in the middle of a test is seen.
    /// </summary>
    static c_jump jump => c_jump.ins;
    static GUI_script gui => GUI_script.ins;
    static GameObject O(string name) => Host.objects[name];

    public GameTests()
    {
        // Resets static state left by an earlier test: the prefs file, a time scale set by a
        // pause, ad readiness, sign-in and the random seed.
        PlayerPrefs.DeleteAll();
        Time.timeScale = 1;
        Advertisement.ready = true;
        Social.localUser.authenticated = false;
        UnityEngine.Random.InitState(7);
        // Output is captured before the first load, so the scene's first messages land in Printed.
        Console.SetOut(output);
        Host.Register();
        Load("gameplay");
    }

    static void Load(string scene)
    {
        Application.LoadLevel(scene);
        // One frame lets the newly built behaviours run Awake and Start before the test looks at
        // them.
        Engine.Frame(Host.frame);
    }

    // What was printed since the last call.
    string Printed()
    {
        string s = output.ToString();
        // Clearing the buffer makes each call return only what was printed since the one before.
        output.GetStringBuilder().Clear();
        return s;
    }

    // A landing on the base, then the second until the next round starts.
    static void Land()
    {
        Host.Touch("base");
        Host.Wait(1);
    }

    static void Star()
    {
        Host.Touch("star");
        Land();
    }

    static void Die()
    {
        Land();
        Host.Touch("lazer_down");
        Host.Wait(1);
    }

    [Fact]
    public void Boundary_puts_four_walls_on_the_screen_edges()
    {
        var walls = O("boundary").transform.Cast<Transform>().ToDictionary(t => t.name);
        // The names are compared in order, so the boundary has to add its walls top, bottom,
        // right, left.
        Assert.Equal(new[] { "TopBox2DCollider", "BottomBox2DCollider", "RightBox2DCollider", "LeftBox2DCollider" }, walls.Keys);
        Assert.All(walls.Values, w => Assert.True(w.tag == "Border" && w.GetComponent<BoxCollider2D>() != null));
        // The expected values are the camera's view edges from Host.Build plus half of a 3-unit
        // wall: 4.8 + 1.5 = 6.3 and 8 + 1.5 = 9.5.
        Assert.Equal(6.3f, walls["RightBox2DCollider"].position.x, 3);
        Assert.Equal(9.5f, walls["TopBox2DCollider"].position.y, 3);
        Assert.Equal(3f, walls["TopBox2DCollider"].localScale.y);
    }

    [Fact]
    public void Main_menu_signs_in_to_play_games()
    {
        // Reset again because the constructor's gameplay load also built a GPGDemo, so the
        // assertion below covers this load alone.
        Social.localUser.authenticated = false;
        Load("mainMenu");
        Assert.True(Social.localUser.authenticated);
    }

    [Fact]
    public void High_score_goes_to_the_board_shown_and_a_failed_report_signs_in_again()
    {
        PlayerPrefs.SetInt("highScore", 4);
        Host.Click("OnAddScoreToLeaderBorad");
        // Social keeps the last score for each board and the leaderboard stub prints it, so "holds
        // 4" shows the stored high score was reported.
        Assert.Contains("leaderboard: stars_leaderboard holds 4", Printed());

        // An empty board name makes Social.ReportScore pass false to its callback.
        O("GPG").GetComponent<GPGDemo>().leaderboard = "";
        Host.Click("OnAddScoreToLeaderBorad");
        string s = Printed();
        Assert.Contains("play games: signed in", s);
        Assert.DoesNotContain("leaderboard:", s);
    }

    [Fact]
    public void Tap_jumps_by_the_filled_bar_only_while_allowed()
    {
        var bar = O("fill_bar").GetComponent<Image>();
        // Before any landing, the tap is expected to do nothing: the fill keeps running and no
        // jump sound plays.
        Host.Run("tap");
        Assert.False(fill_bar_script.ins.stop_fill);
        Assert.DoesNotContain("sound: s_jump", Printed());

        Land();
        // The bar has run for the constructor's frame and Land's 50 frames; more than half full
        // keeps the jump height measurable.
        Assert.True(bar.fillAmount > 0.5f);
        Host.Run("tap");
        Assert.True(fill_bar_script.ins.stop_fill);
        Assert.False(jump.can_click);
        Assert.Contains("sound: s_jump", Printed());
        // The jump starts in Update on the tap frame, after that frame's tweens have stepped, so
        // the 0.5 s rise takes the next 25 frames. The tween snaps to its end on the last frame,
        // so float drift cannot leave it short.
        Host.Wait(0.5f);
        // The stopped bar keeps its fill, so the top is -5 plus fill × 11: a 0.9 bar gives y 4.9.
        Assert.Equal(-5 + bar.fillAmount * 11, O("player").transform.position.y, 3);
        // The fall tween is added as the rise finishes and starts stepping on the following frame,
        // then takes 25 more frames back to -5.
        Host.Wait(0.5f);
        Assert.Equal(-5f, O("player").transform.position.y, 3);
    }

    [Fact]
    public void Star_scores_once()
    {
        Land();
        Host.Touch("star");
        Assert.Equal("score : 1", gui.star_text.text);
        Assert.Contains("sound: s_star", Printed());
        // With the collider disabled, a second Host.Touch("star") would only print "no contact".
        Assert.False(O("star").GetComponent<BoxCollider2D>().enabled);
        Assert.True(O("star").GetComponent<Animator>().GetBool("collect"));
    }

    [Fact]
    public void Landing_starts_the_next_round_a_second_later()
    {
        Land();
        Host.Wait(0.5f);
        Host.Run("tap");
        // The flag is read now because the tap halts the fill, and the flags keep these values
        // until the next round.
        bool emptying = fill_bar_script.ins.backward_fill;
        Host.Touch("star");
        Host.Touch("base");
        // Right after the landing a tap is not allowed yet; Wait(1) then covers the delay before
        // can_click comes back.
        Assert.False(jump.can_click);
        Host.Wait(1);
        Assert.True(jump.can_click);
        float y = O("star").transform.position.y;
        Assert.InRange(y, -1, 6);
        // The star's new height must be a whole number from -1 to 6, and life_back sits 1.6 above
        // it.
        Assert.Equal(Math.Round(y), y);
        Assert.Equal(y + 1.6f, O("life_back").transform.position.y, 3);
        // The bar goes on the way it was going when the tap stopped it.
        Assert.False(fill_bar_script.ins.stop_fill);
        Assert.Equal(emptying, fill_bar_script.ins.fill_complete);
    }

    [Fact]
    public void Third_landing_without_a_star_kills()
    {
        // Build starts c_jump with touched_star set, and the expected markers follow from the
        // first landing costing nothing: two landings show one lost life, and four show all three
        // lost and the death.
        Land();
        Land();
        Assert.Equal(new[] { true, false, false }, jump.lives.Select(l => l.activeSelf));
        Land();
        Land();
        Assert.All(jump.lives, l => Assert.True(l.activeSelf));
        Assert.True(jump.player_died);
        Assert.True(gui.endScreen_panel.activeSelf);
    }

    [Fact]
    public void Life_back_returns_the_last_lost_life_only()
    {
        Land();
        // life_back starts inactive and Host.Touch ignores inactive objects, so it is switched on
        // by hand.
        O("life_back").SetActive(true);
        Host.Touch("life_back");
        // No life has been lost yet, so the touch plays no sound.
        Assert.DoesNotContain("sound: s_life", Printed());

        Land();
        Land();
        O("life_back").SetActive(true);
        Host.Touch("life_back");
        // Two lost lives become one: the second marker is hidden again and the first stays shown.
        Assert.Equal(1, jump.touched_ground_count);
        Assert.True(jump.lives[0].activeSelf);
        Assert.False(jump.lives[1].activeSelf);
        Assert.Contains("sound: s_life", Printed());
    }

    [Fact]
    public void Laser_death_shows_the_score_and_keeps_the_record()
    {
        Land();
        // Star touches the star and then lands, so these two calls score 2.
        Star();
        Star();
        Host.Touch("lazer");
        Host.Wait(1);
        Assert.Contains("share: share button shown", Printed());
        Assert.True(gui.endScreen_panel.activeSelf);
        Assert.Equal("score : 2", gui.es_score.text);
        // The double spaces are part of the expected text.
        Assert.Equal("New  high  score : 2", gui.es_highScoreText.text);
        Assert.Equal(2, PlayerPrefs.GetInt("highScore"));

        // The reload keeps the record because PlayerPrefs lives in a file, so a later one-star run
        // leaves "high  score : 2".
        Host.Click("restartFunction");
        Land();
        Star();
        Host.Touch("lazer");
        Host.Wait(1);
        Assert.Equal("high  score : 2", gui.es_highScoreText.text);
    }

    [Fact]
    public void Enemy_down_takes_the_player_then_the_screenshot_then_the_end_screen()
    {
        Land();
        Host.Touch("enemy_down");
        Assert.False(O("player").activeSelf);
        // Discards what the landing and the contact printed, so the checks below see only delayed
        // output.
        Printed();
        // The cumulative waits of 0.38, 0.42, 0.68 and 0.72 s (19, 21, 34 and 36 frames) place the
        // screenshot between 0.38 and 0.42 s after the contact, and the end screen between 0.68
        // and 0.72 s.
        Host.Wait(0.38f);
        Assert.DoesNotContain("screenshot taken", Printed());
        Host.Wait(0.04f);
        Assert.Contains("screenshot taken", Printed());
        Host.Wait(0.26f);
        Assert.False(gui.endScreen_panel.activeSelf);
        Host.Wait(0.04f);
        Assert.True(gui.endScreen_panel.activeSelf);
    }

    [Fact]
    public void Stars_step_the_laser_phases()
    {
        Land();
        Star();
        Assert.True(O("lazer").activeSelf);
        Star();
        Host.Wait(1);
        Assert.Equal(1, jump.global_int);
        Assert.Equal(O("star").transform.position.y + 3, O("lazer").transform.position.y, 3);

        Star();
        Star();
        Star();
        Land();
        Assert.Equal(2, jump.global_int);
        Assert.True(O("lazer2").activeSelf && !O("lazer").activeSelf);
        var ys = new List<float>();
        // These 600 frames record 12 s of lazer2 heights; it must reach -2, later reach 8.5, and
        // after that drop below 8.4 again.
        for (int i = 0; i < 600; i++)
        {
            Engine.Frame(Host.frame);
            ys.Add(O("lazer2").transform.position.y);
        }
        int down = ys.FindIndex(y => Math.Abs(y + 2) < 1e-3);
        int up = ys.FindIndex(Math.Max(down, 0), y => Math.Abs(y - 8.5f) < 1e-3);
        Assert.True(down >= 0 && up > down && ys.Skip(up).Any(y => y < 8.4f));

        // These are stars six to ten of the test, since five were collected above.
        for (int i = 6; i <= 10; i++)
            Star();
        Host.Wait(1);
        Assert.Equal(0, jump.global_int);
        Assert.True(O("lazer3").activeSelf && !O("lazer2").activeSelf);
        // lazer3 is expected at x 1.4, three units above or below the star.
        Assert.Equal(1.4f, O("lazer3").transform.position.x, 3);
        Assert.Equal(3f, Math.Abs(O("lazer3").transform.position.y - O("star").transform.position.y), 3);
    }

    [Fact]
    public void Pause_freezes_the_round_and_unpause_resumes()
    {
        Land();
        Host.Click("pauseFunction");
        Assert.True(gui.popup_panel.activeSelf);
        Assert.False(jump.can_click);
        Assert.Equal(0, Time.timeScale);
        Host.Click("UnpauseFunction");
        Assert.False(gui.popup_panel.activeSelf);
        Assert.True(jump.can_click);
        Assert.Equal(1, Time.timeScale);

        Host.Touch("star");
        Host.Touch("base");
        Host.Click("pauseFunction");
        // With the time scale at 0, these 100 frames carry zero delta, so Engine.now stands still
        // and no pending Invoke can fire; touched_star keeps its value.
        Host.Wait(2);
        Assert.True(jump.touched_star);
        Host.Click("UnpauseFunction");
        Host.Wait(1);
        Assert.False(jump.touched_star);
    }

    [Fact]
    public void Buttons_load_their_scenes()
    {
        Land();
        Star();
        Host.Click("pauseFunction");
        Host.Click("restartFunction");
        // One frame lets the reloaded scene's behaviours wake before the checks.
        Host.Wait(Host.frame);
        Assert.Equal(("gameplay", 1f, "score : 0"), (Application.loadedLevelName, Time.timeScale, gui.star_text.text));
        Host.Click("mainMenuFunction");
        Host.Wait(Host.frame);
        // The main menu is expected to leave the time scale at 0.
        Assert.Equal(("mainMenu", 0f), (Application.loadedLevelName, Time.timeScale));
        Host.Click("playFunction");
        Host.Wait(Host.frame);
        Assert.Equal(("gameplay", 1f, 0), (Application.loadedLevelName, Time.timeScale, gui.current_stars));
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void End_screen_shows_an_interstitial(bool chartboost)
    {
        Land();
        Host.Touch("lazer_down");
        int seed = 0;
        // Finds the first seed whose first Range(0, 4) draw is 2 exactly when Chartboost is
        // wanted, then reseeds so that the scene's next draw repeats it. The test relies on that
        // draw picking the network, with 2 meaning Chartboost.
        do UnityEngine.Random.InitState(++seed);
        while ((UnityEngine.Random.Range(0, 4) == 2) != chartboost);
        UnityEngine.Random.InitState(seed);
        Host.Wait(1);
        Assert.Contains(chartboost ? "ad: chartboost interstitial GameOver" : "ad: unity video", Printed());
    }

    [Fact]
    public void Rewarded_ad_falls_back_to_a_cached_chartboost_video()
    {
        Host.Click("ShowRewardedAd");
        // Unity's ad is ready by default, so the first click shows it.
        Assert.Contains("ad: unity rewardedVideo", Printed());
        Advertisement.ready = false;
        Host.Click("ShowRewardedAd");
        // The Chartboost stub prints an ad only when one is cached, so the empty output here
        // followed by the video on the next click means a video was cached between the two clicks.
        Assert.DoesNotContain("ad:", Printed());
        Host.Click("ShowRewardedAd");
        Assert.Contains("ad: chartboost rewarded video GameOver", Printed());
    }

    [Fact]
    public void Share_opens_the_death_screenshot_and_closes()
    {
        Die();
        Assert.Contains("screenshot taken", Printed());
        Host.Click("shareScreenShot");
        // The screenshot has the 480x800 screen size that Build sets.
        Assert.Contains("share sheet opened with the 480x800 screenshot", Printed());
        Host.Click("closeScreenShot");
        Assert.Contains("share window closed", Printed());
    }

    [Theory]
    [InlineData(1)]
    [InlineData(0)]
    public void Mute_flag_silences_the_scene(int mute)
    {
        PlayerPrefs.SetInt("mute", mute);
        // The scene is reloaded so that it reads the flag set just above.
        Load("gameplay");
        Assert.Equal(mute == 1, AudioListener.pause);
        Land();
        Host.Touch("star");
        Assert.Equal(mute == 0, Printed().Contains("sound: s_star"));
    }

    [Fact]
    public void Clear_all_wipes_stored_values()
    {
        PlayerPrefs.SetInt("highScore", 9);
        Application.LoadLevel("gameplay");
        // The flag is set after loading but before the first frame, since GUI_script's Awake and
        // Start run only on that frame.
        O("GUI").GetComponent<GUI_script>().clear_all = true;
        Engine.Frame(Host.frame);
        Assert.Equal(0, PlayerPrefs.GetInt("highScore"));
    }
}
