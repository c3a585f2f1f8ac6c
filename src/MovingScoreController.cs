using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Controls animation for moving score element
/// </summary>
public class MovingScoreController : ObjectPoolType {
    /// <summary>
    /// Text cached
    /// </summary>
    private Text uiText;

    /// <summary>
    /// Animator cached
    /// </summary>
    private Animator animator;

    /// <summary>
    /// Called by pool for clearing instance
    /// </summary>
    public override void OnPutInPull () {
    }

    /// <summary>
    /// 	Called when instance was taken from pool
    /// </summary>
    public override void OnRestoreFromPool () {
        // Components are fetched the first time the instance is taken from the pool and then
        // reused.
        if (!uiText) {
            uiText = GetComponent<Text> ();
        }

        if (!animator) {
            animator = GetComponent<Animator> ();
        }
    }

    /// <summary>
    /// Must connect this callback to event trigger at end of animation
    /// </summary>
    public void AnimationComplete_Trigger () {
        // The instance goes back to the pool when the animation ends, so the animation must fire
        // this event or instances will never be returned.
        Singleton<Pool.ObjectsPool>.Instance.Return (gameObject);
    }

    /// <summary>
    /// Show element and setuo all parameters
    /// </summary>
    /// <param name="scoreText">Score text.</param>
    private void ShowScore (string scoreText) {
        if (uiText) {
            uiText.text = scoreText;
        }

        if (animator) {
            animator.SetTrigger ("Spawn");
        }
    }

    /// <summary>
    /// Spawn new instance of MovingScoreObject
    /// </summary>
    /// <param name="text">Text to show with animation</param>
    public static void Spawn (string text) {
        // Pool Type_1 must hold objects that carry MovingScoreController, otherwise the controller
        // is null here.
        GameObject newInstance = Singleton<Pool.ObjectsPool>.Instance.Give (Pool.PoolType.Type_1);

        MovingScoreController controller = newInstance.GetComponent<MovingScoreController> ();

        controller.ShowScore (text);
    }
}
