// Stand-in for the text library's input field (TMPro.TMP_InputField): the text with its character and
// line limits, and the value-changed, end-edit and submit events. Typing is a host part: the host
// sets text as typing would, then raises onEndEdit with the text, as leaving the field does.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_InputField : Selectable
    {
        [Serializable]
        public class OnChangeEvent : UnityEvent<string>
        {
            public OnChangeEvent()
            {
            }
        }

        [Serializable]
        public class SubmitEvent : UnityEvent<string>
        {
            public SubmitEvent()
            {
            }
        }

        [SerializeField]
        private string m_Text = string.Empty;

        [SerializeField]
        private int m_CharacterLimit = 0;

        [SerializeField]
        private int m_LineLimit = 0;

        [SerializeField]
        private OnChangeEvent m_OnValueChanged = new OnChangeEvent();

        [SerializeField]
        private SubmitEvent m_OnEndEdit = new SubmitEvent();

        [SerializeField]
        private SubmitEvent m_OnSubmit = new SubmitEvent();

        public OnChangeEvent onValueChanged
        {
            get { return m_OnValueChanged; }
            set { m_OnValueChanged = value; }
        }

        public SubmitEvent onEndEdit
        {
            get { return m_OnEndEdit; }
            set { m_OnEndEdit = value; }
        }

        public SubmitEvent onSubmit
        {
            get { return m_OnSubmit; }
            set { m_OnSubmit = value; }
        }

        /// <summary>Setting a different text raises onValueChanged with the text as kept (after the limits).</summary>
        public string text
        {
            get { return m_Text; }
            set { SetText(value, true); }
        }

        /// <summary>At most this many characters (0: no limit); a longer text is cut when it is set.</summary>
        public int characterLimit
        {
            get { return m_CharacterLimit; }
            set
            {
                m_CharacterLimit = value;
                SetText(m_Text, true);
            }
        }

        /// <summary>At most this many lines (0: no limit); further lines are dropped when the text is set.</summary>
        public int lineLimit
        {
            get { return m_LineLimit; }
            set
            {
                m_LineLimit = value;
                SetText(m_Text, true);
            }
        }

        private void SetText(string input, bool notify)
        {
            string value = Limit(input ?? string.Empty);
            if (value == m_Text)
            {
                return;
            }
            m_Text = value;
            if (notify)
            {
                m_OnValueChanged.Invoke(value);
            }
        }

        private string Limit(string value)
        {
            if (m_LineLimit > 0)
            {
                string[] lines = value.Split('\n');
                if (lines.Length > m_LineLimit)
                {
                    value = string.Join("\n", lines, 0, m_LineLimit);
                }
            }
            if (m_CharacterLimit > 0 && value.Length > m_CharacterLimit)
            {
                value = value.Substring(0, m_CharacterLimit);
            }
            return value;
        }
    }
}
