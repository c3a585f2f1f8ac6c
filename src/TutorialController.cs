/*
 * Stores whether the tutorial is completed in PlayerPrefs under a single key and reflects it on
 * two object groups. Start reads the flag. CompleteTutorial and StartTutorial write 1 or 0, save
 * at once, and reapply the groups.
 */
using UnityEngine;

/// <summary>
/// Control tutorial state
/// </summary>
public class TutorialController : Singleton<TutorialController> {
    [Tooltip ("This group will enabled when tutorial not completed, and disabled otherwice")]
    public GameObject[] showWhenNotCompleted;

    [Tooltip ("This group will disabled when tutorial not completed, and endbled otherwice")]
    public GameObject[] hideWhenCompleted;

    private bool isCompleted;

    #region Coregraphy
    void Start () {
        // A missing key reads as 0, so a fresh install starts with the tutorial not completed.
        isCompleted = PlayerPrefs.GetInt ("game.tutorial.completed", 0) == 1;
        Setup ();
    }
    #endregion

    #region Public methods
    /// <summary>
    /// Setup tutorial complete
    /// </summary>
    public void CompleteTutorial () {
        isCompleted = true;
        PlayerPrefs.SetInt ("game.tutorial.completed", 1);
        PlayerPrefs.Save ();
        Setup ();
    }

    /// <summary>
    /// Setup tutorial for play
    /// </summary>
    public void StartTutorial () {
        isCompleted = false;
        PlayerPrefs.SetInt ("game.tutorial.completed", 0);
        PlayerPrefs.Save ();
        Setup ();
    }
    #endregion

    #region Service methods
    private void Setup () {
        // The two groups always receive opposite flags.
        Common.ControlGameObjectsGroup (ref showWhenNotCompleted, !isCompleted);
        Common.ControlGameObjectsGroup (ref hideWhenCompleted, isCompleted);
    }
    #endregion
}
