using UnityEngine;

/// <summary>
/// A component of a pooled object, told when the pool hands it out and takes it back.
/// </summary>
public abstract class ObjectPoolType : MonoBehaviour {
    /// <summary>
    /// Called before the object is deactivated and goes back to the pool.
    /// </summary>
    public abstract void OnPutInPull ();

    /// <summary>
    /// Called after the object is taken from the pool and activated.
    /// </summary>
    public abstract void OnRestoreFromPool ();
}
