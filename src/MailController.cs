/*
 * Keeps the mail list in step with ChallengeController events. Each received description is
 * instantiated from the prefab, initialised, parented under contentRoot and recorded with its uid,
 * and each deletion destroys the matching entry. The count label is refreshed after every change.
 * The mail button's animator gets Glow for new mail while the mail toggle is off, and Pressed or
 * Normal whenever the toggle flips.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// Provides manipulating with messages
/// </summary>
public class MailController : Singleton<MailController> {
    /// <summary>
    /// Group for prefab instances
    /// </summary>
    [Tooltip ("Content root for scrolling list")]
    public GameObject contentRoot;

    /// <summary>
    /// Challenge prefab
    /// </summary>
    [Tooltip ("Challenge prefab")]
    public GameObject challengePrefab;

    [Header ("Set of elements specific for current game")]
    public Toggle btnPlay;
    public Toggle btnMail;

    [Header ("Mail button Settings")]
    public Text messagesCountText;
    public Animator buttonState;

    /// <summary>
    /// All our messages
    /// </summary>
    private List<MailItem> messagesList = new List<MailItem> ();

    /// <summary>
    /// Pairs a challenge uid with its list object so that a deletion event can find the right
    /// entry.
    /// </summary>
    private struct MailItem {
        public int messageUID;
        public GameObject message;
    }

    #region Coregraphy
    void Start () {
        // Both handlers are attached in Start, so only events raised after this object starts are
        // listed.
        Singleton<ChallengeController>.Instance.onNewDescriptionReceived += OnNewDescriptionReceived;
        Singleton<ChallengeController>.Instance.onChallegeDeleted += OnChallegeDeleted;

        // At Start the list is still empty, so this mainly sets the count label to 0.
        ClearContainer ();
        messagesCountText.text = messagesList.Count.ToString ();
        btnMail.onValueChanged.AddListener ((bool value) => {
            if (value) {
                buttonState.SetTrigger ("Pressed");
            } else {
                buttonState.SetTrigger ("Normal");
            }
        });
    }
    #endregion

    #region Public API
    private void OnNewDescriptionReceived (ChallengeController.ChallengeDescription cd) {
        GameObject obj = Instantiate (challengePrefab, Vector3.zero, Quaternion.identity) as GameObject;
        ChallengeItemController controller = obj.GetComponent<ChallengeItemController> ();
        if (controller == null) {
            Debug.Log ("MailController: can't get 'ChallengeItemController'");
            Destroy (obj);
            return;
        }

        // When the prefab lacks the controller or fails Init, the new instance is destroyed
        // and the count does not change.
        if (!controller.Init (cd)) {
            Debug.Log ("MailController:can't init 'ChallengeItemController'");
            Destroy (obj);
            return;
        }

        // The object is parented only after a successful Init, and its scale is set to one after
        // reparenting.
        obj.transform.SetParent (contentRoot.transform);
        obj.transform.localScale = Vector3.one;

        MailItem message = new MailItem () {
            message = obj,
            messageUID = cd.uid
        };
        messagesList.Add (message);

        messagesCountText.text = messagesList.Count.ToString ();

        // Glow is triggered only while the mail toggle is off.
        if (!btnMail.isOn)
            buttonState.SetTrigger ("Glow");
    }

    /// <summary>
    /// Clears all of children
    /// </summary>
    private void ClearContainer () {
        for (int i = 0; i < messagesList.Count; i++) {
            Destroy (messagesList[i].message);
        }
        messagesList.Clear ();
        messagesCountText.text = "0";
    }

    /// <summary>
    /// Called when player press SELECT button on challenge on MailScreen
    /// </summary>
    public void ChallengeSelected () {
        // Switching toggles moves the UI from the mail screen to the play screen once a challenge
        // is chosen.
        btnPlay.isOn = true;
        btnMail.isOn = false;
    }

    private void OnChallegeDeleted (int uid) {
        // Only the first entry with a matching uid is removed. An unknown uid leaves the list as
        // it is and just refreshes the count.
        for (int i = 0; i < messagesList.Count; i++) {
            if (messagesList[i].messageUID == uid) {
                DestroyObject (messagesList[i].message);
                messagesList.RemoveAt (i);
                break;
            }
        }

        messagesCountText.text = messagesList.Count.ToString ();
    }

    #endregion
}
