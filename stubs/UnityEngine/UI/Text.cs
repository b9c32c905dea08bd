// Stand-in for the Unity engine: UnityEngine.UI.Text (holds the string; preferred sizes are estimates).
namespace UnityEngine.UI
{
    public class Text : MaskableGraphic
    {
        [SerializeField] protected string m_Text = string.Empty;
        [SerializeField] Font m_Font = Font.ArtDefault; // as Unity gives a new Text: its built-in Arial
        [SerializeField] int m_FontSize = 14;

        public virtual string text
        {
            get { return m_Text; }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    if (string.IsNullOrEmpty(m_Text))
                        return;
                    m_Text = "";
                    SetVerticesDirty();
                }
                else if (m_Text != value)
                {
                    m_Text = value;
                    SetVerticesDirty();
                    SetLayoutDirty();
                }
            }
        }

        public Font font
        {
            get { return m_Font; }
            set { m_Font = value; SetAllDirty(); }
        }

        public int fontSize
        {
            get { return m_FontSize; }
            set { m_FontSize = value; SetAllDirty(); }
        }

        public void FontTextureChanged()
        {
            SetAllDirty();
        }

        /// <summary>Rich-text tags do not take room on screen.</summary>
        string VisibleText()
        {
            string s = m_Text ?? "";
            return System.Text.RegularExpressions.Regex.Replace(s, "</?(b|i|size|color|material|quad)(=[^>]*)?>", "");
        }

        /// <summary>Estimate: widest line, a wide (CJK) character one font size, others half of it.</summary>
        public virtual float preferredWidth
        {
            get
            {
                float widest = 0f;
                foreach (string line in VisibleText().Split('\n'))
                {
                    float w = 0f;
                    foreach (char c in line)
                        w += c >= 0x2E80 ? m_FontSize : m_FontSize * 0.5f;
                    if (w > widest) widest = w;
                }
                return widest;
            }
        }

        /// <summary>Estimate: one font size per line, wrapping at the rect width.</summary>
        public virtual float preferredHeight
        {
            get
            {
                RectTransform rt = rectTransform;
                float width = rt != null ? rt.rect.width : 0f;
                int lines = 0;
                foreach (string line in VisibleText().Split('\n'))
                {
                    float w = 0f;
                    foreach (char c in line)
                        w += c >= 0x2E80 ? m_FontSize : m_FontSize * 0.5f;
                    lines += width > 0f ? System.Math.Max(1, (int)System.Math.Ceiling(w / width)) : 1;
                }
                return lines * m_FontSize;
            }
        }
    }
}
