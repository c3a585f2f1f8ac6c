// Stand-ins for the services the game fronts: Unity Ads (UnityEngine.Advertisements), the social platform
// (UnityEngine.Social), the GameAnalytics SDK (GameAnalyticsSDK), SmartLocalization's LanguageManager, and the
// UnityEngine.Assertions, SocialPlatforms and SceneManagement namespaces that the scripts import.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;
using UnityEngine;

namespace UnityEngine.Advertisements {
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement {
        public static bool videoReady = true;
        internal static Dictionary<string, float> shownAt = new ();

        public static bool IsReady (string placementId) =>
            videoReady && (!shownAt.TryGetValue (placementId, out float t) || Time.time - t >= 30f);

        /// <summary>
        /// When ready, Show only logs and reports Finished at once, with nothing displayed; Unity
        /// Ads plays an ad and calls back only after it ends or fails.
        /// </summary>
        public static void Show (string placementId, ShowOptions showOptions) {
            bool ready = IsReady (placementId);
            if (ready) {
                Debug.Log ("Ads: show " + placementId);
                shownAt[placementId] = Time.time;
            }
            showOptions?.resultCallback?.Invoke (ready ? ShowResult.Finished : ShowResult.Failed);
        }

        public static class Banner {
            public static bool isLoaded { get; internal set; }
            public static void Load (string placementId) => isLoaded = true;
            public static void Show (string placementId) {
                if (!isLoaded) return;
                Debug.Log ("Ads: banner " + placementId);
                isLoaded = false;
            }
        }
    }
}

namespace UnityEngine {
    public static class Social {
        /// <summary>
        /// Always reports success after logging, unlike UnityEngine.Social, whose callback carries
        /// the active platform's actual result.
        /// </summary>
        public static void ReportScore (long score, string board, Action<bool> callback) {
            Debug.Log ("Social: score " + score + " to " + board);
            callback?.Invoke (true);
        }
    }
}

namespace GameAnalyticsSDK {
    public static class GameAnalytics {
        public static void NewDesignEvent (string eventName) => Debug.Log ("GameAnalytics: design " + eventName);
        public static void NewDesignEvent (string eventName, float eventValue) =>
            Debug.Log ("GameAnalytics: design " + eventName + " " + eventValue.ToString (CultureInfo.InvariantCulture));
    }
}

namespace SmartLocalization {
    public class LanguageManager {
        static LanguageManager instance;
        Dictionary<string, string> texts;

        public static LanguageManager Instance => instance ??= new LanguageManager ();

        public string GetTextValue (string key) {
            if (texts == null) {
                string path = Path.Combine (Engine.ResourcesPath, "Language.json");
                try {
                    texts = JsonSerializer.Deserialize<Dictionary<string, string>> (File.ReadAllText (path));
                } catch (Exception e) when (e is IOException || e is JsonException) {
                    Debug.LogError ("LanguageManager: can't read " + path + ": " + e.Message);
                    texts = new Dictionary<string, string> ();
                }
            }
            return key != null && texts.TryGetValue (key, out string text) ? text : null;
        }
    }
}

namespace UnityEngine.Assertions { public static class Assert { } }
namespace UnityEngine.SocialPlatforms { public interface ILeaderboard { } }
namespace UnityEngine.SceneManagement { public static class SceneManager { } }
