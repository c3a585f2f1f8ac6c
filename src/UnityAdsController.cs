using UnityEngine.Advertisements;

/// <summary>
/// Rewarded video over the ad service.
/// </summary>
public class UnityAdsController : Singleton<UnityAdsController> {
    private const string RewardedPlacement = "rewardedVideo";

    public delegate void OnRewardedVideoShow ();
    /// <summary>
    /// Raised each time a rewarded video has been shown.
    /// </summary>
    public OnRewardedVideoShow onRewardedVideoShow;

    /// <summary>
    /// True when a rewarded video can be shown.
    /// </summary>
    public bool IsRewardedVideoReady () {
        return Advertisement.IsReady (RewardedPlacement);
    }

    /// <summary>
    /// Shows a rewarded video; callback is called when it was watched to the end.
    /// </summary>
    public void ShowRewardedVideo (OnRewardedVideoShow callback) {
        ShowOptions options = new ShowOptions ();
        options.resultCallback = (ShowResult result) => {
            if (result == ShowResult.Finished && callback != null) {
                callback ();
            }
            if (result != ShowResult.Failed && onRewardedVideoShow != null) {
                onRewardedVideoShow ();
            }
        };
        Advertisement.Show (RewardedPlacement, options);
    }
}
