/*
 * Drives the challenge mail flow through the harness's text commands. Challenges arrive with
 * server updates and fill the mail list and counter. They can be accepted into the setup screen
 * and the level, or deleted after a confirmation, and they pay out only when the level score beats
 * the target. Each test builds a new scene and pushes updates with Arrive. It then reads UI text,
 * shown flags, saved prefs and the engine log.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ChallengeTests {
    /// <summary>
    /// Each pass sends one update through the Managers object. The returned description is the last
    /// in the list, so with count 2 it is the second arrival. Last throws if nothing has arrived.
    /// </summary>
    static ChallengeController.ChallengeDescription Arrive (GameScene g, int count = 1) {
        for (int i = 0; i < count; i++) {
            TestGame.Run ("send Managers UpdateFromServer");
        }
        return g.challenges.challengeDescription.Last ();
    }

    static int Items () {
        return Engine.Find ("MailList").transform.childCount;
    }

    static string Sprite (string name) {
        return Engine.Find (name).GetComponent<Image> ().sprite.texture.name;
    }

    /// <summary>
    /// Needs at least one pending challenge, since it accepts the first item and edits element 0.
    /// The target is set after Accept but before Play. The one right answer then scores 1, so a
    /// target of 0 wins and a target of 1 ties.
    /// </summary>
    static void PlayOut (GameScene g, int target) {
        TestGame.Run ("click MailTab");
        TestGame.Run ("click Accept");
        g.challenges.challengeDescription[0].challengeTarget = target;
        TestGame.Play (g);
        TestGame.Run ("key " + TestGame.RightKey ());
        TestGame.Run ("wait 12");
        Assert.True (TestGame.Shown ("GameOverPanel"));
        Assert.Equal ("0", TestGame.Text ("MailCount"));
        Assert.Equal (0, Items ());
        Assert.Empty (g.challenges.challengeDescription);
    }

    static void NoErrors () {
        // Any log line with the error prefix fails the test, so silent failures are caught too.
        Assert.DoesNotContain (Engine.Log, l => l.StartsWith ("Error: "));
    }

    /// <summary>
    /// Right after Close the counter still reads 0. The 3-second wait lets one or two challenges
    /// arrive, and the test accepts that count as a range.
    /// </summary>
    [Fact]
    public void ChallengesArriveInTheMailListAfterTheGameOverDialogCloses () {
        GameScene g = TestGame.New ();
        TestGame.Play (g);
        TestGame.Run ("wait 12");
        TestGame.Run ("click Close");
        Assert.Equal ("0", TestGame.Text ("MailCount"));
        TestGame.Run ("wait 3");
        int count = g.challenges.challengeDescription.Count;
        Assert.InRange (count, 1, 2);
        Assert.Equal (count.ToString (), TestGame.Text ("MailCount"));
        Assert.Equal ("Glow", Engine.Find ("MailTab").GetComponent<Animator> ().lastTrigger);
        TestGame.Run ("click MailTab");
        Assert.Equal (count, Items ());
        ChallengeController.ChallengeDescription c = g.challenges.challengeDescription[0];
        // botsDescription is indexed directly by fromID here.
        ChallengeController.UserDescription bot = g.challenges.botsDescription[c.fromID];
        Assert.Equal (bot.name + " " + bot.surname, TestGame.Text ("From"));
        // The texture name is "bot_" plus the lower-cased first name, so a bot named Name gives
        // bot_name.
        Assert.Equal ("bot_" + bot.name.ToLower (), Sprite ("Avatar"));
        Assert.Equal (c.rewardMoney + "#", TestGame.Text ("RewardMoney"));
        Assert.Equal (c.rewardExp + "*", TestGame.Text ("RewardExperience"));
        Assert.Equal ("Score more than the target", TestGame.Text ("Mission"));
        Assert.Equal (c.challengeTarget.ToString (), TestGame.Text ("Target"));
        Assert.Equal (c.messageText, TestGame.Text ("Message"));
        Assert.NotEmpty (c.messageText);
        NoErrors ();
    }

    [Fact]
    public void AcceptSelectsTheChallengeForTheSetupScreenAndTheNextLevel () {
        GameScene g = TestGame.New ();
        // Seeding Random with 1 makes the two arrivals come from different senders, which the
        // NotEqual check relies on. "click Accept 2" picks the second item.
        UnityEngine.Random.InitState (1);
        int other = Arrive (g).fromID;
        ChallengeController.ChallengeDescription c = Arrive (g);
        Assert.NotEqual (other, c.fromID);
        ChallengeController.UserDescription bot = g.challenges.botsDescription[c.fromID];
        TestGame.Run ("click MailTab");
        Assert.False (TestGame.Shown ("SetupChallenge"));
        TestGame.Run ("click Accept 2");
        Assert.True (TestGame.Shown ("PlayPanel"));
        Assert.False (TestGame.Shown ("MailPanel"));
        Assert.False (TestGame.Shown ("SetupNormal"));
        Assert.Equal (bot.name + " " + bot.surname, TestGame.Text ("SetupFrom"));
        Assert.Equal ("bot_" + bot.name.ToLower (), Sprite ("SetupAvatar"));
        Assert.Equal (c.challengeTarget.ToString (), TestGame.Text ("SetupTarget"));
        Assert.Equal (c.rewardMoney.ToString (), TestGame.Text ("SetupRewardMoney"));
        Assert.Equal (c.rewardExp.ToString (), TestGame.Text ("SetupRewardExperience"));
        // ChallengeBlock appears only once the level starts.
        Assert.False (TestGame.Shown ("ChallengeBlock"));
        TestGame.Play (g);
        Assert.Equal (bot.name + " " + bot.surname, TestGame.Text ("ChallengeFrom"));
        Assert.Equal ("bot_" + bot.name.ToLower (), Sprite ("ChallengeAvatar"));
        Assert.Equal (c.challengeTarget.ToString (), TestGame.Text ("ChallengeTarget"));
        Assert.True (TestGame.Shown ("ChallengeBlock"));
        NoErrors ();
    }

    /// <summary>
    /// Target 0 is beaten, so the reward waits for WinOK. Experience ends at 1 plus rewardExp
    /// because the level's own score of 1 is saved as experience too.
    /// </summary>
    [Fact]
    public void AWinOpensTheWinDialogWhoseOkGrantsTheReward () {
        GameScene g = TestGame.New ();
        ChallengeController.ChallengeDescription c = Arrive (g);
        PlayOut (g, 0);
        Assert.True (TestGame.Shown ("WinPanel"));
        Assert.False (TestGame.Shown ("InfoPanel"));
        Assert.Equal (0, NoCheatPrefs.GetInt ("game.currency", 0));
        TestGame.Run ("click WinOK");
        Assert.False (TestGame.Shown ("WinPanel"));
        Assert.Equal (c.rewardMoney, NoCheatPrefs.GetInt ("game.currency", 0));
        Assert.Equal (1 + c.rewardExp, NoCheatPrefs.GetInt ("game.experience", 0));
        NoErrors ();
    }

    /// <summary>
    /// Delete removes the first item, so after Yes only the second arrival's uid remains. No leaves
    /// both items.
    /// </summary>
    [Fact]
    public void DeleteRemovesTheChallengeOnlyAfterYes () {
        GameScene g = TestGame.New ();
        int kept = Arrive (g, 2).uid;
        TestGame.Run ("click MailTab");
        TestGame.Run ("click Delete");
        Assert.True (TestGame.Shown ("ConfirmPanel"));
        TestGame.Run ("click ConfirmNo");
        Assert.Equal ("2", TestGame.Text ("MailCount"));
        Assert.Equal (2, Items ());
        TestGame.Run ("click Delete");
        TestGame.Run ("click ConfirmYes");
        Assert.Equal ("1", TestGame.Text ("MailCount"));
        Assert.Equal (1, Items ());
        Assert.Equal (kept, g.challenges.challengeDescription.Single ().uid);
        NoErrors ();
    }

    /// <summary>
    /// "More than" is strict, so score 1 against target 1 loses. Only the level's experience of 1
    /// is saved.
    /// </summary>
    [Fact]
    public void AScoreEqualToTheTargetLoses () {
        GameScene g = TestGame.New ();
        Arrive (g);
        PlayOut (g, 1);
        Assert.Equal ("1", TestGame.Text ("Score"));
        Assert.True (TestGame.Shown ("InfoPanel"));
        Assert.False (TestGame.Shown ("WinPanel"));
        TestGame.Run ("click InfoOK");
        Assert.Equal (0, NoCheatPrefs.GetInt ("game.currency", 0));
        Assert.Equal (1, NoCheatPrefs.GetInt ("game.experience", 0));
        NoErrors ();
    }

    /// <summary>
    /// The sixth update leaves the count at 5 in data, counter and list alike.
    /// </summary>
    [Fact]
    public void AtMostFiveChallengesArePending () {
        GameScene g = TestGame.New ();
        Arrive (g, 6);
        Assert.Equal (5, g.challenges.challengeDescription.Count);
        Assert.Equal ("5", TestGame.Text ("MailCount"));
        Assert.Equal (5, Items ());
        NoErrors ();
    }

    [Fact]
    public void RewardsRoundDownToFivesWithFloorsOfFiveCoinsAndFiftyExperience () {
        // Each row holds the min score, money per mile and experience per mile, then the expected
        // target, money and experience. In row one, 1237 rounds down to 1235. Row two shows the
        // floors of 5 coins and 50 experience.
        foreach (int[] t in new[] { new[] { 1237, 40, 30, 1235, 45, 35 }, new[] { 10, 400, 400, 10, 5, 50 } }) {
            GameScene g = TestGame.New ();
            // Max is min plus one, which narrows the target range so the rounded result is fixed.
            g.experience.levels[0].minScoreForChallenge = t[0];
            g.experience.levels[0].maxScoreForChallenge = t[0] + 1;
            g.challenges.moneyPerMile = t[1];
            g.challenges.experiencePerMile = t[2];
            Arrive (g);
            TestGame.Run ("click MailTab");
            Assert.Equal (t[3].ToString (), TestGame.Text ("Target"));
            Assert.Equal (t[4] + "#", TestGame.Text ("RewardMoney"));
            Assert.Equal (t[5] + "*", TestGame.Text ("RewardExperience"));
        }
    }

    [Fact]
    public void AnUnknownSenderLeavesTheItemOutOfTheList () {
        // Each id is the only entry in botsDescription. In every case the challenge stays out of
        // the list and counter, with no error logged.
        foreach (int id in new[] { -1, 4, 2000 }) {
            GameScene g = TestGame.New ();
            g.challenges.botsDescription = new[] { new ChallengeController.BotDescription { id = id, name = "Ghost" } };
            Arrive (g);
            Assert.Equal ("0", TestGame.Text ("MailCount"));
            Assert.Equal (0, Items ());
            NoErrors ();
        }
    }
}
