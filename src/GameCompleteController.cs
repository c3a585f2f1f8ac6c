/*
 * Its button plays a rewarded video through GameController and then adds the level's coins again
 * as a bonus. OnDialogShow hands the end of the level to ChallengeController.CompleteChallenge.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class GameCompleteController : MonoBehaviour {
    public Button doubleIcons;

    void Start() {
        doubleIcons.onClick.AddListener(() => {
            // The callback adds the level currency again, which doubles the coins; a level without coins gets one.
            Singleton<GameController>.Instance.OnRewardedVideoButtonClick(() => {
                    Debug.Log("GameCompleteController: video ad is started");
                    // The level currency is read inside the callback, so the amount is taken when
                    // the video starts rather than when the button is set up.
                    int addCoins = Singleton<GameLogic.ScoreAndCurrencyController>.Instance.GetLevelCurrency();
                    //add doubling bonus
                    int doubleCoins = addCoins == 0 ? 1 : addCoins;
                    Singleton<GameLogic.ScoreAndCurrencyController>.Instance.AddCurrency(doubleCoins, false);

                    string message = SmartLocalization.LanguageManager.Instance.GetTextValue("game.gamecomplete.doublecoins.messsage");
                    // The {coins} tag is replaced with the amount actually added, so a level with
                    // 0 coins shows 1.
                    Common.ReplaceTag(ref message, "{coins}", doubleCoins.ToString());
                    string caption = SmartLocalization.LanguageManager.Instance.GetTextValue("game.gamecomplete.doublecoins.caption");
                    Singleton<InformationDialogController>.Instance.Show(message, caption, null, null);
            });
        });
    }


    public void OnDialogShow() {
        // Does nothing when no challenge is selected.
        Singleton<ChallengeController>.Instance.CompleteChallenge();
    }
}
