// Stand-in for the Unity engine's player loop (UnityEngine): frames, lifecycle messages, coroutines, animation events,
// Instantiate with Unity's serialization rules, deferred Destroy, and the host API (Engine) that drives them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.Advertisements;

namespace UnityEngine;

public static class Engine {
    public static Action SceneLoader;
    public static List<string> Log = new ();
    public static TextWriter LogWriter = Console.Out;
    public static string ResourcesPath = Path.Combine (AppContext.BaseDirectory, "Resources");

    internal static double now;
    internal static float dt;
    internal static int frame;
    internal static bool loadLevel;
    internal static List<GameObject> all = new ();
    internal static List<MonoBehaviour> behaviours = new ();
    internal static List<Coroutine> routines = new ();
    internal static HashSet<string> keys = new ();
    static HashSet<string> nextKeys = new ();
    static List<(Animator anim, Animator.Event ev, double due, int frame)> timed = new ();
    static List<Object> doomed = new ();

    public static List<GameObject> Objects => all.Where (g => g.InScene).ToList ();
    public static GameObject Find (string name) => all.FirstOrDefault (g => g.InScene && g.name == name);
    public static GameObject CreatePrefab (string name) => new GameObject (name, true);
    public static void PressKey (string key) => nextKeys.Add (key.ToLowerInvariant ());

    public static void Step (float dt = 0.05f) {
        frame++;
        Engine.dt = dt;
        now += dt;
        (keys, nextKeys) = (nextKeys, keys);
        while (behaviours.FirstOrDefault (b => b.live && !b.started) is MonoBehaviour s) {
            s.started = true;
            if (s.Call ("Start") is IEnumerator e) s.StartCoroutine (e);
        }
        // Only Start and Update are sent to behaviours here; unlike Unity, which also sends
        // FixedUpdate and LateUpdate every frame, this stub sends neither.
        foreach (MonoBehaviour b in behaviours.ToArray ()) if (b.live && b.started) b.Call ("Update");
        foreach (Coroutine c in routines.ToArray ()) {
            if (c.done || !c.owner.Alive) { c.Stop (); continue; }
            bool ready;
            try { ready = c.Ready; } catch (Exception e) { Report (e); c.Stop (); continue; }
            if (ready) c.Advance ();
        }
        foreach (var t in timed.ToArray ()) {
            if (t.frame >= frame || now + 1e-4 < t.due) continue;
            timed.Remove (t);
            GameObject g = t.anim.gameObject;
            if (t.anim.destroyed || !g.InScene || !g.activeInHierarchy) continue;
            if (t.ev.method != null) g.SendMessage (t.ev.method);
            else try { t.ev.call (); } catch (Exception e) { Report (e); }
        }
        keys.Clear ();
        while (doomed.Count > 0) {
            Object[] d = doomed.ToArray ();
            doomed.Clear ();
            foreach (Object o in d) Kill (o);
        }
        if (loadLevel) {
            loadLevel = false;
            foreach (GameObject g in all.Where (g => g.InScene && g.transform.p == null).ToList ()) Kill (g);
            SceneLoader?.Invoke ();
        }
    }

    public static void Run (float seconds, float dt = 0.05f) {
        double end = now + seconds;
        while (now + 1e-4 < end) Step (dt);
    }

    public static void Reset () {
        foreach (GameObject g in all) {
            g.destroyed = true;
            foreach (Component c in g.comps) c.destroyed = true;
        }
        all.Clear (); behaviours.Clear (); routines.Clear (); timed.Clear (); doomed.Clear ();
        keys.Clear (); nextKeys.Clear (); Log.Clear ();
        now = dt = frame = 0;
        loadLevel = false;
        Advertisement.videoReady = true;
        Advertisement.shownAt.Clear ();
        Advertisement.Banner.isLoaded = false;
    }

    internal static void Write (string line) {
        Log.Add (line);
        LogWriter?.WriteLine (line);
    }

    internal static void Report (Exception e) {
        MethodBase m = e.TargetSite;
        Debug.LogError (e.GetType ().Name + ": " + e.Message + (m == null ? "" : " (in " + m.DeclaringType?.Name + "." + m.Name + ")"));
    }

    internal static object Invoke (object target, MethodInfo m, object[] args) {
        try { return m.Invoke (target, args); } catch (TargetInvocationException e) { Report (e.InnerException); return null; }
    }

    static readonly Dictionary<(Type, string, int), MethodInfo> methods = new ();
    internal static MethodInfo Method (Type type, string name, int argc) {
        if (methods.TryGetValue ((type, name, argc), out MethodInfo found)) return found;
        for (Type t = type; found == null && t != typeof (MonoBehaviour); t = t.BaseType)
            found = t.GetMethods (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                .FirstOrDefault (m => m.Name == name && m.GetParameters ().Length == argc);
        return methods[(type, name, argc)] = found;
    }

    internal static void Send (GameObject g, string name, bool hasArg, object arg) {
        if (!g.activeInHierarchy) return;
        bool received = false;
        foreach (MonoBehaviour b in g.GetComponents<MonoBehaviour> ()) {
            MethodInfo m = (hasArg ? Method (b.GetType (), name, 1) : null) ?? Method (b.GetType (), name, 0);
            if (m == null) continue;
            received = true;
            if (Invoke (b, m, m.GetParameters ().Length == 1 ? new[] { arg } : null) is IEnumerator e) b.StartCoroutine (e);
        }
        if (!received) Debug.LogError ("SendMessage " + name + " has no receiver!");
    }

    internal static void Schedule (Animator a, Animator.Event e) {
        if (!timed.Any (t => t.anim == a && t.ev == e)) timed.Add ((a, e, now + e.length, frame));
    }

    internal static void Destroy (Object o) {
        if (o is Transform) Debug.LogError ("Can't destroy Transform component of '" + o.name + "'.");
        else if (o != null && !doomed.Contains (o)) doomed.Add (o);
    }

    static void Kill (Object o) {
        if (o is null || o.destroyed) return;
        if (o is GameObject g) {
            foreach (Transform t in g.transform.children.ToArray ()) Kill (t.gameObject);
            foreach (Component c in g.comps.ToArray ()) Kill (c);
            g.transform.Attach (null);
            g.destroyed = true;
            all.Remove (g);
        } else if (o is Component c) {
            (c as MonoBehaviour)?.Teardown ();
            timed.RemoveAll (t => t.anim == c);
            c.destroyed = true;
            if (!(c is Transform)) c.go.comps.Remove (c);
        }
    }

    internal static T Clone<T> (T original, Vector3? position) where T : Object {
        if (original == null) throw new ArgumentException ("The Object you want to instantiate is null.");
        GameObject source = original as GameObject ?? (original as Component)?.gameObject
            ?? throw new NotSupportedException ("Instantiate of " + original.GetType ().Name);
        var map = new Dictionary<Object, Object> ();
        GameObject copy = CloneTree (source, null, map);
        copy.name = source.name + "(Clone)";
        foreach (var kv in map)
            if (kv.Key is Component c) {
                Serialize (c, (Component) kv.Value, map);
                ((Component) kv.Value).Cloned (c);
            }
        if (position.HasValue) copy.transform.localPosition = position.Value;
        copy.Refresh ();
        return (T) map[original];
    }

    static GameObject CloneTree (GameObject s, Transform parent, Dictionary<Object, Object> map) {
        GameObject g = new GameObject (s.name) { active = s.active };
        g.transform.Attach (parent);
        map[s] = g;
        map[s.transform] = g.transform;
        foreach (Component c in s.comps.Skip (1)) {
            Component n = (Component) Activator.CreateInstance (c.GetType (), true);
            n.go = g;
            g.comps.Add (n);
            map[c] = n;
        }
        foreach (Transform t in s.transform.children) CloneTree (t.gameObject, g.transform, map);
        return g;
    }

    static readonly Dictionary<Type, FieldInfo[]> fields = new ();
    static FieldInfo[] Fields (Type type) {
        if (fields.TryGetValue (type, out FieldInfo[] r)) return r;
        var list = new List<FieldInfo> ();
        for (Type t = type; t != typeof (Object) && t != typeof (object); t = t.BaseType)
            list.AddRange (t.GetFields (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                .Where (f => !f.IsInitOnly && !f.IsDefined (typeof (NonSerializedAttribute)) && (f.IsPublic || f.IsDefined (typeof (SerializeField)))
                    && Serialized (f.FieldType)));
        return fields[type] = list.ToArray ();
    }

    static bool Custom (Type t) => t.IsDefined (typeof (SerializableAttribute), false) && !t.IsPrimitive && !t.IsEnum && !t.IsAbstract
        && !typeof (Delegate).IsAssignableFrom (t) && !typeof (Object).IsAssignableFrom (t) && t.Assembly != typeof (object).Assembly;
    static bool IsList (Type t) => t.IsGenericType && t.GetGenericTypeDefinition () == typeof (List<>);
    static Type Element (Type t) => t.IsArray ? t.GetElementType () : t.GetGenericArguments ()[0];
    static bool Serialized (Type t) => t.IsPrimitive || t.IsEnum || t == typeof (string) || typeof (Object).IsAssignableFrom (t) || Custom (t)
        || ((t.IsArray && t.GetArrayRank () == 1 || IsList (t)) && !Element (t).IsArray && !IsList (Element (t)) && Serialized (Element (t)));

    // Unity's serializer over the serialized fields of source, written to target: null strings, arrays, Lists and
    // [Serializable] classes get their defaults; with a map (Instantiate) values are deep-copied and Objects remapped.
    internal static void Serialize (object source, object target, Dictionary<Object, Object> map) {
        foreach (FieldInfo f in Fields (source.GetType ())) f.SetValue (target, Value (f.FieldType, f.GetValue (source), map, 0));
    }

    static object Value (Type t, object v, Dictionary<Object, Object> map, int depth) {
        if (depth > 7) return v;
        if (t == typeof (string)) return v ?? "";
        if (v is Object o) return map != null && map.TryGetValue (o, out Object m) ? m : o;
        if (t.IsArray || IsList (t)) {
            IList s = (IList) v;
            int n = s?.Count ?? 0;
            IList l = t.IsArray ? Array.CreateInstance (Element (t), n) : (IList) Activator.CreateInstance (t);
            for (int i = 0; i < n; i++) {
                object x = Value (Element (t), s[i], map, depth + 1);
                if (t.IsArray) l[i] = x; else l.Add (x);
            }
            return l;
        }
        if (!Custom (t)) return v;
        object r = t.IsValueType || (map == null && v != null) ? v : null;
        if (r == null) {
            try { r = Activator.CreateInstance (t, true); } catch (MissingMethodException) { return null; }
        }
        foreach (FieldInfo f in Fields (t)) f.SetValue (r, Value (f.FieldType, f.GetValue (v ?? r), map, depth + 1));
        return r;
    }
}

public sealed class Coroutine {
    internal readonly MonoBehaviour owner;
    internal readonly IEnumerator root;
    readonly Stack<IEnumerator> stack = new ();
    object wait;
    int frame;
    double until;
    internal bool done;

    internal Coroutine (MonoBehaviour owner, IEnumerator root) {
        this.owner = owner;
        this.root = root;
        stack.Push (root);
    }

    internal bool Ready => Engine.frame > frame && (wait is WaitForSeconds ? Engine.now + 1e-4 >= until
        : wait is WaitUntil u ? u.predicate () : !(wait is Coroutine c) || c.done);

    internal void Advance () {
        while (!done) {
            IEnumerator top = stack.Peek ();
            bool more;
            try { more = top.MoveNext (); } catch (Exception e) { Engine.Report (e); Stop (); return; }
            if (done) return;
            if (!more) {
                stack.Pop ();
                if (stack.Count == 0) Stop ();
                continue;
            }
            object current = top.Current;
            if (current is IEnumerator nested) { stack.Push (nested); continue; }
            wait = current;
            frame = Engine.frame;
            if (current is WaitForSeconds w) until = Engine.now + w.seconds;
            return;
        }
    }

    internal void Stop () {
        done = true;
        Engine.routines.Remove (this);
    }
}
