/// <summary>
/// A message with an OK button.
/// </summary>
public class InformationDialogController : DialogController<InformationDialogController> {
    /// <summary>
    /// Shows the message; OK hides it and calls onOk with param.
    /// </summary>
    public void Show (string message, string caption, OnDialogResult onOk, object[] param) {
        Open (message, caption, onOk, param, null);
    }
}
