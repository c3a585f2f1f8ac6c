/*
 * Open stores the callbacks and param, fills the texts and shows the panel; Yes, or No when
 * assigned, runs Close, which clears that state, hides the panel and calls the chosen callback.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A dialog panel with a caption, a message and buttons; a button hides the panel and calls its callback.
/// </summary>
public class DialogController<T> : Singleton<T> where T : MonoBehaviour {
    public GameObject panel;
    public Text caption;
    public Text message;
    public Button yesButton;
    public Button noButton;

    public delegate void OnDialogResult (object[] param);

    private OnDialogResult onYes;
    private OnDialogResult onNo;
    private object[] param;

    #region Coregraphy
    void Start () {
        yesButton.onClick.AddListener (() => { Close (onYes); });
        // noButton may be left unassigned for a one-button dialog.
        if (noButton != null) {
            noButton.onClick.AddListener (() => { Close (onNo); });
        }
    }
    #endregion

    protected void Open (string message, string caption, OnDialogResult onYes, object[] param, OnDialogResult onNo) {
        this.onYes = onYes;
        this.onNo = onNo;
        this.param = param;
        this.caption.text = caption;
        this.message.text = message;
        panel.SetActive (true);
    }

    private void Close (OnDialogResult callback) {
        // State is cleared before the callback runs, so a callback can Open the dialog again
        // without losing its new values.
        object[] p = param;
        onYes = null;
        onNo = null;
        param = null;
        panel.SetActive (false);
        if (callback != null) {
            callback (p);
        }
    }
}
