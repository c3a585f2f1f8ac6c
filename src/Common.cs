using UnityEngine;

/// <summary>
/// Small helpers shared by the scripts.
/// </summary>
public static class Common {
    /// <summary>
    /// Sets every object of the group active or inactive; empty slots are skipped.
    /// </summary>
    public static void ControlGameObjectsGroup (ref GameObject[] group, bool active) {
        if (group == null) {
            return;
        }
        for (int i = 0; i < group.Length; i++) {
            if (group[i] != null) {
                group[i].SetActive (active);
            }
        }
    }

    /// <summary>
    /// Replaces every occurrence of tag in text with value.
    /// </summary>
    public static void ReplaceTag (ref string text, string tag, string value) {
        if (string.IsNullOrEmpty (text) || string.IsNullOrEmpty (tag)) {
            return;
        }
        text = text.Replace (tag, value ?? string.Empty);
    }
}
