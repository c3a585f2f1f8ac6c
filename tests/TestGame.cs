using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

/// <summary>
/// Builds the scene as the example does, over saved prefs of its own, with a fresh VK stand-in server.
/// </summary>
public static class TestGame {
    public static VkStandIn.VkServer Server;
    public static readonly string PrefsPath = Path.Combine (Path.GetTempPath (), "game-tests." + System.Environment.ProcessId + ".prefs.json");

    public static GameScene New (bool keepPrefs = false) {
        if (!keepPrefs) {
            File.Delete (PrefsPath);
        }
        PlayerPrefs.FilePath = PrefsPath;
        Engine.LogWriter = null;
        if (Server != null) {
            Server.Stop ();
        }
        Server = VkStandIn.VkServer.Start ();
        GameScene scene = GameScene.Load ();
        Engine.Step ();
        return scene;
    }

    /// <summary>
    /// Starts a level with no bomb or coin rounds unless the test asks for them.
    /// </summary>
    public static void Play (GameScene scene, float bombChance = 0f, float coinChance = 0f) {
        scene.logic.bombModeSettings.chanceToSpawn = bombChance;
        scene.logic.gameSettings.chanceToCoinSpawn = coinChance;
        Run ("click Play");
    }

    public static string Run (string command) {
        return Program.Execute (command);
    }

    public static string Text (string name) {
        return Engine.Find (name).GetComponent<Text> ().text;
    }

    public static bool Shown (string name) {
        GameObject o = Engine.Find (name);
        return o != null && o.activeInHierarchy;
    }

    /// <summary>
    /// The key of the side that the centre picture belongs to.
    /// </summary>
    public static string RightKey () {
        string picture = Engine.Find ("Picture").GetComponent<Image> ().sprite.name;
        string left = Path.Combine (Engine.ResourcesPath, "Categories", Text ("LeftCategory"), picture + ".png");
        return File.Exists (left) ? "z" : "x";
    }

    public static string WrongKey () {
        return RightKey () == "z" ? "x" : "z";
    }
}
