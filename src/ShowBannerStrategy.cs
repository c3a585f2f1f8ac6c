/*
 * Runs an endless coroutine started at Start. It waits until AdsController reports a banner ready,
 * shows it, starts loading the next one, and pauses delayBeforeNext seconds before waiting again.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Constantly checks if banner ready, show and prepare next
/// </summary>
public class ShowBannerStrategy : MonoBehaviour {
    [Tooltip ("Delay before start load next banner")]
    public float delayBeforeNext = 5.0f;

    #region Coregraphy
    void Start () {
        StartCoroutine (CheckStatus ());
    }
    #endregion

    #region Helpers
    private IEnumerator CheckStatus () {
        while (true) {
            yield return new WaitUntil (()=> { return Singleton<AdsController>.Instance.IsBannerReady (); });
            Singleton<AdsController>.Instance.ShowBanner ();
            Singleton<AdsController>.Instance.StartLoadBanner ();
            // The pause is counted from when the banner is shown, not from when the next one
            // finishes loading.
            yield return new WaitForSeconds (delayBeforeNext);
        }
    }
    #endregion
}
