/*
 * Plays levels through key and click commands and checks scoring, the timer, the combo multiplier,
 * bomb and coin rounds, bonuses and the saved totals. Answer takes its key from TestGame.RightKey,
 * which reads the current picture, so it must run while a picture is shown. The timer and bonus
 * bars are read as Image fill amounts on paired left and right halves. Bomb and coin chances stay
 * at zero unless a test passes them to Play.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PlayTests {
    static void Answer (bool right) {
        TestGame.Run ("key " + (right ? TestGame.RightKey () : TestGame.WrongKey ()));
    }

    static float Fill (string name) {
        return Engine.Find (name).GetComponent<Image> ().fillAmount;
    }

    /// <summary>
    /// Inverts the timer fill into seconds. A fill of 0.134 reads as 0 and 0.866 as the full
    /// startTime. For example, a fill of 0.82208 with startTime 10 gives (0.82208 - 0.134) / 0.732
    /// * 10 = 9.4. Both halves must match first.
    /// </summary>
    static float TimeLeft (float startTime) {
        Assert.Equal (Fill ("TimerLeft"), Fill ("TimerRight"));
        return (Fill ("TimerLeft") - 0.134f) / 0.732f * startTime;
    }

    /// <summary>
    /// The label must match exactly; both bar fills must match to 3 decimal places.
    /// </summary>
    static void AssertCombo (string multiplier, float fill) {
        Assert.Equal (multiplier, TestGame.Text ("Multiplier"));
        Assert.Equal (fill, Fill ("BonusLeft"), 3);
        Assert.Equal (fill, Fill ("BonusRight"), 3);
    }

    static string Trigger (string name) {
        return Engine.Find (name).GetComponent<Animator> ().lastTrigger;
    }

    static void NoErrors () {
        Assert.DoesNotContain (Engine.Log, l => l.StartsWith ("Error: "));
    }

    [Fact]
    public void StartPlaysALevelUntilTheTimeRunsOut () {
        TestGame.Play (TestGame.New ());
        Answer (true);
        Assert.Equal ("1", TestGame.Text ("Score"));
        Assert.False (TestGame.Shown ("GameOverPanel"));
        TestGame.Run ("wait 12");
        Assert.True (TestGame.Shown ("GameOverPanel"));
        NoErrors ();
    }

    /// <summary>
    /// Right after Play the timer reads 9.4 of 10. A wrong answer takes it to 6.8, 2.6 less, and a
    /// right one then adds 0.4 to reach 7.2. Clicking the button on the picture's side counts as a
    /// right answer, like its key.
    /// </summary>
    [Fact]
    public void LevelScoresRightAnswersTakesTimeForWrongOnesAndSavesTheTotals () {
        TestGame.Play (TestGame.New ());
        Assert.NotEqual (TestGame.Text ("LeftCategory"), TestGame.Text ("RightCategory"));
        Assert.Equal ("0", TestGame.Text ("Score"));
        Assert.Equal (9.4f, TimeLeft (10f), 2);
        Answer (false);
        Assert.Equal ("no", Trigger ("AnswerLight"));
        Assert.Equal (6.8f, TimeLeft (10f), 2);
        TestGame.Run ("click " + (TestGame.RightKey () == "z" ? "LeftButton" : "RightButton"));
        Assert.Equal ("yes", Trigger ("AnswerLight"));
        Assert.Equal ("1", TestGame.Text ("Score"));
        // The floating score text ends with a newline.
        Assert.Equal ("1\n", Engine.Find ("MovingScore(Clone)").GetComponent<Text> ().text);
        Assert.Equal (7.2f, TimeLeft (10f), 2);
        TestGame.Run ("wait 9");
        Assert.True (TestGame.Shown ("GameOverPanel"));
        Assert.Equal ("1", TestGame.Text ("ExperienceGain"));
        Assert.Equal (1, NoCheatPrefs.GetInt ("game.score", 0));
        Assert.Equal (1, NoCheatPrefs.GetInt ("game.experience", 0));
        NoErrors ();
    }

    /// <summary>
    /// The answer that completes a zone is scored at the new multiplier. The six answers score 1,
    /// 1, 2, 2, 2 and 3, which makes 11. The bar stands at 0.25 with x2 after three answers and at
    /// 0.5 with x3 after six.
    /// </summary>
    [Fact]
    public void AnswersInARowClimbTheBonusZones () {
        TestGame.Play (TestGame.New ());
        AssertCombo ("x1", 0f);
        for (int i = 1; i <= 6; i++) {
            Answer (true);
            if (i == 3) {
                AssertCombo ("x2", 0.25f);
            }
        }
        AssertCombo ("x3", 0.5f);
        Assert.Equal ("11", TestGame.Text ("Score"));
        NoErrors ();
    }

    /// <summary>
    /// Ten right answers leave x4 with the bar at 0.75 plus 10/15 of the last quarter. A mistake
    /// drops to x2 with the bar at its zone start of 0.25. One right answer there adds a third of a
    /// quarter. A mistake at x2 goes down to x1 with an empty bar.
    /// </summary>
    [Fact]
    public void MistakeDropsTwoZonesAndRestartsTheRowAtTheZone () {
        TestGame.Play (TestGame.New ());
        for (int i = 0; i < 10; i++) {
            Answer (true);
        }
        AssertCombo ("x4", 0.75f + 0.25f * 10 / 15);
        Answer (false);
        AssertCombo ("x2", 0.25f);
        Answer (true);
        AssertCombo ("x2", 0.25f + 0.25f / 3);
        Answer (false);
        AssertCombo ("x1", 0f);
        Answer (true);
        AssertCombo ("x1", 0.25f / 3);
        NoErrors ();
    }

    /// <summary>
    /// With bombChance 1 a bomb replaces the picture after an answer. Pressing both buttons defuses
    /// it, taking the score from 0 to 5 and the timer to 7.6. The next bomb is left for 4 seconds.
    /// It explodes with one sound and the timer falls to 1, while the score stays 6.
    /// </summary>
    [Fact]
    public void BombIsDefusedByBothButtonsAndExplodesWhenLeft () {
        GameScene s = TestGame.New ();
        TestGame.Play (s, bombChance: 1f);
        Answer (false);
        Assert.True (TestGame.Shown ("Bomb(Clone)"));
        Assert.False (TestGame.Shown ("Picture"));
        TestGame.Run ("click LeftButton");
        TestGame.Run ("click RightButton");
        Assert.Equal ("5", TestGame.Text ("Score"));
        Assert.Equal (7.6f, TimeLeft (10f), 2);
        Assert.True (TestGame.Shown ("Picture"));
        Assert.False (TestGame.Shown ("Bomb(Clone)"));

        Answer (true);
        Assert.True (TestGame.Shown ("Bomb(Clone)"));
        TestGame.Run ("wait 4");
        Assert.Equal ("BombExplode", Trigger ("BombBlast"));
        Assert.Equal (1, s.logic.sounds.bombExplode.playCount);
        Assert.Equal (1f, TimeLeft (10f), 2);
        Assert.Equal ("6", TestGame.Text ("Score"));
        Assert.True (TestGame.Shown ("Picture"));
        Assert.False (TestGame.Shown ("Bomb(Clone)"));
        NoErrors ();
    }

    [Fact]
    public void BombNeedsTheOtherButtonNotTheSameTwiceNorAfterTheLevelEnds () {
        GameScene s = TestGame.New ();
        // Raising timeToReact to 100 keeps the bomb from exploding while keys are pressed.
        s.logic.bombModeSettings.timeToReact = 100f;
        TestGame.Play (s, bombChance: 1f);
        Answer (true);
        // Pressing z twice leaves the bomb up at score 1; the other key then defuses it for 6.
        TestGame.Run ("key z");
        TestGame.Run ("key z");
        Assert.True (TestGame.Shown ("Bomb(Clone)"));
        Assert.Equal ("1", TestGame.Text ("Score"));
        TestGame.Run ("key x");
        Assert.False (TestGame.Shown ("Bomb(Clone)"));
        Assert.Equal ("6", TestGame.Text ("Score"));

        Answer (true);
        TestGame.Run ("click LeftButton");
        // The level ends while a bomb is half pressed. The second button press after game over
        // leaves the score and the saved score at 8.
        TestGame.Run ("wait 12");
        Assert.True (TestGame.Shown ("GameOverPanel"));
        TestGame.Run ("click RightButton");
        Assert.Equal ("8", TestGame.Text ("Score"));
        Assert.Equal (8, NoCheatPrefs.GetInt ("game.score", 0));
        NoErrors ();
    }

    /// <summary>
    /// With coinChance 1 a coin shows after a right answer. The next right answer banks it into
    /// level currency, while a wrong one removes it unpaid. At level end the coin is cleared and 1
    /// is saved. Restarting with Play also clears a shown coin and resets level currency to 0.
    /// </summary>
    [Fact]
    public void CoinIsPickedByARightAnswerLostByAWrongOneAndPooledAtLevelStartAndEnd () {
        GameScene s = TestGame.New ();
        TestGame.Play (s, coinChance: 1f);
        Answer (true);
        Assert.True (TestGame.Shown ("Coin(Clone)"));
        Answer (true);
        Assert.Equal (1, s.score.GetLevelCurrency ());
        Assert.False (TestGame.Shown ("Coin(Clone)"));
        Answer (true);
        Assert.True (TestGame.Shown ("Coin(Clone)"));
        Answer (false);
        Assert.Equal (1, s.score.GetLevelCurrency ());
        Assert.False (TestGame.Shown ("Coin(Clone)"));

        Answer (true);
        Assert.True (TestGame.Shown ("Coin(Clone)"));
        TestGame.Run ("wait 12");
        Assert.True (TestGame.Shown ("GameOverPanel"));
        Assert.False (TestGame.Shown ("Coin(Clone)"));
        Assert.Equal (1, NoCheatPrefs.GetInt ("game.currency", 0));

        TestGame.Run ("click Close");
        TestGame.Play (s, coinChance: 1f);
        Answer (true);
        Assert.True (TestGame.Shown ("Coin(Clone)"));
        TestGame.Run ("click Play");
        Assert.False (TestGame.Shown ("Coin(Clone)"));
        Assert.Equal (0, s.score.GetLevelCurrency ());
        NoErrors ();
    }

    /// <summary>
    /// The bonuses raise the start time to 15, which reads 14.4 right after Play. With the 2.6 loss
    /// seen earlier, going from 14.4 to 13.2 means a right answer now adds 1.4.
    /// </summary>
    [Fact]
    public void BonusesSetTheStartTimeAndTheTimePerRightAnswer () {
        TestGame.New ();
        TestGame.Run ("click BonusAnswerTime");
        TestGame.Run ("click BonusStartTime");
        TestGame.Play (GameScene.Current);
        Assert.Equal (14.4f, TimeLeft (15f), 2);
        Answer (false);
        Answer (true);
        Assert.Equal (13.2f, TimeLeft (15f), 2);
        NoErrors ();
    }

    /// <summary>
    /// A start multiplier of 1 becomes x2 with the bonus. After the level's value is set to 3,
    /// restarting shows x5, so the bonus adds 2 there. The first right answer scores 5.
    /// </summary>
    [Fact]
    public void MultiplierBonusReplacesAStartMultiplierOfOneAndAddsToALargerOne () {
        GameScene s = TestGame.New ();
        TestGame.Run ("click BonusMultiplier");
        TestGame.Play (s);
        Assert.Equal ("x2", TestGame.Text ("Multiplier"));
        s.experience.levels[0].bonusMultiplyer = 3;
        TestGame.Run ("click Play");
        Assert.Equal ("x5", TestGame.Text ("Multiplier"));
        Answer (true);
        Assert.Equal ("5", TestGame.Text ("Score"));
        NoErrors ();
    }

    /// <summary>
    /// With startTime 2, a right answer cannot lift the timer above 2, so the wrong answer leaves
    /// exactly 0 and play goes on. After the second wrong answer the panel is not yet shown. The
    /// following right answer is not scored, and the saved score is 2.
    /// </summary>
    [Fact]
    public void TimeIsCappedAtTheStartTimeAndTheLevelEndsOnlyBelowZero () {
        GameScene s = TestGame.New ();
        s.logic.gameSettings.startTime = 2f;
        s.logic.gameSettings.fadeTime = 0f;
        TestGame.Play (s);
        Answer (true);
        Answer (false);
        Assert.Equal (0f, TimeLeft (2f), 2);
        Answer (true);
        Assert.Equal ("2", TestGame.Text ("Score"));
        Answer (false);
        Assert.False (TestGame.Shown ("GameOverPanel"));
        Answer (true);
        Assert.Equal ("2", TestGame.Text ("Score"));
        Assert.True (TestGame.Shown ("GameOverPanel"));
        TestGame.Run ("wait 2");
        Assert.Equal (2, NoCheatPrefs.GetInt ("game.score", 0));
        NoErrors ();
    }
}
