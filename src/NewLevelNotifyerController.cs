/*
 * Defers the new progress level message. OnNewProgress only stores the new level from
 * ExperienceController. OnGameCompleteDialogClosed later shows it in the information dialog with
 * {levelname} replaced by the level's localized name, then clears it. When nothing is stored,
 * closing the dialog shows nothing.
 */
using UnityEngine;
using GameLogic;
using SmartLocalization;

public class NewLevelNotifyerController : MonoBehaviour {
    [Tooltip ("caption for message box")]
    public string captionLocalizationID;

    [Tooltip ("Message for message box with {levelname} tag")]
    public string messageLocalizationID;

    private ThisGameExperienceLevel progressLevel;

    #region Public
    public void OnGameCompleteDialogClosed () {
        if (progressLevel == null) {
            return;
        }

        string msg = LanguageManager.Instance.GetTextValue (messageLocalizationID);
        Common.ReplaceTag (ref msg, "{levelname}", progressLevel.GetLocalizedName ());
        string caption = LanguageManager.Instance.GetTextValue (captionLocalizationID);
        InformationDialogController.Instance.Show (msg, caption, null, null);

        // Clearing the stored level means the message appears once per progress change.
        progressLevel = null;
    }

    #endregion

    private void Start () {
        ExperienceController<ThisGameExperienceLevel>.Instance.onNewProgress += OnNewProgress;
    }

    private void OnNewProgress (ThisGameExperienceLevel oldProgress, ThisGameExperienceLevel newProgress) {
        progressLevel = newProgress;
    }
}
