using UnityEngine;

/// <summary>
/// PlayerPrefs with a check value beside each int, so that a value edited by hand reads as the default.
/// </summary>
public static class NoCheatPrefs {
    private const string CheckSuffix = ".check";
    private const string Salt = "nocheat.7f3a";

    /// <summary>
    /// The stored value, or defaultValue when it is missing or its check value doesn't match.
    /// </summary>
    public static int GetInt (string key, int defaultValue) {
        if (!PlayerPrefs.HasKey (key) || !PlayerPrefs.HasKey (key + CheckSuffix)) {
            return defaultValue;
        }
        int value = PlayerPrefs.GetInt (key, defaultValue);
        return PlayerPrefs.GetInt (key + CheckSuffix, 0) == Check (key, value) ? value : defaultValue;
    }

    /// <summary>
    /// Stores the value with its check value.
    /// </summary>
    public static void SetInt (string key, int value) {
        PlayerPrefs.SetInt (key, value);
        PlayerPrefs.SetInt (key + CheckSuffix, Check (key, value));
    }

    /// <summary>
    /// Deletes every stored value.
    /// </summary>
    public static void DeleteAll () {
        PlayerPrefs.DeleteAll ();
    }

    /// <summary>
    /// Writes the stored values out.
    /// </summary>
    public static void Save () {
        PlayerPrefs.Save ();
    }

    private static int Check (string key, int value) {
        string s = Salt + key + ":" + value;
        uint hash = 2166136261;
        for (int i = 0; i < s.Length; i++) {
            hash = (hash ^ s[i]) * 16777619;
        }
        return (int) hash;
    }
}
