/*
 * Forwards this object's animation-complete event to
 * GameLogicController.OnAnimationCompleted_Event.
 */
using UnityEngine;

public class DisplayLightController : MonoBehaviour {
    void OnAnimationComplete_Event () {
        Singleton<GameLogicController>.Instance.OnAnimationCompleted_Event();
    }

}
