using UnityEngine;

/// <summary>
/// Reports scores to the platform's leaderboard.
/// </summary>
public class SocialManager : Singleton<SocialManager> {
    public string leaderboardID;

    /// <summary>
    /// Reports the score to the leaderboard.
    /// </summary>
    public void ReportScore (int score) {
        Social.ReportScore (score, leaderboardID, (bool success) => {
            if (!success) {
                Debug.Log ("SocialManager: score not reported");
            }
        });
    }
}
