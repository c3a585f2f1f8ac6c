/*
 * Shows the challenge view of the game setup screen. UpdateState runs once at Start and again each
 * time the toggle turns on. It swaps the two object groups according to whether
 * ChallengeController has a selection and, if so, fills in the sender's name, avatar, target and
 * rewards.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class GameSetupController : Singleton<GameSetupController> {
    public Toggle showGameSetupToggleButton;

    /// <summary>
    /// Challenge fine setup
    /// </summary>
    [Header ("Challenge setup")]
    public Text creditentials;
    public Image avatar;
    public Text target;
    public Text rewardMoney;
    public Text rewardExperience;
    public GameObject[] hideWhenChallengeSelected;
    public GameObject[] showWhenChallengeSelected;

    #region Coregraphy
    void Start () {
        // Only switching the toggle on triggers a refresh, so a selection changed in the meantime
        // appears the next time it turns on.
        showGameSetupToggleButton.onValueChanged.AddListener ((bool newValue) => {
            if (newValue) {
                UpdateState ();
            }
        });
        UpdateState ();
    }
    #endregion

    public void UpdateState () {
        bool isChallengeSelected = Singleton<ChallengeController>.Instance.IsChallengeSelected ();

        Common.ControlGameObjectsGroup (ref hideWhenChallengeSelected, !isChallengeSelected);
        Common.ControlGameObjectsGroup (ref showWhenChallengeSelected, isChallengeSelected);
        // The labels are written only when a challenge is selected; otherwise they keep their
        // previous text.
        if (isChallengeSelected) {
            ChallengeController.ChallengeDescription challenge = Singleton<ChallengeController>.Instance.GetCurrentSelectedChallenge ();
            ChallengeController.UserDescription from = Singleton<ChallengeController>.Instance.GetUser (challenge.fromID);
            creditentials.text = string.Format ("{0} {1}", from.name, from.surname);
            avatar.sprite = from.avatar;
            target.text = challenge.challengeTarget.ToString ();
            rewardMoney.text = challenge.rewardMoney.ToString ();
            rewardExperience.text = challenge.rewardExp.ToString ();
        }
    }
}
