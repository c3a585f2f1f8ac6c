// Stand-in for the Unity engine's services (UnityEngine): Time, Mathf, Random, Input, PlayerPrefs (a JSON file),
// Resources (PNG files under Engine.ResourcesPath), WWW (HTTP and file URLs), yield instructions, Debug, Application.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;

namespace UnityEngine;

public static class Time {
    public static float time => (float) Engine.now;
    public static float deltaTime => Engine.dt;
}

public static class Mathf {
    public static float Clamp01 (float v) => v < 0f ? 0f : v > 1f ? 1f : v;
    public static float Lerp (float a, float b, float t) => a + (b - a) * Clamp01 (t);
    public static float InverseLerp (float a, float b, float v) => a != b ? Clamp01 ((v - a) / (b - a)) : 0f;
}

public static class Random {
    static System.Random rng = new ();
    public static void InitState (int seed) => rng = new System.Random (seed);
    public static int Range (int min, int max) => min < max ? rng.Next (min, max) : min;
    public static float Range (float min, float max) => min + (max - min) * (float) (rng.Next () / (double) (int.MaxValue - 1));
}

public static class Input {
    public static bool GetKeyDown (string name) => Engine.keys.Contains (name.ToLowerInvariant ());
}

public static class PlayerPrefs {
    static string path = Path.Combine (AppContext.BaseDirectory, "playerprefs.json");
    /// <summary>
    /// This stub stores only int values, while Unity's PlayerPrefs also keeps floats and strings.
    /// </summary>
    static Dictionary<string, int> store;

    public static string FilePath { get => path; set { path = value; store = null; } }

    static Dictionary<string, int> S {
        get {
            if (store == null) {
                try { store = JsonSerializer.Deserialize<Dictionary<string, int>> (File.ReadAllText (path)); } catch (Exception e) when (e is IOException || e is JsonException) { }
                store ??= new ();
            }
            return store;
        }
    }

    /// <summary>
    /// SetInt and DeleteAll write the file at once in this stub, while Unity keeps changes in
    /// memory until Save is called or the application quits.
    /// </summary>
    public static void SetInt (string key, int value) { S[key] = value; Save (); }
    public static int GetInt (string key, int defaultValue = 0) => S.TryGetValue (key, out int v) ? v : defaultValue;
    public static bool HasKey (string key) => S.ContainsKey (key);
    public static void DeleteAll () { store = new (); Save (); }
    public static void Save () {
        Directory.CreateDirectory (Path.GetDirectoryName (Path.GetFullPath (path)));
        File.WriteAllText (path, JsonSerializer.Serialize (S, new JsonSerializerOptions { WriteIndented = true }));
    }
}

public static class Resources {
    public static T[] LoadAll<T> (string path) where T : Object {
        string dir = Path.Combine (Engine.ResourcesPath, path);
        if (!Directory.Exists (dir)) return new T[0];
        var found = new List<T> ();
        // Only PNG files directly in the folder load, in ordinal name order, while Unity's LoadAll
        // returns assets of any type under the path.
        foreach (string file in Directory.GetFiles (dir, "*.png").OrderBy (f => f, StringComparer.Ordinal)) {
            Texture2D tex = Texture2D.Decode (File.ReadAllBytes (file));
            Object asset = tex;
            if (typeof (T) != typeof (Texture2D)) asset = Sprite.Create (tex, new Rect (0, 0, tex.width, tex.height), new Vector2 (0.5f, 0.5f));
            tex.name = asset.name = Path.GetFileNameWithoutExtension (file);
            if (asset is T t) found.Add (t);
        }
        return found.ToArray ();
    }
}

public class WWW : IDisposable {
    static readonly HttpClient http = new () { Timeout = TimeSpan.FromSeconds (10) };
    readonly byte[] data = new byte[0];
    readonly string url;
    Texture2D tex;

    public string error { get; }
    public bool isDone => true;
    public string text => Encoding.UTF8.GetString (data);
    public Texture2D texture {
        get {
            if (tex == null) {
                tex = Texture2D.Decode (data);
                tex.name = Path.GetFileNameWithoutExtension (url.Split ('?')[0]);
            }
            return tex;
        }
    }

    /// <summary>
    /// The constructor downloads synchronously, so isDone is always true; in Unity a WWW downloads
    /// in the background and isDone turns true later.
    /// </summary>
    public WWW (string url) {
        this.url = url;
        try {
            Uri uri = new Uri (url);
            if (uri.IsFile) {
                data = File.ReadAllBytes (uri.LocalPath);
                return;
            }
            using HttpResponseMessage r = http.Send (new HttpRequestMessage (HttpMethod.Get, uri));
            using MemoryStream m = new MemoryStream ();
            r.Content.ReadAsStream ().CopyTo (m);
            data = m.ToArray ();
            if (!r.IsSuccessStatusCode) error = (int) r.StatusCode + " " + r.ReasonPhrase;
        } catch (Exception e) {
            error = e.Message;
        }
    }

    // The downloaded bytes are managed memory: nothing native to release here.
    public void Dispose () { }
}

public class WaitForSeconds {
    internal readonly float seconds;
    public WaitForSeconds (float seconds) { this.seconds = seconds; }
}

public class WaitUntil {
    internal readonly Func<bool> predicate;
    public WaitUntil (Func<bool> predicate) { this.predicate = predicate; }
}

public static class Debug {
    static string Text (object message) => message?.ToString () ?? "Null";
    public static void Log (object message) => Engine.Write (Text (message));
    public static void LogError (object message) => Engine.Write ("Error: " + Text (message));
}

public static class Application {
    public static int loadedLevel { get; private set; }
    public static void OpenURL (string url) => Engine.Write ("OpenURL: " + url);
    public static void LoadLevel (int index) {
        loadedLevel = index;
        Engine.Write ("LoadLevel: " + index);
        Engine.loadLevel = true;
    }
}
