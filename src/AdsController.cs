using UnityEngine.Advertisements;

/// <summary>
/// Banners and interstitials over the ad service.
/// </summary>
public class AdsController : Singleton<AdsController> {
    private const string BannerPlacement = "banner";
    private const string InterstitialPlacement = "video";

    #region Coregraphy
    void Start () {
        StartLoadBanner ();
    }
    #endregion

    /// <summary>
    /// True when a banner is loaded.
    /// </summary>
    public bool IsBannerReady () {
        return Advertisement.Banner.isLoaded;
    }

    /// <summary>
    /// Shows the loaded banner.
    /// </summary>
    public void ShowBanner () {
        Advertisement.Banner.Show (BannerPlacement);
    }

    /// <summary>
    /// Starts loading the next banner.
    /// </summary>
    public void StartLoadBanner () {
        Advertisement.Banner.Load (BannerPlacement);
    }

    /// <summary>
    /// Shows an interstitial at once when one is ready.
    /// </summary>
    public void ShowInterstitialBannerDirectly () {
        if (Advertisement.IsReady (InterstitialPlacement)) {
            ShowOptions options = new ShowOptions ();
            options.resultCallback = (ShowResult result) => { };
            Advertisement.Show (InterstitialPlacement, options);
        }
    }
}
