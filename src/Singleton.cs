using UnityEngine;

/// <summary>
/// Gives the scene's one T, found on first use and cached; a destroyed one is searched again.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour {
    private static T instance;

    /// <summary>
    /// The scene's instance of T, or null when there is none.
    /// </summary>
    public static T Instance {
        get {
            if (instance == null) {
                instance = FindObjectOfType<T> ();
            }
            return instance;
        }
    }
}
