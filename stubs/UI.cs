// Stand-in for Unity's UI and events (UnityEngine.UI, UnityEngine.Events): Text, Image, Button, Toggle, UnityEvent, UnityAction.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events {
    public delegate void UnityAction ();
    public delegate void UnityAction<T0> (T0 arg0);

    public abstract class Listeners<A> where A : Delegate {
        protected readonly List<A> calls = new ();
        public void AddListener (A call) => calls.Add (call);
    }

    public class UnityEvent : Listeners<UnityAction> {
        public void Invoke () { foreach (UnityAction call in calls.ToArray ()) call (); }
    }

    public class UnityEvent<T0> : Listeners<UnityAction<T0>> {
        public void Invoke (T0 arg0) { foreach (UnityAction<T0> call in calls.ToArray ()) call (arg0); }
    }
}

namespace UnityEngine.UI {
    using UnityEngine.Events;

    public class Text : MonoBehaviour {
        [SerializeField] string m_Text = "";
        public string text { get => m_Text; set => m_Text = value ?? ""; }
    }

    public class Image : MonoBehaviour {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] float m_FillAmount = 1f;
        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01 (value); }
    }

    public class Selectable : MonoBehaviour {
        [SerializeField] bool m_Interactable = true;
        /// <summary>
        /// Setting interactable here only stores the flag; Unity's Selectable also updates the
        /// control's visual transition state.
        /// </summary>
        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
    }

    public class Button : Selectable {
        public class ButtonClickedEvent : UnityEvent { }
        ButtonClickedEvent m_OnClick = new ButtonClickedEvent ();
        public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }
    }

    public class Toggle : Selectable {
        public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent ();
        [SerializeField] bool m_IsOn;
        public bool isOn {
            get => m_IsOn;
            set {
                if (m_IsOn == value) return;
                m_IsOn = value;
                onValueChanged.Invoke (value);
            }
        }
    }
}
