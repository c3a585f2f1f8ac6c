/*
 * Generates up to five pending challenges from random bot senders, keeps them in a list, and
 * tracks the one the player has selected. UpdateFromServer builds each challenge with a random
 * message, a score target drawn from the current experience step and rewards scaled per 1000
 * points, then raises onNewDescriptionReceived; FakeUpdate calls it one or two times after a
 * delay. SetActiveChallenge stores the chosen challenge and raises onChallengeAccepted.
 * CompleteChallenge compares the level score with that challenge's target, shows a win or lose
 * dialog, raises onChallengeCompleted and removes the challenge through DeleteChallenge. Each
 * delegate is invoked only when something is subscribed to it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.SocialPlatforms;
using UnityEngine.Events;

public class ChallengeController : Singleton<ChallengeController> {

    [Header("Competition type"), Tooltip("Type of chellenge")]
    public ChallengeTypeDescription[] challengeTypes;

    [Header("Bots description")]
    public BotDescription[] botsDescription;

    [System.Serializable]
    public class ChallengeTypeDescription {
        public string name;

        public enum Type {
            Competition
        }
        public Type challengeType;
        public string descriptionLocalizationID;
    }

    [System.Serializable]
    public class UserDescription {
        public string shortName;
        public int id;
        public string name;
        public string surname;
        public Sprite avatar;
    }

    [System.Serializable]
    public class BotDescription:UserDescription { }
    
    /// <summary>
    /// A generated challenge: uid comes from the static messageID counter, and fromID is passed to
    /// GetUser to find the sender.
    /// </summary>
    [System.Serializable]
    public class ChallengeDescription { 
        public int uid;
        public int fromID;
        public string messageText;
        public ChallengeTypeDescription description;
        public int rewardMoney;
        public int rewardExp;
        public int challengeTarget;
    }

    /// <summary>
    /// Scale factor for the money reward: challengeTarget * moneyPerMile / 1000, rounded down to a
    /// multiple of 5.
    /// </summary>
    [Header("Challenge reward for 1000 collected scores"), Tooltip("How many money user will recieve per 1000 of experince")]
    public int moneyPerMile;
    [Tooltip("How many money user will recieve per 1000 of experince")]
    public int experiencePerMile;
    [HideInInspector]
    public List<ChallengeDescription> challengeDescription;

    [Header("Call messages")]
    public string[] callMessagesLocalizationID;
    /// <summary>
    /// Static, so it is shared by all instances. It is incremented before use, so the first
    /// challenge gets uid 1, and uids are not reused after a deletion.
    /// </summary>
    private static int messageID = 0;
    IEnumerator FakeUpdate(float waitTime) {
        yield return new WaitForSeconds(waitTime);
        // Random.Range with int arguments excludes the upper bound, so c is 1 or 2. A call still
        // adds nothing once five challenges are pending.
        int c = UnityEngine.Random.Range(1, 3);
        for (int i = 1; i <= c;i++ ) {
            UpdateFromServer();
        }

    }
    public void StartFakeUpdaete(float time) {
        StartCoroutine(FakeUpdate(time));        
    }
    public void UpdateFromServer() {
        // Caps pending challenges at five; further calls return before messageID is incremented.
        if (challengeDescription.Count >= 5) {
            return;
        }
        messageID++;
        // Picks any bot index from 0 to Length-1.
        BotDescription from = botsDescription[UnityEngine.Random.Range(0, botsDescription.Length)];
        // Only the first configured challenge type is used.
        ChallengeTypeDescription typeDescription = challengeTypes[0];

        ChallengeDescription cds = new ChallengeDescription();
        cds.uid = messageID;
        cds.fromID = from.id;
        string randomMessageID = callMessagesLocalizationID[UnityEngine.Random.Range(0, callMessagesLocalizationID.Length)];
        cds.messageText = SmartLocalization.LanguageManager.Instance.GetTextValue(randomMessageID);
        cds.description = typeDescription;
        int minScore = Singleton<GameLogic.ExperienceController<ThisGameExperienceLevel>>.Instance.GetCurrentProgressStep().minScoreForChallenge;
        int maxScore = Singleton<GameLogic.ExperienceController<ThisGameExperienceLevel>>.Instance.GetCurrentProgressStep().maxScoreForChallenge;
        // Integer division followed by multiplication rounds down to a multiple of 5, so a draw of
        // 1237 becomes 1235. maxScore itself is never drawn, because the int range excludes it.
        cds.challengeTarget = UnityEngine.Random.Range(minScore, maxScore) / 5 * 5;
        // Multiplying before dividing keeps precision. With target 1235 and moneyPerMile 40, this
        // gives 49400 / 1000 = 49, and the next step rounds that down to 45.
        cds.rewardMoney = cds.challengeTarget * moneyPerMile / 1000;
        cds.rewardMoney = (cds.rewardMoney / 5) * 5;
        // A reward that rounds to zero gets a floor of 5 money; experience gets a floor of 50
        // below.
        if (cds.rewardMoney == 0) {
            cds.rewardMoney = 5;
        }
        // With experiencePerMile 100, target 1235 gives 123, which is rounded to 120.
        cds.rewardExp = cds.challengeTarget * experiencePerMile / 1000;
        cds.rewardExp = (cds.rewardExp / 5) * 5;
        if (cds.rewardExp == 0) {
            cds.rewardExp = 50;
        }
        challengeDescription.Add(cds);
        if (onNewDescriptionReceived != null) {
            onNewDescriptionReceived(cds);
        }
    }

    /// <summary>
    /// Ids below 0, ids from 2000 up and ids past the end of the bot array all return null.
    /// Otherwise the id is used directly as an array index, and a bot's own id field is not
    /// consulted. ChallengeItemController.Init treats null as a failed init.
    /// </summary>
    public UserDescription GetUser(int userID) {
        if (userID < 0) {
            return null;
        }
        if (userID >= 2000) {
            Debug.Log("Challenge controller: real users don't implemented yet");
            return null;
        }
        if(userID >= botsDescription.Length) {
            Debug.Log("Challenge controller: bot with given id don't exist");
            return null;
        }
        return botsDescription[userID];
    }

    public delegate void OnNewDescriptionReceived(ChallengeDescription cd);
    public OnNewDescriptionReceived onNewDescriptionReceived;

    public delegate void OnChallengeAccepted(ChallengeDescription currentChallenge);
    public OnChallengeAccepted onChallengeAccepted;

    public delegate void OnChallengeCompleted(int uid, bool isWin);
    public OnChallengeCompleted onChallengeCompleted;

    public delegate void OnChallegetDeleted(int uid);
    public OnChallegetDeleted onChallegeDeleted;

    /// <summary>
    /// The selected challenge; null means none is selected. It is cleared by UnselectChallenge, by
    /// CompleteChallenge, and by DeleteChallenge when the uid matches.
    /// </summary>
    ChallengeDescription currentChallenge = null;

    public void SetActiveChallenge(ChallengeDescription d) {
        currentChallenge = d;
        if (onChallengeAccepted != null) {
            onChallengeAccepted(currentChallenge);
        }
    }
    public bool IsChallengeSelected() {
        return (currentChallenge != null);
    }

    public ChallengeDescription GetCurrentSelectedChallenge() {
        return currentChallenge;
    }
    public void UnselectChallenge() {
        currentChallenge = null;
    }

    public void CompleteChallenge() {
        // Reads the selection through the singleton instance rather than this, and does nothing
        // when no challenge is selected.
        if (Singleton<ChallengeController>.Instance.IsChallengeSelected()) {
            bool winnedChallenge = false;
            int curLevelScore = Singleton<GameLogic.ScoreAndCurrencyController>.Instance.GetLevelScore();
            ChallengeController.ChallengeDescription desc = Singleton<ChallengeController>.Instance.GetCurrentSelectedChallenge();
            // The comparison is strictly greater, so scoring exactly the target counts as a loss.
            if (curLevelScore > desc.challengeTarget) {
                winnedChallenge = true;
                // add money
                string caption = SmartLocalization.LanguageManager.Instance.GetTextValue("game.challenge.win.caption");
                string message = SmartLocalization.LanguageManager.Instance.GetTextValue("game.challenge.win.message");

                // Rewards are granted only in the dialog's callback. desc is captured by the
                // lambda, so it stays available after the challenge is unselected and deleted
                // below.
                Singleton<WinChallengeDialogController>.Instance.Show(message,
                                                                     caption,
                                                                     (object[] objects)=>{
                                                                            Singleton<GameLogic.ScoreAndCurrencyController>.Instance.AddCurrency(desc.rewardMoney, false);
                                                                            Singleton<GameLogic.ExperienceController<ThisGameExperienceLevel>>.Instance.LevelCompleted(desc.rewardExp);
                                                                        },
                                                                        null,
                                                                        null);
            }
            else {
                winnedChallenge = false;
                string caption = SmartLocalization.LanguageManager.Instance.GetTextValue("game.challenge.lose.caption");
                string message = SmartLocalization.LanguageManager.Instance.GetTextValue("game.challenge.lose.message");
                Singleton<InformationDialogController>.Instance.Show(message,
                                                                    caption,
                                                                    null,
                                                                    null);
            }

            // The selection is cleared before the completed event, so handlers see no active
            // challenge.
            Singleton<ChallengeController>.Instance.UnselectChallenge();

            if (onChallengeCompleted != null) {
                onChallengeCompleted(desc.uid, winnedChallenge);
            }
            DeleteChallenge(desc.uid);
        }
    }
    public void DeleteChallenge(int uid) {
        // The deleted event fires before removal, so handlers can still find the challenge in the
        // list. It fires even when no challenge has that uid.
        if (onChallegeDeleted != null) {
            onChallegeDeleted(uid);
        }
        for (int i = 0; i < challengeDescription.Count; i++) {
            if (challengeDescription[i].uid == uid) {
                // Deleting the selected challenge also clears the selection.
                if (currentChallenge != null && currentChallenge.uid == uid) {
                    UnselectChallenge();
                }
                challengeDescription.RemoveAt(i);
                // Stops at the first matching uid.
                break;
            }
        }
    }
}
