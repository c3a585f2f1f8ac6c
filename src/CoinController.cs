/*
 * Drives a pooled coin through its spawn, pick and loss animations. When restored from the pool,
 * the coin resets, sets Locked and plays Enabled; a CoinPicked or CoinLost call is remembered in
 * action. Enabled_Event clears Locked and replays any recorded result. The coin goes back to the
 * pool from an animation event, and also at level start or completion if it is still active.
 */
using UnityEngine;
using GameLogic;

public class CoinController : ObjectPoolType {
    Animator animator;
    bool isActive = false;
    bool isLocked = false;
    enum States { NoneAction, Picked, Lost }
    States action = States.NoneAction;
    public int id;
    /// <summary>
    /// Static counter shared by all coins, so each instance gets a distinct id in the order Awake
    /// runs.
    /// </summary>
    static int idCount = 0;

    private void Awake() {
        id = idCount;
        idCount++;
    }

    private void Start() {
        Singleton<GameLogicController>.Instance.onLevelCompleted += OnLevelCompled;
        Singleton<GameLogicController>.Instance.onLevelStarted += OnLevelStarted;
        InitComponents();
    }

    private void OnLevelStarted() {
        // isActive is cleared here and in OnPutInPull, so a coin already back in the pool is not
        // returned a second time.
        if (isActive) {
            isActive = false;
            Singleton<Pool.ObjectsPool>.Instance.Return(gameObject);
        }
    }

    private void OnLevelCompled() {
        if (isActive) {
            isActive = false;
            Singleton<Pool.ObjectsPool>.Instance.Return(gameObject);
        }
    }

    public override void OnPutInPull() {
        isActive = false;
        isLocked = false;
    }

    /// <summary>
    /// The coin stays Locked until the Enabled animation event fires, so a pick or loss that
    /// happens during that time is stored in action.
    /// </summary>
    public override void OnRestoreFromPool() {
        isActive = true;
        action = States.NoneAction;
        InitComponents();
        gameObject.transform.localPosition = Vector3.zero;
        gameObject.transform.localScale = Vector3.one;
        isLocked = true;
        animator.SetBool("Locked", true);
        animator.SetTrigger("Enabled");
    }
    void InitComponents () {
        animator = GetComponent<Animator>();
    }

    /// <summary>
    /// Animation event handler that returns the coin to the pool.
    /// </summary>
    public void AnimationComplete_Event () {
        Singleton<Pool.ObjectsPool>.Instance.Return(gameObject);
    }

    public void Enabled_Event() {
        animator.SetBool("Locked", false);
        // Replays a result recorded while the coin was locked. The call sets action again and
        // fires the matching trigger.
        if (action == States.Picked) {
            CoinPicked();
        }
        else if (action == States.Lost) {
            CoinLost();
        }
    }

    public void CoinLost() {
        action = States.Lost;
        animator.SetTrigger("Lost");
    }

    public void CoinPicked() {
        action = States.Picked;
        animator.SetTrigger("Picked");

    }
}
