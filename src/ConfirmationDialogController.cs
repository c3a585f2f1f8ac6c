/// <summary>
/// A question with Yes and No buttons.
/// </summary>
public class ConfirmationDialogController : DialogController<ConfirmationDialogController> {
    /// <summary>
    /// Shows the question; Yes or No hides it and calls onYes or onNo with param.
    /// </summary>
    public void Show (string message, string caption, OnDialogResult onYes, object[] param, OnDialogResult onNo) {
        Open (message, caption, onYes, param, onNo);
    }
}
