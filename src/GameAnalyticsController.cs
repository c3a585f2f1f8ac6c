using GameAnalyticsSDK;

/// <summary>
/// Game events for the analytics service.
/// </summary>
public class GameAnalyticsController : Singleton<GameAnalyticsController> {
    /// <summary>
    /// Sends a design event.
    /// </summary>
    public void DesignEvent (string eventName) {
        GameAnalytics.NewDesignEvent (eventName);
    }

    /// <summary>
    /// Sends a design event with a value.
    /// </summary>
    public void DesignEvent (string eventName, float value) {
        GameAnalytics.NewDesignEvent (eventName, value);
    }

    /// <summary>
    /// Sends a button click as a design event named "ui.click.&lt;buttonName&gt;".
    /// </summary>
    public void OnButtonClick (string buttonName) {
        DesignEvent ("ui.click." + buttonName);
    }

    /// <summary>
    /// Sends the player's total experience as "game.progress".
    /// </summary>
    public void SubmitProgress (int experience) {
        DesignEvent ("game.progress", experience);
    }

    /// <summary>
    /// Sends a level's length in seconds as "game.cycle_len".
    /// </summary>
    public void GameCycleLen (float seconds) {
        DesignEvent ("game.cycle_len", seconds);
    }
}
