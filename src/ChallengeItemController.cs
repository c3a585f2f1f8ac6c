/*
 * Fills one challenge list item from a ChallengeDescription and wires its two buttons. Init looks
 * up the sender through ChallengeController.GetUser and returns false, before any text is set,
 * when no sender exists. Start adds listeners to both buttons: the play button selects the stored
 * challenge and notifies MailController, and the delete button asks for confirmation before
 * deleting the challenge. Both listeners ignore clicks made before Init has stored a description.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class ChallengeItemController : MonoBehaviour {

    [Header("Player settings")]
    public Text name;
    public Text surname;
    public Text credidentials; // name + surname

    public Image avatar;
    public Text level;

    [Header("Reward")]
    public Text rewardMoney;
    public Text rewardExperience;

    [Header("Other")]
    public Text missionDescription;
    public Text missionTarget;

    public Text caption;
    public Text message;

    public Button play;
    public Button del;

    ChallengeController.ChallengeDescription descr;

    private void Start() {
        play.onClick.AddListener(() => {
            if (descr == null) {
                return;
            }
            Singleton<ChallengeController>.Instance.SetActiveChallenge(descr);
            Singleton<MailController>.Instance.ChallengeSelected();
        });

        del.onClick.AddListener(() => {
            if (descr == null) {
                return;
            }
            string message = SmartLocalization.LanguageManager.Instance.GetTextValue("game.challenge.removechallenge.message");
            string caption = SmartLocalization.LanguageManager.Instance.GetTextValue("game.challenge.removechallenge.caption");
            Singleton<ConfirmationDialogController>.Instance.Show(message, caption, (object[] obj) => {
                Singleton<GameAnalyticsController>.Instance.OnButtonClick("game.challenge.delete_challenge");
                // descr is read when the confirmation fires, so the delete uses whatever
                // description the item holds at that moment.
                Singleton<ChallengeController>.Instance.DeleteChallenge(descr.uid);
            }, null, null);
        });
    }

    public bool Init(ChallengeController.ChallengeDescription cd) {
        descr = cd;
        ChallengeController.UserDescription from = Singleton<ChallengeController>.Instance.GetUser(descr.fromID);
        if (from == null) {
            return false;
        }
        
        // The name, surname and credidentials texts are each optional and skipped when unassigned.
        // The reward, message and mission texts below are set without a null check.
        if (name != null) {
            name.text = from.name;
        }
        if (surname != null) {
            surname.text = from.surname;
        }
        if (credidentials != null) {
            credidentials.text = string.Format("{0} {1}", from.name, from.surname);
        }
        // A sender without an avatar leaves the image's existing sprite in place.
        if (from.avatar != null) {
            avatar.sprite = from.avatar;
        }

        // Money is shown with a trailing # and experience with a trailing *.
        rewardMoney.text = String.Format("{0}#",cd.rewardMoney.ToString());
        rewardExperience.text = String.Format("{0}*", cd.rewardExp.ToString());
        message.text = cd.messageText;
        // The mission text is looked up from the challenge type's localization ID each time the
        // item is filled.
        missionDescription.text = SmartLocalization.LanguageManager.Instance.GetTextValue(cd.description.descriptionLocalizationID);
        missionTarget.text = String.Format("{0}", cd.challengeTarget.ToString());
        return true;
    }
}
