/*
 * Each test rebuilds the static board (J14 through Program.Main), drives it with Program's
 * simulated touches and Engine's frame-stepped time, then reads positions, velocities, score
 * texts, renderer colours, animator states and printed sounds back from the scene. NewGame sets
 * the tutorial flag before the first frame; the tests that leave it unset (J2, J12) watch the
 * tutorial run. Pocket and ShootPastTheCoins are combined: a callback passed to ShootPastTheCoins
 * runs after the drag is released but before the six-second wait, so coins are pocketed while the
 * shot is still in play.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The engine's state is static: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// One test a job of ../shared/jobs.md, played on the example's board through the scripts.
public class JobTests
{
    /// <summary>
    /// Where player 1's pocketed coins come to rest; player 2's spot is the mirror image, (-2,
    /// 4.33), as J8 checks. Both are compared within 0.25 because the coin is still settling.
    /// </summary>
    private static readonly Vector3 BottomScoreSpot = new Vector3(-2f, -4.33f, 0f);

    // The board with a player who has seen the tutorial, after its first frame.
    private static void NewGame()
    {
        Board.Build();
        // Set between Build and the first frame so it is already in place when the scripts run
        // their first frame.
        PlayerPrefs.SetInt("isTutorialShown", 1);
        Engine.Frame();
    }

    private static T Find<T>(string name)
    {
        return GameObject.Find(name).GetComponent<T>();
    }

    private static string Score(string player)
    {
        return Find<Text>(player).text;
    }

    private static bool FirstPlayer => Find<StrickerScript>("striker").isFirstPlayer;

    private static Vector3 Striker => GameObject.Find("striker").transform.position;

    private static Transform[] Coins(string name = null)
    {
        // A null name keeps every child of the coin set; otherwise only children with exactly that
        // name.
        return GameObject.Find("coin set(Clone)").transform.Cast<Transform>().Where(c => name == null || c.name == name).ToArray();
    }

    // Drives the coins' bodies, turned as collisions leave them, into Corner1 and runs the frame that pockets them.
    private static void Pocket(params Transform[] coins)
    {
        foreach (Transform coin in coins)
        {
            coin.position = new Vector3(2.1f, 2.1f, 0f);
            coin.eulerAngles = new Vector3(0f, 0f, 120f);
            coin.GetComponent<Rigidbody2D>().velocity = new Vector2(2f, 2f);
        }
        // One frame is enough to score the coins, so callers can assert the new score right after
        // Pocket returns.
        Engine.Frame();
    }

    // A gentle shot up and right that touches no coin, then the time for the striker to go to the next player.
    private static void ShootPastTheCoins(Action duringTheShot = null)
    {
        // Player 1's striker rests at y -1.77 and player 2's at 1.77. For player 1 the release
        // point is (-0.9, -2.57), so the shot runs toward (0.9, 0.8), up and right; Math.Sign
        // mirrors the pull for player 2, giving (0.9, -0.8).
        float y = FirstPlayer ? -1.77f : 1.77f;
        Program.Drag(0f, y, -0.9f, y + Math.Sign(y) * 0.8f);
        duringTheShot?.Invoke();
        // The callback has already run by now, so anything it pockets counts toward this shot
        // before the turn is decided.
        Engine.Run(6f);
    }

    // What the scripts and the stand-in's speaker print while playing.
    private static string Printed(Action play)
    {
        var output = new StringWriter();
        TextWriter before = Console.Out;
        Console.SetOut(output);
        try
        {
            play();
        }
        finally
        {
            // Restored in finally, so a failing assertion inside play does not leave later tests
            // writing into this buffer.
            Console.SetOut(before);
        }
        return output.ToString();
    }

    private static void Near(Vector3 expected, Vector3 actual, float within = 1e-3f)
    {
        // Compares by straight-line distance, so the tolerance bounds the whole offset, not each
        // axis separately.
        Assert.True(Vector3.Distance(expected, actual) < within, $"expected {expected}, was {actual}");
    }

    [Fact]
    public void J1_StartingAGameLaysOutTheCoinsAndZeroScores()
    {
        Board.Build();
        // The flag is not set, but one frame comes well before the tutorial hand, which J2 shows
        // appearing only after 0.9 s.
        Engine.Frame();

        // 19 is the red queen plus nine white and nine black coins.
        Assert.Equal(19, Coins().Length);
        Assert.Single(Coins("red_coin"));
        Assert.Equal(9, Coins("white_coin").Length);
        Assert.Equal(9, Coins("black_coin").Length);
        Assert.Equal("Score : 0", Score("Player 1"));
        Assert.Equal("Score : 0", Score("Player 2"));
        Assert.False(Find<GameManager>("GameManager").AnyCoinMoving());
    }

    [Fact]
    public void J2_TheFirstRunTutorialSlidesTheStrikerThenRemembersItWasShown()
    {
        Board.Build();
        // The hand is still absent at 0.9 s and present by 1.1 s, which pins its arrival between
        // the two.
        Engine.Run(0.9f);
        Assert.Null(GameObject.Find("hand(Clone)"));

        Engine.Run(0.2f);
        Transform hand = GameObject.Find("hand(Clone)").transform;
        var scales = new HashSet<float>();
        float right = 0f, left = 0f;
        // The 600-frame cap makes a hand that never leaves fail the test instead of looping
        // forever.
        for (int i = 0; i < 600 && GameObject.Find("hand(Clone)") != null; i++)
        {
            Engine.Frame();
            scales.Add(hand.localScale.x);
            right = Math.Max(right, Striker.x);
            left = Math.Min(left, Striker.x);
        }

        // More than ten distinct x scales show that the hand pulses rather than jumping between
        // two sizes.
        Assert.True(scales.Count > 10, "the hand pulses");
        Assert.True(right > 1.4f && left < -1.4f, $"the striker slid from {left} to {right}");
        Assert.Null(GameObject.Find("hand(Clone)"));
        Assert.Equal(1, PlayerPrefs.GetInt("isTutorialShown", 0));
    }

    [Fact]
    public void J3_TheBottomHolderGlidesTheStrikerToTheTouchAndStopsAtTheBound()
    {
        NewGame();
        Transform knob = GameObject.Find("StrickerHlderDown").transform;

        // y -3.1 lies on the bottom holder. After 0.1 s the striker is only part of the way to x
        // 1, and after a further 0.5 s it has arrived.
        Program.Touch(1f, -3.1f);
        Engine.Run(0.1f);
        Assert.InRange(Striker.x, 0.1f, 0.9f);

        Engine.Run(0.5f);
        Assert.Equal(1f, knob.position.x, 4);
        Assert.Equal(1f, Striker.x, 4);

        // A touch at 1.55, past the bound, leaves both knob and striker clamped at 1.44.
        Program.Touch(1.55f, -3.1f);
        Engine.Run(1f);
        Assert.Equal(1.44f, knob.position.x, 4);
        Assert.Equal(1.44f, Striker.x, 4);
    }

    [Fact]
    public void J4_TheTopHolderMovesTheStrikerToTheTouchForPlayerTwo()
    {
        NewGame();
        ShootPastTheCoins();
        Assert.False(FirstPlayer);

        // No time is run before the assert: the top holder places the striker at once, unlike the
        // bottom one, which glides.
        Program.Touch(0.8f, 3.1f);
        Assert.Equal(0.8f, Striker.x, 4);

        // Dragging to 1.6 is clamped at 1.44, and the striker keeps its row at y 1.77.
        Program.Drag(0.8f, 3.1f, 1.6f, 3.1f);
        Assert.Equal(1.44f, Striker.x, 4);
        Assert.Equal(1.77f, Striker.y, 4);
    }

    [Fact]
    public void J5_AimingShowsWhiteDotsBehindTheStrikerAndRedInFront()
    {
        NewGame();
        Renderer[] dots = GameObject.Find("Dots").transform.Cast<Transform>().Select(d => d.GetComponent<Renderer>()).ToArray();

        Program.TouchFrame(0f, -1.77f, TouchPhase.Began);
        // (0.3, -2.6) lies below the striker, behind the shot, so the dots are white; dots[5] sits
        // higher than dots[1] because the line runs forward, away from the finger.
        Program.TouchFrame(0.3f, -2.6f, TouchPhase.Moved);
        Assert.All(dots, d => Assert.True(d.enabled));
        Assert.All(dots, d => Assert.Equal(new Color(1, 1, 1, 1), d.material.GetColor("_Color")));
        Assert.True(dots[5].transform.position.y > dots[1].transform.position.y, "the dots run up the shot line");
        Assert.False(Find<Renderer>("target").enabled);

        // Moving the finger to (0.3, -1), in front of the striker, turns every dot red.
        Program.TouchFrame(0.3f, -1f, TouchPhase.Moved);
        Assert.All(dots, d => Assert.Equal(new Color(1, 0, 0, 1), d.material.GetColor("_Color")));
    }

    [Theory]
    [InlineData(0.2f, -2.77f, true)]
    [InlineData(0.3f, -2.1f, false)]
    [InlineData(0f, -1f, false)]
    public void J6_ReleasingBehindTheStrikerOutsideTheDeadZoneShoots(float x, float y, bool shoots)
    {
        NewGame();

        Program.TouchFrame(0f, -1.77f, TouchPhase.Began);
        Program.TouchFrame(x, y, TouchPhase.Moved);
        Program.TouchFrame(x, y, TouchPhase.Ended);
        Engine.LiftTouch();

        Vector2 velocity = Find<Rigidbody2D>("striker").velocity;
        // The velocity is (striker - release) * 96 * 2 * fixedDeltaTime. For the first case that
        // is (-0.2, 1.0) * 192 * dt. The second case, 0.45 units behind, falls inside the dead
        // zone and the first, 1.02 units away, does not; the third is in front and never shoots.
        Vector2 expected = shoots ? new Vector2(0f - x, -1.77f - y) * 96f * 2f * Time.fixedDeltaTime : Vector2.zero;
        Assert.True((velocity - expected).magnitude < 1e-2f, $"velocity {velocity}, expected {expected}");
        Assert.All(GameObject.Find("Dots").transform.Cast<Transform>(), d => Assert.False(d.GetComponent<Renderer>().enabled));
        Assert.False(Find<StrickerScript>("striker").aiming);
        // The target comes back only when the release did not shoot.
        Assert.Equal(!shoots, Find<Renderer>("target").enabled);
    }

    [Theory]
    [InlineData(false, 0f)]
    [InlineData(true, 0f)]
    [InlineData(false, 150f)]
    public void J7_TheTurnPassesAfterAShotThatPocketsNothing(bool pocketsACoin, float turnedByTheShot)
    {
        NewGame();

        ShootPastTheCoins(() =>
        {
            // In the third case the striker is left turned 150 degrees about z, and it must still
            // return exactly to the next player's spot.
            GameObject.Find("striker").transform.eulerAngles = new Vector3(0f, 0f, turnedByTheShot);
            if (pocketsACoin) Pocket(Coins("white_coin")[0]);
        });

        // A pocketed coin keeps the turn with player 1, who is back at y -1.77; otherwise player 2
        // takes over at 1.77. The alpha check requires the striker to be fully opaque again.
        Assert.Equal(pocketsACoin, FirstPlayer);
        Near(new Vector3(0f, pocketsACoin ? -1.77f : 1.77f, 0f), Striker);
        Assert.Equal(1f, Find<Renderer>("striker").material.GetColor("_Color").a);
    }

    [Fact]
    public void J8_APocketedCoinScoresForThePlayerAndGoesToTheirScoreSpot()
    {
        NewGame();
        Transform white = Coins("white_coin")[0], black = Coins("black_coin")[0], second = Coins("white_coin")[1];
        string sounds = null;

        ShootPastTheCoins(() =>
        {
            // Right after pocketing, the white coin sits in the corner hole at (2.33, 2.33) and
            // has scored 10. The black coin then adds 20, giving 30.
            sounds = Printed(() => Pocket(white));
            Assert.Equal("Score : 10", Score("Player 1"));
            Near(new Vector3(2.33f, 2.33f, 0f), white.position);
            Pocket(black);
        });

        Assert.Contains("sound: hole", sounds);
        Assert.Equal("Score : 30", Score("Player 1"));
        Near(BottomScoreSpot, white.position, 0.25f);

        // The first shot pockets nothing and passes the turn to player 2, so the second coin
        // scores for player 2 and goes to the top score spot.
        ShootPastTheCoins();
        ShootPastTheCoins(() => Pocket(second));
        Assert.Equal("Score : 10", Score("Player 2"));
        Near(new Vector3(-2f, 4.33f, 0f), second.position);
    }

    [Fact]
    public void J8_CoinsSoundOnTheBorderAndTheStriker()
    {
        NewGame();
        Transform coin = Coins("white_coin")[0];

        // Sent left at 6 units per second, the coin reaches the border within a second and prints
        // "sound: edge".
        coin.GetComponent<Rigidbody2D>().velocity = new Vector2(-6f, 0f);
        Assert.Contains("sound: edge", Printed(() => Engine.Run(1f)));

        // Placed just above player 1's striker at (0, -1.77) and moving down, the coin hits it and
        // prints "sound: coin".
        coin.position = new Vector3(0f, -1.4f, 0f);
        coin.GetComponent<Rigidbody2D>().velocity = new Vector2(0f, -2f);
        Assert.Contains("sound: coin", Printed(() => Engine.Run(0.5f)));
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void J9_APocketedQueenScoresOnlyWhenCoveredByTheNextShot(bool covered)
    {
        NewGame();
        Transform queen = Coins("red_coin")[0];

        // A pocketed queen keeps the turn and is parked at (0, -3) until the next shot decides
        // whether it is covered.
        ShootPastTheCoins(() => Pocket(queen));
        Assert.True(FirstPlayer);
        Near(new Vector3(0f, -3f, 0f), queen.position);

        ShootPastTheCoins(() => { if (covered) Pocket(Coins("white_coin")[0]); });
        Engine.Run(2f);

        // Covered, the queen adds 50 to the white coin's 10, making 60, and goes to the score
        // spot; uncovered, it returns to the centre and nothing is scored.
        Assert.Equal(covered ? "Score : 60" : "Score : 0", Score("Player 1"));
        Near(covered ? BottomScoreSpot : Vector3.zero, queen.position, 0.25f);
    }

    [Fact]
    public void J9_AReturnedQueenIsNoLongerCountedAsPocketed()
    {
        NewGame();
        Transform queen = Coins("red_coin")[0];
        ShootPastTheCoins(() => Pocket(queen));
        ShootPastTheCoins();
        Engine.Run(2f);
        Near(Vector3.zero, queen.position);

        // With the returned queen still on the board, pocketing all 18 other coins must not end
        // the game: the coin set stays and the panel is never animated.
        Pocket(Coins().Where(c => c != queen).ToArray());
        Engine.Run(1f);

        Assert.NotNull(GameObject.Find("coin set(Clone)"));
        Assert.Null(Find<Animator>("Game Over Panel").lastPlayed);
    }

    [Fact]
    public void J10_TheStrikerInAHoleCostsTenAndPassesTheTurn()
    {
        NewGame();

        string sounds = Printed(() =>
        {
            // The pull gives a shot toward (-1.235, 2.17), up and left into the top-left hole at
            // (-2.33, 2.33). The loop stops as soon as the score changes, within 150 frames.
            Program.Drag(0f, -1.77f, 1.235f, -3.94f);
            for (int i = 0; i < 150 && Score("Player 1") == "Score : 0"; i++)
            {
                Engine.Frame();
            }
        });

        Assert.Equal("Score : -10", Score("Player 1"));
        Assert.Contains("sound: foul", sounds);
        Near(new Vector3(-2.33f, 2.33f, 0f), Striker);

        // Three seconds later the foul has passed the turn, and the striker waits on player 2's
        // spot.
        Engine.Run(3f);
        Assert.False(FirstPlayer);
        Near(new Vector3(0f, 1.77f, 0f), Striker);
    }

    [Fact]
    public void J11_TheTargetTurnsAndPulsesAtTheStrikerAndHidesWhileAiming()
    {
        NewGame();
        Transform target = GameObject.Find("target").transform;
        float angle = target.eulerAngles.z, scale = target.localScale.x;

        Engine.Run(0.5f);
        // Half a second turns the target by -60 degrees, which is 120 degrees a second clockwise,
        // checked to two decimals.
        Assert.Equal(angle - 60f, target.eulerAngles.z, 2);
        Assert.NotEqual(scale, target.localScale.x);
        Near(Striker, target.position);
        Assert.True(target.GetComponent<Renderer>().enabled);

        Program.TouchFrame(0f, -1.77f, TouchPhase.Began);
        Assert.False(target.GetComponent<Renderer>().enabled);
    }

    [Fact]
    public void J12_J13_PocketingEveryCoinEndsTheGameAndPlayStartsANewOne()
    {
        Board.Build();
        // Ten seconds with the flag unset let the whole tutorial run and record that it was shown.
        Engine.Run(10f);
        Assert.Equal(1, PlayerPrefs.GetInt("isTutorialShown", 0));

        // Pocketing all 19 coins in one frame fades the game-over panel in and removes the coin
        // set.
        Pocket(Coins());
        Assert.Equal("FadeIn", Find<Animator>("Game Over Panel").lastPlayed);
        Assert.Null(GameObject.Find("coin set(Clone)"));

        Find<GameManager>("GameManager").PlayButtonPressed();
        Assert.Equal("FadeOut", Find<Animator>("Game Over Panel").lastPlayed);
        // The new coin set is still absent at 0.9 s and present by 2.9 s. The tutorial does not
        // repeat, and the scores are reset.
        Engine.Run(0.9f);
        Assert.Null(GameObject.Find("coin set(Clone)"));
        Engine.Run(2f);
        Assert.Equal(19, Coins().Length);
        Assert.Null(GameObject.Find("hand(Clone)"));
        Assert.Equal("Score : 0", Score("Player 1"));

        // After the restart the turn still passes on an empty shot, and the queen sits at the
        // centre unscored.
        ShootPastTheCoins();
        Assert.False(FirstPlayer);
        ShootPastTheCoins();
        Engine.Run(2f);
        Near(Vector3.zero, Coins("red_coin")[0].position);
        Assert.Equal("Score : 0", Score("Player 1"));
    }

    [Fact]
    public void J14_ExitEndsTheStartsLoop()
    {
        // "exit" sets quitRequested, so the loop stops before "wait 5"; Time.time staying under 1
        // s shows the wait never ran.
        Console.SetIn(new StringReader("exit\nwait 5\n"));
        Printed(Program.Main);

        Assert.True(Engine.quitRequested);
        Assert.True(Time.time < 1f);
    }
}
