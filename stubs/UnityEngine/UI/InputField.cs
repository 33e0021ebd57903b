// Stand-in for Unity's UnityEngine.UI.InputField: text with change/end-edit events, focus, and typing from Input.inputString while focused.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class InputField : Selectable
    {
        /// <summary>
        /// Unity's ContentType has more members (such as IntegerNumber, EmailAddress and Pin) than
        /// the two declared here.
        /// </summary>
        public enum ContentType { Standard, Password }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        [Serializable] public class SubmitEvent : UnityEvent<string> { }

        private static InputField s_Focused;
        internal static void ClearFocus() { s_Focused = null; }

        [SerializeField] protected string m_Text = "";
        [SerializeField] private OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        [SerializeField] private SubmitEvent m_OnEndEdit = new SubmitEvent();
        [NonSerialized] private bool m_Focused, m_ActivateNext;

        public Text textComponent;
        public Graphic placeholder;
        public ContentType contentType = ContentType.Standard;

        public OnChangeEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        public SubmitEvent onEndEdit { get { return m_OnEndEdit; } set { m_OnEndEdit = value; } }
        public bool isFocused { get { return m_Focused; } }

        public string text
        {
            get { return m_Text; }
            set
            {
                value = value ?? "";
                if (value == m_Text) return;
                m_Text = value;
                UpdateLabel();
                m_OnValueChanged.Invoke(m_Text);
            }
        }

        // The text child shows the text (masked for passwords); the placeholder shows only while empty.
        private void UpdateLabel()
        {
            if (textComponent != null)
                textComponent.text = contentType == ContentType.Password ? new string('*', m_Text.Length) : m_Text;
            if (placeholder != null) placeholder.enabled = m_Text.Length == 0;
        }

        protected virtual void OnEnable() { UpdateLabel(); }
        protected virtual void OnDisable() { DeactivateInputField(); }

        // As in the engine, the field takes focus in its next LateUpdate, not at once.
        public void ActivateInputField()
        {
            if (!m_Focused && IsActive() && IsInteractable()) m_ActivateNext = true;
        }

        private void Focus()
        {
            if (s_Focused != null && s_Focused != this) s_Focused.DeactivateInputField();
            s_Focused = this;
            m_Focused = true;
        }

        // Losing focus ends the edit: onEndEdit hears the final text.
        public void DeactivateInputField()
        {
            m_ActivateNext = false;
            if (!m_Focused) return;
            m_Focused = false;
            if (ReferenceEquals(s_Focused, this)) s_Focused = null;
            m_OnEndEdit.Invoke(m_Text);
        }

        public override void Select() { base.Select(); ActivateInputField(); }
        /// <summary>
        /// Unity's InputField also runs Selectable's own OnSelect and OnDeselect, which update its
        /// transition state; these overrides skip the base calls.
        /// </summary>
        public override void OnSelect(BaseEventData eventData) { ActivateInputField(); }
        public override void OnDeselect(BaseEventData eventData) { DeactivateInputField(); }

        // Typed characters arrive through Input.inputString and go at the end: backspace deletes, Enter ends the edit.
        protected virtual void LateUpdate()
        {
            // Typed characters always go at the end of the text here, whereas Unity's field
            // inserts them at the caret and reads key events rather than Input.inputString.
            if (m_ActivateNext) { m_ActivateNext = false; if (!m_Focused && IsActive() && IsInteractable()) Focus(); return; }
            if (!m_Focused) return;
            string typed = Input.inputString;
            if (string.IsNullOrEmpty(typed)) return;
            string s = m_Text;
            bool end = false;
            foreach (char c in typed)
            {
                if (c == '\b') { if (s.Length > 0) s = s.Remove(s.Length - 1); }
                else if (c == '\n' || c == '\r') { end = true; break; }
                else if (c != '\t') s += c;
            }
            text = s;
            if (end) DeactivateInputField();
        }
    }
}
