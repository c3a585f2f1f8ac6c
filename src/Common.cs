using UnityEngine;

/// <summary>
/// Small helpers shared by the scripts.
/// </summary>
public static class Common {
    /// <summary>
    /// Sets every object of the group active or inactive.
    /// </summary>
    public static void ControlGameObjectsGroup (ref GameObject[] group, bool active) {
        for (int i = 0; i < group.Length; i++) {
            group[i].SetActive (active);
        }
    }

    /// <summary>
    /// Replaces every occurrence of tag in text with value.
    /// </summary>
    public static void ReplaceTag (ref string text, string tag, string value) {
        text = text.Replace (tag, value);
    }
}
