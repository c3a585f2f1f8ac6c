// Stand-in for the Unity engine (UnityEngine): objects, game objects, components, transforms, animator, audio, assets, values, attributes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

public class Object {
    internal bool destroyed;
    public virtual string name { get; set; } = "";

    static bool Dead (Object o) => o is null || o.destroyed;
    public static bool operator == (Object a, Object b) => Dead (a) ? Dead (b) : !Dead (b) && ReferenceEquals (a, b);
    public static bool operator != (Object a, Object b) => !(a == b);
    public static implicit operator bool (Object o) => !Dead (o);
    public override bool Equals (object o) => base.Equals (o);
    public override int GetHashCode () => base.GetHashCode ();

    public static T Instantiate<T> (T original) where T : Object => Engine.Clone (original, null);
    /// <summary>
    /// The rotation argument is ignored here; Unity applies it to the clone.
    /// </summary>
    public static T Instantiate<T> (T original, Vector3 position, Quaternion rotation) where T : Object => Engine.Clone (original, position);
    public static void Destroy (Object obj) => Engine.Destroy (obj);
    public static void DestroyObject (Object obj) => Engine.Destroy (obj);

    public static T FindObjectOfType<T> () where T : Object {
        foreach (GameObject g in Engine.all) {
            if (!g.InScene || !g.activeInHierarchy) continue;
            if (g is T tg) return tg;
            foreach (Component c in g.comps)
                if (c is T t && !c.destroyed && !(c is Behaviour b && !b.enabled)) return t;
        }
        return null;
    }
}

public sealed class GameObject : Object {
    internal List<Component> comps = new ();
    internal bool prefab, active = true;

    public GameObject (string name) : this (name, false) { }
    internal GameObject (string name, bool prefab) {
        this.name = name;
        this.prefab = prefab;
        comps.Add (new Transform { go = this });
        Engine.all.Add (this);
    }

    public Transform transform => (Transform) comps[0];
    public bool activeSelf => active;
    public bool activeInHierarchy => active && (transform.p == null || transform.p.gameObject.activeInHierarchy);
    internal bool InScene {
        get {
            Transform t = transform;
            while (t.p != null) t = t.p;
            return !destroyed && !t.gameObject.prefab;
        }
    }

    public void SetActive (bool value) {
        if (active == value) return;
        active = value;
        Refresh ();
    }

    internal void Refresh () {
        foreach (Component c in comps.ToArray ()) (c as MonoBehaviour)?.Sync ();
        foreach (Transform t in transform.children.ToArray ()) t.gameObject.Refresh ();
    }

    public T GetComponent<T> () => comps.OfType<T> ().FirstOrDefault ();
    public T[] GetComponents<T> () => comps.OfType<T> ().ToArray ();
    public T AddComponent<T> () where T : Component => (T) AddComponent (typeof (T));
    public Component AddComponent (Type type) {
        foreach (RequireComponent r in type.GetCustomAttributes (typeof (RequireComponent), true))
            if (!comps.Any (r.m_Type0.IsInstanceOfType)) AddComponent (r.m_Type0);
        Component c = (Component) Activator.CreateInstance (type, true);
        c.go = this;
        comps.Add (c);
        Engine.Serialize (c, c, null);
        (c as MonoBehaviour)?.Sync ();
        return c;
    }

    public void SendMessage (string methodName) => Engine.Send (this, methodName, false, null);
    public void SendMessage (string methodName, object value) => Engine.Send (this, methodName, true, value);
}

public class Component : Object {
    internal GameObject go;
    public GameObject gameObject => go;
    public Transform transform => go.transform;
    public override string name { get => go.name; set => go.name = value; }
    public T GetComponent<T> () => go.GetComponent<T> ();
    internal virtual void Cloned (Component source) { }
}

public class Behaviour : Component {
    [SerializeField] bool m_Enabled = true;
    public bool enabled {
        get => m_Enabled;
        set { m_Enabled = value; (this as MonoBehaviour)?.Sync (); }
    }
}

public class MonoBehaviour : Behaviour {
    bool awake;
    internal bool live, started;
    internal bool Alive => !destroyed && go.activeInHierarchy && go.InScene;

    internal void Sync () {
        bool alive = Alive;
        if (alive && !awake) {
            awake = true;
            Engine.behaviours.Add (this);
            Call ("Awake");
            alive = Alive;
        }
        bool on = alive && enabled;
        if (on != live) {
            live = on;
            Call (on ? "OnEnable" : "OnDisable");
        }
        if (!alive) StopAllCoroutines ();
    }

    internal void Teardown () {
        if (live) {
            live = false;
            Call ("OnDisable");
        }
        StopAllCoroutines ();
        Engine.behaviours.Remove (this);
    }

    internal object Call (string method) {
        var m = Engine.Method (GetType (), method, 0);
        return m == null ? null : Engine.Invoke (this, m, null);
    }

    public Coroutine StartCoroutine (IEnumerator routine) {
        if (!Alive) {
            Debug.LogError ("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
            return null;
        }
        Coroutine c = new Coroutine (this, routine);
        Engine.routines.Add (c);
        c.Advance ();
        return c;
    }
    public void StopCoroutine (IEnumerator routine) {
        foreach (Coroutine c in Engine.routines.ToArray ()) if (c.owner == this && c.root == routine) c.Stop ();
    }
    public void StopAllCoroutines () {
        foreach (Coroutine c in Engine.routines.ToArray ()) if (c.owner == this) c.Stop ();
    }
}

public class Transform : Component, IEnumerable {
    internal Transform p;
    internal List<Transform> children = new ();
    [SerializeField] Vector3 m_LocalPosition;
    [SerializeField] Vector3 m_LocalScale = Vector3.one;

    public Vector3 localPosition { get => m_LocalPosition; set => m_LocalPosition = value; }
    public Vector3 localScale { get => m_LocalScale; set => m_LocalScale = value; }
    public int childCount => children.Count;
    public IEnumerator GetEnumerator () => children.ToList ().GetEnumerator ();

    public void SetParent (Transform parent) => SetParent (parent, true);
    /// <summary>
    /// worldPositionStays is ignored, so local position and scale are kept as they are; in Unity,
    /// when it is true, they are adjusted so the world position stays the same.
    /// </summary>
    public void SetParent (Transform parent, bool worldPositionStays) {
        Attach (parent);
        go.Refresh ();
    }
    internal void Attach (Transform parent) {
        p?.children.Remove (this);
        p = parent;
        parent?.children.Add (this);
    }
}

public class Animator : Behaviour {
    internal class Event { public string trigger, method; public float length; public Action call; }
    internal List<Event> events = new ();
    readonly Dictionary<string, bool> bools = new ();

    public string lastTrigger { get; private set; }
    /// <summary>
    /// No state machine runs here: a trigger only records its name and schedules the events added
    /// for it, and SetBool values are stored but never read.
    /// </summary>
    public void SetTrigger (string name) {
        lastTrigger = name;
        foreach (Event e in events) if (e.trigger == name) Engine.Schedule (this, e);
    }
    public void SetBool (string name, bool value) => bools[name] = value;
    public void AddEvent (string trigger, float length, string method) => events.Add (new Event { trigger = trigger, length = length, method = method });
    public void AddEvent (string trigger, float length, Action call) => events.Add (new Event { trigger = trigger, length = length, call = call });
    internal override void Cloned (Component source) => events = new (((Animator) source).events);
}

public class AudioSource : Behaviour {
    public int playCount { get; private set; }
    /// <summary>
    /// Play only counts calls and produces no sound, unlike Unity's AudioSource.
    /// </summary>
    public void Play () => playCount++;
}

public class CanvasRenderer : Component { }

public class Texture2D : Object {
    public int width { get; }
    public int height { get; }
    public Texture2D (int width, int height) { this.width = width; this.height = height; }

    internal static Texture2D Decode (byte[] d) => d.Length >= 24 && d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G'
        ? new Texture2D (d[16] << 24 | d[17] << 16 | d[18] << 8 | d[19], d[20] << 24 | d[21] << 16 | d[22] << 8 | d[23]) : new Texture2D (8, 8);
}

public class Sprite : Object {
    public Texture2D texture { get; private set; }
    /// <summary>
    /// The rect, pivot and pixelsPerUnit arguments are ignored; Unity uses them to set the sprite's
    /// area, origin and scale.
    /// </summary>
    public static Sprite Create (Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f) => new Sprite { texture = texture };
}

[Serializable] public struct Vector2 { public float x, y; public Vector2 (float x, float y) { this.x = x; this.y = y; } }
[Serializable] public struct Quaternion { public static Quaternion identity => default; }
[Serializable] public struct Rect {
    public float x, y, width, height;
    public Rect (float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
}
[Serializable] public struct Vector3 {
    public float x, y, z;
    public Vector3 (float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
    public static Vector3 zero => new Vector3 (0, 0, 0);
    public static Vector3 one => new Vector3 (1, 1, 1);
}

public class SerializeField : Attribute { }
public class HideInInspector : Attribute { }
public class HeaderAttribute : Attribute { public HeaderAttribute (string header) { } }
public class TooltipAttribute : Attribute { public TooltipAttribute (string tooltip) { } }
public class RangeAttribute : Attribute { public RangeAttribute (float min, float max) { } }
public class RequireComponent : Attribute {
    public readonly Type m_Type0;
    public RequireComponent (Type requiredComponent) { m_Type0 = requiredComponent; }
}
