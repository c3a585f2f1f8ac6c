/*
 * Checks what persists between levels and scenes. That covers experience and level-ups, coin
 * doubling through video, ad, analytics and leaderboard log lines, the tutorial flag, checks on
 * hand-edited prefs and the reset button. Level plays on the current scene with bombs off and
 * answers right a given number of times. It waits 40 seconds so the game-over panel is up before
 * the score label is read. Results come from prefs under the game. prefix and from exact log
 * lines.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

public class ProgressTests {
    static string Level (int rightAnswers, float coinChance = 0f) {
        TestGame.Play (GameScene.Current, 0f, coinChance);
        for (int i = 0; i < rightAnswers; i++) {
            TestGame.Run ("key " + TestGame.RightKey ());
        }
        TestGame.Run ("wait 40");
        Assert.True (TestGame.Shown ("GameOverPanel"));
        return TestGame.Text ("Score");
    }

    static int Saved (string key) {
        return NoCheatPrefs.GetInt ("game." + key, 0);
    }

    /// <summary>
    /// Counts exact matches, so a repeated report shows up as 2.
    /// </summary>
    static int Count (string line) {
        return Engine.Log.Count (l => l == line);
    }

    static void NoErrors () {
        Assert.DoesNotContain (Engine.Log, l => l.StartsWith ("Error: "));
    }

    /// <summary>
    /// Thirty right answers reach Amateur. The notice appears only after Close, and its analytics
    /// line is logged once. The next level starts at x2, and closing its dialog shows no second
    /// notice.
    /// </summary>
    [Fact]
    public void LevelShowsTheGainAndTheLevelUpNoticeOnceWhenTheDialogCloses () {
        TestGame.New ();
        string score = Level (30);
        Assert.Equal (score, TestGame.Text ("ExperienceGain"));
        Assert.False (TestGame.Shown ("InfoPanel"));
        TestGame.Run ("click Close");
        Assert.Equal ("You reached the level Amateur!", TestGame.Text ("InfoMessage"));
        Assert.Equal (1, Count ("GameAnalytics: design new_level_amateur 1"));
        TestGame.Run ("click InfoOK");
        Level (0);
        Assert.Equal ("0", TestGame.Text ("ExperienceGain"));
        Assert.Equal ("x2", TestGame.Text ("Multiplier"));
        TestGame.Run ("click Close");
        Assert.False (TestGame.Shown ("InfoPanel"));
        NoErrors ();
    }

    /// <summary>
    /// Six right answers with coinChance 1 save some coins, and DoubleCoins adds that many again.
    /// After a level with no coins it adds 1. With videoReady false it shows the no-video message,
    /// and currency stays at 2 * coins + 1.
    /// </summary>
    [Fact]
    public void DoubleCoinsAddsTheStatedCoinsAfterAVideoAndSaysWhenThereIsNone () {
        TestGame.New ();
        Level (6, 1f);
        int coins = Saved ("currency");
        Assert.True (coins > 0);
        TestGame.Run ("click DoubleCoins");
        Assert.Equal ("You got " + coins + " more coins.", TestGame.Text ("InfoMessage"));
        Assert.Equal (2 * coins, Saved ("currency"));
        TestGame.Run ("click InfoOK");
        TestGame.Run ("click Close");
        Level (0);
        TestGame.Run ("click DoubleCoins");
        Assert.Equal ("You got 1 more coins.", TestGame.Text ("InfoMessage"));
        Assert.Equal (2 * coins + 1, Saved ("currency"));
        TestGame.Run ("click InfoOK");
        Advertisement.videoReady = false;
        TestGame.Run ("click DoubleCoins");
        Assert.Equal ("No video is available now, try again later.", TestGame.Text ("InfoMessage"));
        Assert.Equal (2 * coins + 1, Saved ("currency"));
        NoErrors ();
    }

    /// <summary>
    /// Three banner lines appear in the first 12 seconds. The log is cleared before the click, so
    /// only that click's shows are compared: the rewarded video, then the interstitial.
    /// </summary>
    [Fact]
    public void BannersShowInALoopAndARewardedVideoBringsAnInterstitial () {
        TestGame.New ();
        TestGame.Run ("wait 12");
        Assert.Equal (3, Count ("Ads: banner banner"));
        Level (0);
        Engine.Log.Clear ();
        TestGame.Run ("click DoubleCoins");
        Assert.Equal (new[] { "Ads: show rewardedVideo", "Ads: show video" }, Engine.Log.Where (l => l.StartsWith ("Ads: show")));
        NoErrors ();
    }

    /// <summary>
    /// Both switches are saved. After TutorialDone, a rebuilt scene hides the tutorial and shows
    /// Help. After Help reopens it, the next rebuild shows the tutorial again with Help hidden.
    /// </summary>
    [Fact]
    public void TutorialStateIsSwitchedAndKeptAcrossARebuiltScene () {
        TestGame.New ();
        Assert.True (TestGame.Shown ("TutorialPanel"));
        Assert.False (TestGame.Shown ("Help"));
        TestGame.Run ("click TutorialDone");
        TestGame.New (keepPrefs: true);
        Assert.False (TestGame.Shown ("TutorialPanel"));
        TestGame.Run ("click Help");
        Assert.True (TestGame.Shown ("TutorialPanel"));
        TestGame.New (keepPrefs: true);
        Assert.True (TestGame.Shown ("TutorialPanel"));
        Assert.False (TestGame.Shown ("Help"));
    }

    /// <summary>
    /// ResetAll replaces GameScene.Current. Because the log was cleared before the click, the
    /// single first-run line counted comes from the reset.
    /// </summary>
    [Fact]
    public void ResetAllWipesTheFlagsRebuildsTheSceneAndCountsAFirstRunAgain () {
        GameScene old = TestGame.New ();
        TestGame.Run ("click TutorialDone");
        Engine.Log.Clear ();
        TestGame.Run ("click ResetAll");
        Assert.NotSame (old, GameScene.Current);
        Assert.True (TestGame.Shown ("TutorialPanel"));
        Assert.Equal (1, Count ("GameAnalytics: design gameanalytics.onfirstgamerun"));
        NoErrors ();
    }

    /// <summary>
    /// The first-run line is not repeated after a rebuild with kept prefs. game.progress is
    /// reported as 4 after the first level and 5 after the level that follows the rebuild. The
    /// challenge lost with score 0 logs one selected line and one lose line.
    /// </summary>
    [Fact]
    public void AnalyticsReportFirstRunOnceLevelLengthProgressAndChallenges () {
        TestGame.New ();
        Assert.Equal (1, Count ("GameAnalytics: design gameanalytics.onfirstgamerun"));
        Level (3);
        Assert.Equal (1, Count ("GameAnalytics: design game.progress 4"));
        Assert.Single (Engine.Log, l => l.StartsWith ("GameAnalytics: design game.cycle_len "));
        TestGame.Run ("click Close");
        TestGame.Run ("wait 5");
        TestGame.Run ("click MailTab");
        TestGame.Run ("click Accept");
        Level (0);
        Assert.Equal (1, Count ("GameAnalytics: design game.challenge.selected"));
        Assert.Equal (1, Count ("GameAnalytics: design game.challenge.lose 1"));
        TestGame.New (keepPrefs: true);
        Level (1);
        Assert.Equal (0, Count ("GameAnalytics: design gameanalytics.onfirstgamerun"));
        Assert.Equal (1, Count ("GameAnalytics: design game.progress 5"));
        NoErrors ();
    }

    /// <summary>
    /// Each level end reports that level's score, 2 then 1, not a running total.
    /// </summary>
    [Fact]
    public void LevelEndReportsTheLevelScoreToTheLeaderboard () {
        TestGame.New ();
        Level (2);
        TestGame.Run ("click Close");
        Level (1);
        Assert.Equal (new[] { "Social: score 2 to best_score", "Social: score 1 to best_score" }, Engine.Log.Where (l => l.StartsWith ("Social: ")));
        NoErrors ();
    }

    /// <summary>
    /// Gains add up. 99 stays novice, and one more (100 in all) reaches amateur. 299 stays amateur,
    /// 300 reaches expert, and 5300 stays expert. The analytics line is expected exactly when a
    /// step changes the level.
    /// </summary>
    [Fact]
    public void TotalExperienceReachesEachLevelAtItsThreshold () {
        ExperienceController experience = TestGame.New ().experience;
        (int gain, string level)[] steps = { (0, "novice"), (99, "novice"), (1, "amateur"), (199, "amateur"), (1, "expert"), (5000, "expert") };
        foreach ((int gain, string level) in steps) {
            Engine.Log.Clear ();
            string before = experience.GetCurrentProgressStep ().name;
            experience.LevelCompleted (gain);
            Assert.Equal (level, experience.GetCurrentProgressStep ().name);
            Assert.Equal (before != level ? 1 : 0, Count ("GameAnalytics: design new_level_" + level + " 1"));
        }
    }

    [Fact]
    public void HandEditedValuesReadBackAsTheDefault () {
        TestGame.New ();
        Level (2, 1f);
        int coins = Saved ("currency");
        // The score's check entry is renamed and experience is overwritten with 500. Both then
        // read back as 0, while untouched currency keeps its value.
        string json = File.ReadAllText (TestGame.PrefsPath).Replace ("game.score.check", "x");
        File.WriteAllText (TestGame.PrefsPath, Regex.Replace (json, "(game.experience\": )\\d+", "${1}500"));
        // Setting FilePath again before the reads points prefs at the edited file.
        PlayerPrefs.FilePath = TestGame.PrefsPath;
        Assert.Equal (0, Saved ("experience"));
        Assert.Equal (0, Saved ("score"));
        Assert.Equal (coins, Saved ("currency"));
        TestGame.New (keepPrefs: true);
        Level (1);
        // The next level saves score 1 and starts at x1, so the written 500 counts for nothing.
        Assert.Equal (1, Saved ("score"));
        Assert.Equal ("x1", TestGame.Text ("Multiplier"));
    }

    [Fact]
    public void TotalsAreKeptAcrossARebuiltSceneAndWipedByReset () {
        TestGame.New ();
        int score = int.Parse (Level (4, 1f));
        int coins = Saved ("currency");
        TestGame.New (keepPrefs: true);
        Assert.Equal (score, Saved ("score"));
        // Experience is the score plus 10 per coin, so a score of 4 with 1 coin gives 14.
        Assert.Equal (score + 10 * coins, Saved ("experience"));
        score += int.Parse (Level (2));
        Assert.Equal (score, Saved ("score"));
        Assert.Equal (coins, Saved ("currency"));
        // ResetAll zeroes all three totals and the gain label.
        TestGame.Run ("click ResetAll");
        Assert.Equal (0, Saved ("score") + Saved ("currency") + Saved ("experience"));
        Assert.Equal ("0", TestGame.Text ("ExperienceGain"));
    }
}
