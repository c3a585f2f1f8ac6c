/*
 * Wires game-wide event handlers at startup and offers entry points for starting a level, a full
 * reset and rewarded videos. Start initializes the object pool, then subscribes analytics,
 * leaderboard and ad handlers to the experience, score, level, ad and challenge controllers. The
 * first-run check comes after those subscriptions, so the onFirstTimeStart handler added in Start
 * is already in place when the event fires. levelStartTime is shared by the level-started and
 * level-completed handlers to measure how long each level lasts.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.Assertions;

public class GameController : Singleton<GameController> {

    public enum LogicStates { None, InGame, GameOver}

    float levelStartTime;

    public OnFirstTimeStart onFirstTimeStart;
    public delegate void OnFirstTimeStart();

    // Use this for initialization
    void Start () {
        Singleton<Pool.ObjectsPool>.Instance.InitPool();
        // Each time a rewarded video is shown, an interstitial is shown directly as well.
        Singleton<UnityAdsController>.Instance.onRewardedVideoShow += () => {
            Singleton<AdsController>.Instance.ShowInterstitialBannerDirectly();
        };

        Singleton<GameLogic.ExperienceController<ThisGameExperienceLevel>>.Instance.onValueChanged += (int newExperience, int currentExperience) =>
        {
            // Reports the sum of the two values as total progress.
            int allExperience = newExperience + currentExperience;
            Singleton<GameAnalyticsController>.Instance.SubmitProgress(allExperience);
        };
        Singleton<GameLogic.ScoreAndCurrencyController>.Instance.onLevelEnd += (int scoreOnLevelStart, int levelScore, int currencyOnLevelStart, int levelCurrency) => {
            Singleton<SocialManager>.Instance.ReportScore(levelScore);
            Singleton<VkApiController>.Instance.SubmitScore(levelScore);
        };
        Singleton<GameLogicController>.Instance.onLevelStarted += () => {
            levelStartTime = Time.time;
            if (Singleton<ChallengeController>.Instance.IsChallengeSelected()) {
                Singleton<GameAnalyticsController>.Instance.DesignEvent("game.challenge.selected");
            }
        };
        Singleton<GameLogicController>.Instance.onLevelCompleted += () => {
            float gameCycleLen = Time.time - levelStartTime;
            // Only lengths above zero are reported. levelStartTime starts at 0, so a completion
            // with no earlier start measures time since startup.
            if (gameCycleLen > 0f) {
                Singleton <GameAnalyticsController>.Instance.GameCycleLen(gameCycleLen);
                Debug.Log(string.Format("Game level len {0}",gameCycleLen));
            }
        };
        Singleton<GameLogic.ExperienceController<ThisGameExperienceLevel>>.Instance.onNewProgress += (ThisGameExperienceLevel o, ThisGameExperienceLevel n) => {
            // The event name carries the new level's name, for example new_level_ followed by that
            // name.
            Singleton<GameAnalyticsController>.Instance.DesignEvent(string.Format("new_level_{0}", n.name), 1f);
        };
        Singleton<GameController>.Instance.onFirstTimeStart += () => {
            Singleton<GameAnalyticsController>.Instance.DesignEvent("gameanalytics.onfirstgamerun");
        };
        Singleton<ChallengeController>.Instance.onChallengeCompleted += (int uid, bool win) => {
            string eventName = win ? "game.challenge.win" : "game.challenge.lose";
            Singleton<GameAnalyticsController>.Instance.DesignEvent(eventName, 1f);
        };
        IsFirstGameRun();
    }

    public void StartLevel() {
        Singleton<GameLogicController>.Instance.PrepareNewLevel();
    }

    /// <summary>
    /// Deletes every value stored through NoCheatPrefs, saves, and reloads the current scene.
    /// </summary>
    public void ResetAll() {
        NoCheatPrefs.DeleteAll();
        NoCheatPrefs.Save();
        Application.LoadLevel(Application.loadedLevel);
    }

    public void OnRewardedVideoButtonClick(UnityAdsController.OnRewardedVideoShow onRevardedVideoShow) {
        // When no video is ready, the callback is never called and an information dialog is shown
        // instead.
        if (Singleton<UnityAdsController>.Instance.IsRewardedVideoReady()) {
            Singleton<UnityAdsController>.Instance.ShowRewardedVideo(onRevardedVideoShow);
        } else {
            string message = SmartLocalization.LanguageManager.Instance.GetTextValue("game.rewardedvideo.notavailable.message");
            string caption = SmartLocalization.LanguageManager.Instance.GetTextValue("game.rewardedvideo.notavailable.caption");
            Singleton<InformationDialogController>.Instance.Show(message, caption, null, null);
        }
    }

    void IsFirstGameRun() {
        // The flag is written before the event is raised, so the first-run event fires only while
        // this PlayerPrefs key is unset.
        if (PlayerPrefs.GetInt("gameanalytics.onfirstgamerun", 0) == 0) {
            PlayerPrefs.SetInt("gameanalytics.onfirstgamerun", 1);
            if (onFirstTimeStart != null) {
                onFirstTimeStart();
            }
        }
    }
}
