// Stand-in for the Unity engine: UnityEngine.UI.InputField (text with limit and validation; fires onValueChanged, onEndEdit).
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class InputField : Selectable
    {
        public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }
        public enum InputType { Standard, AutoCorrect, Password }
        public enum CharacterValidation { None, Integer, Decimal, Alphanumeric, Name, EmailAddress }
        public enum LineType { SingleLine, MultiLineSubmit, MultiLineNewline }

        [Serializable]
        public class SubmitEvent : UnityEvent<string> { }

        [Serializable]
        public class OnChangeEvent : UnityEvent<string> { }

        [SerializeField] ContentType m_ContentType = ContentType.Standard;
        [SerializeField] InputType m_InputType = InputType.Standard;
        [SerializeField] TouchScreenKeyboardType m_KeyboardType = TouchScreenKeyboardType.Default;
        [SerializeField] LineType m_LineType = LineType.SingleLine;
        [SerializeField] CharacterValidation m_CharacterValidation = CharacterValidation.None;
        [SerializeField] int m_CharacterLimit;
        [SerializeField] SubmitEvent m_OnEndEdit = new SubmitEvent();
        [SerializeField] OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        [SerializeField] protected string m_Text = string.Empty;

        public SubmitEvent onEndEdit
        {
            get { return m_OnEndEdit; }
            set { m_OnEndEdit = value; }
        }

        public OnChangeEvent onValueChanged
        {
            get { return m_OnValueChanged; }
            set { m_OnValueChanged = value; }
        }

        public int characterLimit
        {
            get { return m_CharacterLimit; }
            set { m_CharacterLimit = Math.Max(0, value); }
        }

        /// <summary>
        /// Setting lineType, like inputType and keyboardType below, leaves contentType as it was in
        /// this stub; in Unity these setters switch contentType to Custom (for the line type, only
        /// when it is not Standard or Autocorrected).
        /// </summary>
        public LineType lineType
        {
            get { return m_LineType; }
            set { m_LineType = value; }
        }

        public InputType inputType
        {
            get { return m_InputType; }
            set { m_InputType = value; }
        }

        public TouchScreenKeyboardType keyboardType
        {
            get { return m_KeyboardType; }
            set { m_KeyboardType = value; }
        }

        /// <summary>Setting the content type sets line type, input type, keyboard and validation to match (as in Unity).</summary>
        public ContentType contentType
        {
            get { return m_ContentType; }
            set
            {
                m_ContentType = value;
                switch (value)
                {
                    // Standard and Autocorrected also force a single line here, through Enforce,
                    // whereas Unity leaves the line type alone for these two content types.
                    case ContentType.Standard: Enforce(InputType.Standard, TouchScreenKeyboardType.Default, CharacterValidation.None); break;
                    case ContentType.Autocorrected: Enforce(InputType.AutoCorrect, TouchScreenKeyboardType.Default, CharacterValidation.None); break;
                    case ContentType.IntegerNumber: Enforce(InputType.Standard, TouchScreenKeyboardType.NumberPad, CharacterValidation.Integer); break;
                    case ContentType.DecimalNumber: Enforce(InputType.Standard, TouchScreenKeyboardType.NumbersAndPunctuation, CharacterValidation.Decimal); break;
                    case ContentType.Alphanumeric: Enforce(InputType.Standard, TouchScreenKeyboardType.ASCIICapable, CharacterValidation.Alphanumeric); break;
                    case ContentType.Name: Enforce(InputType.Standard, TouchScreenKeyboardType.Default, CharacterValidation.Name); break;
                    case ContentType.EmailAddress: Enforce(InputType.Standard, TouchScreenKeyboardType.EmailAddress, CharacterValidation.EmailAddress); break;
                    case ContentType.Password: Enforce(InputType.Password, TouchScreenKeyboardType.Default, CharacterValidation.None); break;
                    case ContentType.Pin: Enforce(InputType.Password, TouchScreenKeyboardType.NumberPad, CharacterValidation.Integer); break;
                }
            }
        }

        void Enforce(InputType input, TouchScreenKeyboardType keyboard, CharacterValidation validation)
        {
            m_LineType = LineType.SingleLine;
            m_InputType = input;
            m_KeyboardType = keyboard;
            m_CharacterValidation = validation;
        }

        /// <summary>Setting the text strips what the line type and validation forbid, cuts it to the limit and fires onValueChanged.</summary>
        public string text
        {
            get { return m_Text; }
            set
            {
                if (m_Text == value)
                    return;
                if (value == null)
                    value = "";
                value = value.Replace("\0", string.Empty);
                if (m_LineType == LineType.SingleLine)
                    value = value.Replace("\n", "").Replace("\t", "");
                string result = "";
                foreach (char c in value)
                {
                    if (m_CharacterLimit > 0 && result.Length >= m_CharacterLimit)
                        break;
                    if (IsValidChar(result, c))
                        result += c;
                }
                m_Text = result;
                m_OnValueChanged.Invoke(m_Text);
            }
        }

        bool IsValidChar(string current, char c)
        {
            switch (m_CharacterValidation)
            {
                case CharacterValidation.Integer:
                    return (c >= '0' && c <= '9') || (c == '-' && current.Length == 0);
                case CharacterValidation.Decimal:
                    return (c >= '0' && c <= '9') || (c == '-' && current.Length == 0) || (c == '.' && current.IndexOf('.') < 0);
                case CharacterValidation.Alphanumeric:
                    return (c >= '0' && c <= '9') || (c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z');
                // Name and EmailAddress reach this default and accept every character in this
                // stub, unlike Unity, which limits the characters allowed for both and capitalizes
                // names.
                default:
                    return true;
            }
        }

    }
}
