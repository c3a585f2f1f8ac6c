/// <summary>
/// The challenge-won notice; its OK grants the reward.
/// </summary>
public class WinChallengeDialogController : DialogController<WinChallengeDialogController> {
    /// <summary>
    /// Shows the notice; OK (or No, when there is one) hides it and calls onYes (or onNo) with param.
    /// </summary>
    public void Show (string message, string caption, OnDialogResult onYes, object[] param, OnDialogResult onNo) {
        Open (message, caption, onYes, param, onNo);
    }
}
