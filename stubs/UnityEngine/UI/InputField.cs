// Stand-in for Unity's UnityEngine.UI.InputField: text with change/end-edit events, focus, and typing from Input.inputString while focused.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class InputField : Selectable, ISubmitHandler
    {
        public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }
        public enum LineType { SingleLine, MultiLineSubmit, MultiLineNewline }
        public enum InputType { Standard, AutoCorrect, Password }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        [Serializable] public class SubmitEvent : UnityEvent<string> { }

        private static InputField s_Focused;
        internal static void ClearFocus() { s_Focused = null; }

        [SerializeField] protected string m_Text = "";
        [SerializeField] private int m_CharacterLimit;
        [SerializeField] private OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        [SerializeField] private SubmitEvent m_OnEndEdit = new SubmitEvent();
        [NonSerialized] private bool m_Focused, m_ActivateNext;
        private int m_Caret;

        public Text textComponent;
        public Graphic placeholder;
        public ContentType contentType = ContentType.Standard;
        public LineType lineType = LineType.SingleLine;
        public InputType inputType = InputType.Standard;
        public bool readOnly;
        public char asteriskChar = '*';

        public OnChangeEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        public SubmitEvent onEndEdit { get { return m_OnEndEdit; } set { m_OnEndEdit = value; } }
        public bool isFocused { get { return m_Focused; } }
        public bool multiLine { get { return lineType != LineType.SingleLine; } }

        public int characterLimit
        {
            get { return m_CharacterLimit; }
            set { m_CharacterLimit = Math.Max(0, value); SetText(m_Text, true); }
        }

        public int caretPosition
        {
            get { return m_Caret; }
            set { m_Caret = Mathf.Clamp(value, 0, m_Text.Length); }
        }

        public string text { get { return m_Text; } set { SetText(value, true); } }
        public void SetTextWithoutNotify(string input) { SetText(input, false); }

        private void SetText(string value, bool notify)
        {
            value = value ?? "";
            if (m_CharacterLimit > 0 && value.Length > m_CharacterLimit) value = value.Substring(0, m_CharacterLimit);
            if (value == m_Text) return;
            m_Text = value;
            m_Caret = Math.Min(m_Caret, m_Text.Length);
            UpdateLabel();
            if (notify) m_OnValueChanged.Invoke(m_Text);
        }

        // The text child shows the text (masked for passwords); the placeholder shows only while empty.
        public void ForceLabelUpdate() { UpdateLabel(); }
        private void UpdateLabel()
        {
            if (textComponent != null)
                textComponent.text = contentType == ContentType.Password || inputType == InputType.Password ? new string(asteriskChar, m_Text.Length) : m_Text;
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
            m_Caret = m_Text.Length;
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
        public override void OnSelect(BaseEventData eventData) { ActivateInputField(); }
        public override void OnDeselect(BaseEventData eventData) { DeactivateInputField(); }
        public virtual void OnSubmit(BaseEventData eventData) { ActivateInputField(); }

        public void MoveTextEnd(bool shift) { m_Caret = m_Text.Length; }
        public void MoveTextStart(bool shift) { m_Caret = 0; }

        // Typed characters arrive through Input.inputString: backspace deletes, Enter ends a single-line edit.
        protected virtual void LateUpdate()
        {
            if (m_ActivateNext) { m_ActivateNext = false; if (!m_Focused && IsActive() && IsInteractable()) Focus(); return; }
            if (!m_Focused || readOnly) return;
            string typed = Input.inputString;
            if (string.IsNullOrEmpty(typed)) return;
            string s = m_Text;
            int caret = Mathf.Clamp(m_Caret, 0, s.Length);
            bool end = false;
            foreach (char c in typed)
            {
                if (c == '\b') { if (caret > 0) { s = s.Remove(caret - 1, 1); caret--; } continue; }
                if (c == '\n' || c == '\r')
                {
                    if (lineType != LineType.MultiLineNewline) { end = true; break; }
                }
                else if (c == '\t' || !Accepts(s, caret, c)) continue;
                if (m_CharacterLimit > 0 && s.Length >= m_CharacterLimit) continue;
                s = s.Insert(caret, c == '\r' ? "\n" : c.ToString());
                caret++;
            }
            m_Caret = caret;
            SetText(s, true);
            m_Caret = Math.Min(caret, m_Text.Length);
            if (end) DeactivateInputField();
        }

        private bool Accepts(string s, int pos, char c)
        {
            switch (contentType)
            {
                case ContentType.IntegerNumber:
                    return char.IsDigit(c) || (c == '-' && pos == 0 && !s.Contains("-"));
                case ContentType.DecimalNumber:
                    return char.IsDigit(c) || (c == '-' && pos == 0 && !s.Contains("-")) || (c == '.' && !s.Contains("."));
                case ContentType.Pin:
                    return char.IsDigit(c);
                case ContentType.Alphanumeric:
                    return char.IsLetterOrDigit(c);
                default:
                    return true;
            }
        }
    }
}
