// The start: builds the game's scene, runs its frames and prints what the screen would show.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public static class Program {
    /// <summary>
    /// Game time that each command runs for, long enough for the animations.
    /// </summary>
    public const float CommandTime = 0.6f;

    /// <summary>
    /// The server is started before the scene and stopped only after the loop ends, which happens
    /// on "quit" or at end of input. LogWriter is cleared here, so log lines appear only through
    /// Screen.
    /// </summary>
    public static void Main () {
        VkStandIn.VkServer server = VkStandIn.VkServer.Start ();
        Engine.LogWriter = null;
        GameScene.Load ();
        Engine.Step ();
        Console.WriteLine (Screen ());
        Console.WriteLine ("Commands: click NAME [N], key K, wait SECONDS, send NAME METHOD [ARG], quit");
        string line;
        while ((line = Console.ReadLine ()) != null) {
            line = line.Trim ();
            if (line == "quit") {
                break;
            }
            // Blank lines are skipped without running any frames.
            if (line.Length == 0) {
                continue;
            }
            Console.WriteLine ("> " + line);
            // A failing command prints its message and the loop goes on. Engine.Run and Screen are
            // skipped for that command, because the exception happens before them.
            try {
                Console.WriteLine (Execute (line));
            } catch (Exception e) {
                Console.WriteLine ("error: " + e.Message);
            }
        }
        server.Stop ();
    }

    /// <summary>
    /// Runs one command and the frames after it, and gives the screen.
    /// </summary>
    public static string Execute (string line) {
        // RemoveEmptyEntries collapses repeated spaces. The line must hold at least one word, and
        // Main makes sure of this by skipping empty lines.
        string[] words = line.Split (' ', StringSplitOptions.RemoveEmptyEntries);
        string arg = words.Length > 1 ? words[1] : "";
        float time = CommandTime;
        switch (words[0]) {
            case "click":
                // All words after "click" are joined again, so "click Time is up" keeps its spaces
                // and "click Play 2" reaches Click as "Play 2".
                Click (words.Length > 2 ? string.Join (" ", words, 1, words.Length - 1) : arg);
                break;
            case "key":
                Engine.PressKey (arg);
                break;
            case "wait":
                // "wait" only changes how long Engine.Run goes. The invariant culture makes "1.5"
                // parse the same in every locale.
                time = float.Parse (arg, CultureInfo.InvariantCulture);
                break;
            case "send":
                // send needs at least an object name and a method name. A missing method name
                // throws an index error, which Main reports.
                Send (arg, words[2], words.Length > 3 ? words[3] : null);
                break;
            default:
                throw new ArgumentException ("unknown command " + words[0]);
        }
        Engine.Run (time);
        return Screen ();
    }

    /// <summary>
    /// Clicks the active button or toggle named NAME, or showing that text; "NAME N" takes the N-th of them.
    /// </summary>
    public static void Click (string name) {
        // Tracing "Play 2": the last space is at index 4, "2" parses, so n is 2 and the name
        // becomes "Play". For "Time is up!" the parse fails and leaves n at 0, so the else branch
        // restores it to 1.
        int n = 1;
        int space = name.LastIndexOf (' ');
        if (space > 0 && int.TryParse (name.Substring (space + 1), out n)) {
            name = name.Substring (0, space);
        } else {
            n = 1;
        }
        // An object matches by its own name or by the text it shows. The N-th match follows the
        // order of Engine.Objects.
        List<GameObject> found = Engine.Objects.Where (o => o.activeInHierarchy && (o.GetComponent<Button> () != null || o.GetComponent<Toggle> () != null)
            && (o.name == name || Shown (o) == name)).ToList ();
        if (found.Count < n) {
            throw new ArgumentException ("no active button " + name);
        }
        GameObject target = found[n - 1];
        Button button = target.GetComponent<Button> ();
        if (button != null) {
            // A disabled button throws instead of being ignored, so a test learns the click had no
            // effect.
            if (!button.interactable) {
                throw new ArgumentException (name + " is not interactable");
            }
            button.onClick.Invoke ();
        } else {
            // A toggle is only ever turned on. Turning it on fires its listener, which is how a
            // tab switches the other tab off.
            target.GetComponent<Toggle> ().isOn = true;
        }
    }

    /// <summary>
    /// Unity's SendMessage with one argument, converted to the method's parameter type.
    /// </summary>
    public static void Send (string name, string method, string arg) {
        GameObject target = Engine.Find (name);
        if (target == null) {
            throw new ArgumentException ("no object " + name);
        }
        // The first component that has the method wins, and only one argument is converted, with
        // the invariant culture. A method without parameters is invoked with null arguments.
        foreach (MonoBehaviour mb in target.GetComponents<MonoBehaviour> ()) {
            MethodInfo m = mb.GetType ().GetMethod (method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (m != null) {
                ParameterInfo[] ps = m.GetParameters ();
                object[] args = ps.Length == 0 ? null : new object[] { Convert.ChangeType (arg, ps[0].ParameterType, CultureInfo.InvariantCulture) };
                m.Invoke (mb, args);
                return;
            }
        }
        throw new ArgumentException ("no method " + method + " on " + name);
    }

    /// <summary>
    /// The object's own Text is used first, then the first direct child that has one; deeper
    /// descendants are not searched. When no Text is found it returns null, which never equals a
    /// name.
    /// </summary>
    private static string Shown (GameObject o) {
        Text text = o.GetComponent<Text> ();
        if (text == null) {
            foreach (Transform child in o.transform) {
                text = child.GetComponent<Text> ();
                if (text != null) {
                    break;
                }
            }
        }
        return text != null ? text.text : null;
    }

    /// <summary>
    /// Every active object that shows something, then the log lines since the last screen.
    /// </summary>
    public static string Screen () {
        StringBuilder sb = new StringBuilder ();
        foreach (GameObject o in Engine.Objects) {
            if (!o.activeInHierarchy) {
                continue;
            }
            List<string> parts = new List<string> ();
            Text text = o.GetComponent<Text> ();
            if (text != null && !string.IsNullOrEmpty (text.text)) {
                parts.Add ("\"" + text.text.Replace ("\n", " ").Trim () + "\"");
            }
            Image image = o.GetComponent<Image> ();
            if (image != null && image.sprite != null) {
                // When the sprite has no name, the texture's name is used instead.
                string spriteName = string.IsNullOrEmpty (image.sprite.name) && image.sprite.texture != null ? image.sprite.texture.name : image.sprite.name;
                parts.Add ("[" + spriteName + "]");
            }
            // The fill is printed only below 1, so full images add nothing.
            if (image != null && image.fillAmount < 1f) {
                parts.Add (string.Format (CultureInfo.InvariantCulture, "fill {0:0.00}", image.fillAmount));
            }
            Animator animator = o.GetComponent<Animator> ();
            if (animator != null && !string.IsNullOrEmpty (animator.lastTrigger)) {
                parts.Add ("(" + animator.lastTrigger + ")");
            }
            Button button = o.GetComponent<Button> ();
            if (button != null) {
                parts.Add (button.interactable ? "<button>" : "<button, off>");
            }
            Toggle toggle = o.GetComponent<Toggle> ();
            if (toggle != null) {
                parts.Add (toggle.isOn ? "<on>" : "<off>");
            }
            if (parts.Count > 0) {
                sb.AppendLine (o.name + ": " + string.Join (" ", parts));
            }
        }
        // If the log is now shorter than what was already printed, printing starts again from its
        // first line.
        if (printedLog > Engine.Log.Count) {
            printedLog = 0;
        }
        foreach (string l in Engine.Log.Skip (printedLog)) {
            sb.AppendLine ("log: " + l);
        }
        printedLog = Engine.Log.Count;
        return sb.ToString ();
    }

    /// <summary>
    /// The number of log lines already printed. It is shared by every Screen call, so each screen
    /// shows only the new lines.
    /// </summary>
    private static int printedLog;
}
