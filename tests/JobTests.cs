/*
 * Drives the example level frame by frame with held keys and checks its rules, from moving and
 * catching to winning, reloads and the selection gizmo. xUnit makes an instance per test, and its
 * constructor loads the level afresh and lets it settle. Run passes keys to Level.Hold and then
 * steps Level.Frame, so keys stay held for every frame of that call and are released by the next
 * call that leaves them out. Tests reach players and coin through Level's fields, which each load
 * replaces.
 */
using System;
using System.IO;
using System.Linq;
using BE.Core;
using BE.LevelManagement;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The engine stand-in's state is static.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>The jobs of the start, each through the level as the example builds and loads it.</summary>
public class JobTests
{
    private readonly int _loads;

    public JobTests()
    {
        // The load count taken after loading lets reload tests expect exactly one more.
        Level.Register();
        LevelLoader.LoadLevel(Level.Name);
        _loads = SceneManager.LoadCount;
        // 40 idle frames let the dropped coin come to rest on the ground before any test acts.
        Run(40);
    }

    private static void Run(int frames, params string[] held)
    {
        Assert.True(Level.Hold(held));
        for (int i = 0; i < frames; i++) Level.Frame();
    }

    private static GameObject Find(string name) => UnityEngine.Object.FindObjectsOfType<Transform>().First(t => t.gameObject.name == name).gameObject;
    private static Rigidbody2D Body(GameObject o) => o.GetComponent<Rigidbody2D>();
    private static Animator Animator(GameObject player) => player.transform.Find("Sprite").GetComponent<Animator>();
    private static CoinCatcher Catcher(GameObject player) => player.transform.Find("Catcher").GetComponent<CoinCatcher>();

    /// <summary>
    /// P1 walks right from x -3 for 100 frames, 2 seconds, into the coin resting at x 0.
    /// </summary>
    private static void CatchWithP1()
    {
        Run(100, "Horizontal1=1");
        Assert.True(Catcher(Level.P1).HasCoin);
    }

    [Fact]
    public void J1_LoadLevelWakesAndStartsEveryScript()
    {
        Assert.Equal(Level.Name, SceneManager.GetActiveScene().name);
        Assert.True(Level.P1.transform.Find("Catcher").GetComponent<Collider2D>().isTrigger);
        Assert.Equal(1f, Level.P1.GetComponent<Slider>().value);
    }

    [Fact]
    public void J2_HorizontalMovesAndTurnsPastTheDeadZoneAndCarryingSlows()
    {
        // Input of -0.05 leaves the facing unchanged, and +0.05 below still gives velocity 0.05
        // without turning, so small input moves but does not turn.
        Run(2, "Horizontal1=-0.05");
        Assert.Equal(1f, Level.P1.transform.localScale.x);
        Run(51, "Horizontal1=-1");
        Assert.Equal(-1f, Body(Level.P1).velocity.x);
        Assert.Equal(-1f, Level.P1.transform.localScale.x);
        Run(2, "Horizontal1=0.05");
        Assert.Equal(-1f, Level.P1.transform.localScale.x);
        Assert.Equal(0.05f, Body(Level.P1).velocity.x, 3);

        // P2 walks left into the coin; carrying it, full input gives -0.3 instead of -1.
        Run(110, "Horizontal2=-1");
        Assert.True(Catcher(Level.P2).HasCoin);
        Assert.Equal(-0.3f, Body(Level.P2).velocity.x, 3);
    }

    [Fact]
    public void J3_JumpLiftsOnlyFromTheGroundAndFallsAtFullGravityUntilItLands()
    {
        var body = Body(Level.P1);
        var sound = Level.P1.GetComponent<AudioSource>();
        Run(1, "Jump1");
        Assert.Equal(15f, body.velocity.y, 3);
        Assert.Equal(1, sound.Plays);
        // Gravity scale stays 1 while Jump is held on the way up and becomes 2 once it is let go
        // while still rising.
        Run(10, "Jump1");
        Assert.Equal(1f, body.gravityScale);
        Run(2);
        Assert.Equal(2f, body.gravityScale);
        float rising = body.velocity.y;
        // Pressing Jump in the air neither lifts nor plays the sound again.
        Run(1, "Jump1");
        Assert.True(body.velocity.y < rising);
        Assert.Equal(1, sound.Plays);

        for (int i = 0; i < 200 && Level.P1.transform.position.y > 0.5f; i++)
        {
            bool falling = body.velocity.y < 0;
            Run(1);
            if (falling) Assert.Equal(2.5f, body.gravityScale);
            // Falling uses scale 2.5, and the fall speed allowed goes down to -5 less one frame of
            // that gravity: -5 - 9.81 * 2.5 * 0.02 ≈ -5.49.
            Assert.InRange(body.velocity.y, -5f - 9.81f * 2.5f * Time.deltaTime, 20f);
        }
        Assert.Equal(0.5f, Level.P1.transform.position.y, 3);

        CatchWithP1();
        Run(1, "Jump1");
        Assert.Equal(5f, body.velocity.y, 3);
    }

    [Fact]
    public void J4_WalkingIntoTheCoinCatchesItAndItFollowsTheHoldPoint()
    {
        CatchWithP1();
        var coin = Level.Coin;
        Assert.False(coin.GetComponent<Collider2D>().enabled);
        Assert.False(coin.transform.Find("SoundCtrl").GetComponent<Collider2D>().enabled);
        Assert.Equal(0f, Body(coin).gravityScale);
        Assert.Equal("CoinIdle", coin.GetComponent<Animator>().State);
        Run(30, "Horizontal1=1");
        Run(2);
        var pivot = Level.P1.transform.Find("Catcher").Find("CoinPivot").position;
        Assert.Equal(pivot.x, coin.transform.position.x, 4);
        Assert.Equal(pivot.y, coin.transform.position.y, 4);
    }

    [Fact]
    public void J4_BothCatchersReachingTheCoinAtOnceGiveItOneHolder()
    {
        // P1 and P2 start 3 from the coin on each side, so both catchers reach it in one frame;
        // exactly one ends up holding it.
        Run(100, "Horizontal1=1", "Horizontal2=-1");
        Assert.NotEqual(Catcher(Level.P1).HasCoin, Catcher(Level.P2).HasCoin);
    }

    [Fact]
    public void J5_StaminaDrainsWhileCarryingLowersTheHoldPointAndRegenerates()
    {
        CatchWithP1();
        var stamina = Level.P1.GetComponent<StaminaController>();
        float before = stamina.StaminaPercentage;
        Run(50);
        float now = stamina.StaminaPercentage;
        // 50 frames, one second, of carrying drain 0.05, and the Slider shows the same value.
        Assert.Equal(before - 0.05f, now, 4);
        Assert.Equal(now, Level.P1.GetComponent<Slider>().value);
        var upper = Level.P1.transform.Find("Catcher").Find("CoinPivotUpper").position.y;
        // The coin sinks from the upper pivot by 0.6 times the stamina lost, e.g. 0.06 below it at
        // stamina 0.9, and the squat animation's time is that lost fraction.
        Assert.Equal(upper - 0.6f * (1 - now), Level.Coin.transform.position.y, 4);
        Assert.Equal("HubertSquat", Animator(Level.P1).State);
        Assert.Equal(1 - now, Animator(Level.P1).NormalizedTime, 4);

        Run(1, "Throw1");
        Run(50);
        Assert.Equal(now + 0.05f, stamina.StaminaPercentage, 4);
    }

    [Fact]
    public void J6_ReleaseThrowsAlongTheAimAndTheOtherPlayerCatches()
    {
        CatchWithP1();
        var aim = Level.P1.transform.Find("Aim");
        // Held Throw shows the aim at 45 degrees while facing right; letting go hides it and
        // throws the coin at speed 5 along it, about 3.54 in x and in y.
        Run(1, "Throw1");
        Assert.True(aim.gameObject.activeSelf);
        Assert.Equal(45f, aim.eulerAngles.z);
        Run(1);
        Assert.False(aim.gameObject.activeSelf);
        var coin = Level.Coin;
        Assert.Equal("CoinSpinning", coin.GetComponent<Animator>().State);
        Assert.True(coin.GetComponent<Collider2D>().enabled);
        Assert.Equal(1f, Body(coin).gravityScale);
        Assert.Equal(5f * MathF.Cos(MathF.PI / 4), Body(coin).velocity.x, 3);
        Assert.Equal(5f * MathF.Sin(MathF.PI / 4), Body(coin).velocity.y, 3);
        var catcher = Level.P1.transform.Find("Catcher").GetComponent<Collider2D>();
        // P1's catcher stays off for the 49 frames after the release and is back on the 50th, by
        // when P2 has caught the coin.
        Run(49);
        Assert.False(catcher.enabled);
        Run(1);
        Assert.True(catcher.enabled);
        Assert.True(Catcher(Level.P2).HasCoin);
    }

    [Fact]
    public void J6_AimStopsAtEightyAndTwentyAndMirrorsFacingLeft()
    {
        var aim = Level.P1.transform.Find("Aim");
        Run(2, "Horizontal1=-1");
        Run(1, "Throw1");
        Assert.Equal(-45f, aim.eulerAngles.z);
        // 600 frames of up and then 1050 of down run the angle to its limits, 80 and 20 degrees,
        // shown negative while facing left.
        Run(600, "Throw1", "Vertical1=1");
        Assert.Equal(-80f, aim.eulerAngles.z);
        Run(1050, "Throw1", "Vertical1=-1");
        Assert.Equal(-20f, aim.eulerAngles.z);
    }

    [Fact]
    public void J6_AReleaseWithNoCoinThrowsNothing()
    {
        Run(1, "Throw1");
        Run(1);
        Assert.False(Level.P1.transform.Find("Aim").gameObject.activeSelf);
        Assert.True(Level.P1.transform.Find("Catcher").GetComponent<Collider2D>().enabled);
        Assert.Equal(0f, Body(Level.Coin).velocity.x);
    }

    [Fact]
    public void J7_EmptyStaminaEnragesTheOtherPlayerStopsInputAndReloads()
    {
        CatchWithP1();
        var stamina = Level.P1.GetComponent<StaminaController>();
        for (int i = 0; i < 1200 && stamina.StaminaPercentage > 0; i++) Run(1);
        Assert.Equal(new[] { "goRage" }, Animator(Level.P2).Triggers);
        Assert.Empty(Animator(Level.P1).Triggers);
        Run(10, "Horizontal1=-1", "Horizontal2=-1", "Jump2");
        Assert.Equal(0f, Body(Level.P1).velocity.x);
        Assert.Equal(new Vector3(3, 0.5f, 0), Level.P2.transform.position);
        // The reload comes on the 125th frame after the one where stamina ran out, 2.5 seconds;
        // the check before it shows no load one frame earlier.
        Run(114);
        Assert.Equal(_loads, SceneManager.LoadCount);
        Run(1);
        Assert.Equal(_loads + 1, SceneManager.LoadCount);
    }

    [Fact]
    public void J8_TheCoinInTheSlotWins()
    {
        CatchWithP1();
        // Two frames of left input turn P1 toward the slot at x -4.5 before the throw; 40 frames
        // later the win has happened.
        Run(2, "Horizontal1=-1");
        Run(1, "Throw1");
        Run(40);
        Assert.Equal(1, Find("CoinSlot").GetComponent<AudioSource>().Plays);
        Assert.Equal(new[] { "goCelebrate" }, Animator(Level.P1).Triggers);
        Assert.Equal(new[] { "goCelebrate" }, Animator(Level.P2).Triggers);
        Assert.Equal(RigidbodyConstraints2D.FreezeAll, Body(Level.Coin).constraints);
        Assert.Equal("CoinInsert", Level.Coin.GetComponent<Animator>().State);
        Run(125);
        Assert.Equal(_loads + 1, SceneManager.LoadCount);
    }

    [Fact]
    public void J8_APlayerInTheSlotDoesNothing()
    {
        // P1 walks from -3 into the slot at -4.5; the slot ignores players, so nothing plays and
        // no trigger is set.
        Run(100, "Horizontal1=-1");
        Assert.Equal(0, Find("CoinSlot").GetComponent<AudioSource>().Plays);
        Assert.Empty(Animator(Level.P1).Triggers);
    }

    [Fact]
    public void J9_FallingIntoThePitEnragesBothAndReloads()
    {
        // P2 walks right off the ground's end at x 7 into the pit below; both players get goRage,
        // and the level reloads within 125 frames.
        Run(300, "Horizontal2=1");
        Assert.Contains("goRage", Animator(Level.P1).Triggers);
        Assert.Contains("goRage", Animator(Level.P2).Triggers);
        Run(125);
        Assert.Equal(_loads + 1, SceneManager.LoadCount);
    }

    [Fact]
    public void J10_SoundCtrlPlaysOnLandingOnACatcherAndOnAPlayer()
    {
        var sound = Level.Coin.transform.Find("SoundCtrl").GetComponent<AudioSource>();
        Assert.Equal(1, sound.Plays);
        CatchWithP1();
        Assert.Equal(2, sound.Plays);
        Run(1, "Throw1");
        Run(2);
        Assert.Equal(3, sound.Plays);
    }

    [Fact]
    public void J11_AReloadPutsEveryObjectBack()
    {
        CatchWithP1();
        Run(100, "Horizontal1=1", "Horizontal2=1");
        // The restart is asked for between frames; after one frame the load count is up by exactly
        // one, and players, stamina, holder and coin are back as Build makes them.
        LevelLoader.RestartLevel();
        Run(1);
        Assert.Equal(_loads + 1, SceneManager.LoadCount);
        Assert.Equal(-3f, Level.P1.transform.position.x);
        Assert.Equal(3f, Level.P2.transform.position.x);
        Assert.Equal(1f, Level.P1.GetComponent<StaminaController>().StaminaPercentage);
        Assert.False(Catcher(Level.P1).HasCoin);
        Assert.Equal(0f, Level.Coin.transform.position.x);
        Assert.True(Level.Coin.GetComponent<Collider2D>().enabled);
    }

    [Fact]
    public void J12_SelectingAPlayerPrintsItsGroundCheckBox()
    {
        var console = Console.Out;
        var printed = new StringWriter();
        Console.SetOut(printed);
        // Console output is captured around the selection; P1's ground check prints its red box at
        // the player's centre with the 0.9 by 1.2 size that Level gives it.
        Level.Select("P1");
        Console.SetOut(console);
        Assert.Equal("gizmo wire cube RGBA(1.00, 0.00, 0.00, 1.00) center=(-3.00,0.50) size=(0.90,1.20)", printed.ToString().Trim());
    }
}
