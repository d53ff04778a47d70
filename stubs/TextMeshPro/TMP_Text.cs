// Stand-in for TextMesh Pro (TMPro): text components that keep their text and settings and measure it
// plainly (a character is fontSize * 0.5 wide, a line fontSize * 1.15 high); no glyphs, no mesh.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public enum TextAlignmentOptions
    {
        TopLeft = 257, Top = 258, TopRight = 260, TopJustified = 264, TopFlush = 272, TopGeoAligned = 288,
        Left = 513, Center = 514, Right = 516, Justified = 520, Flush = 528, CenterGeoAligned = 544,
        BottomLeft = 1025, Bottom = 1026, BottomRight = 1028, BottomJustified = 1032, BottomFlush = 1040, BottomGeoAligned = 1056,
        BaselineLeft = 2049, Baseline = 2050, BaselineRight = 2052, BaselineJustified = 2056, BaselineFlush = 2064, BaselineGeoAligned = 2080,
        MidlineLeft = 4097, Midline = 4098, MidlineRight = 4100, MidlineJustified = 4104, MidlineFlush = 4112, MidlineGeoAligned = 4128,
        CaplineLeft = 8193, Capline = 8194, CaplineRight = 8196, CaplineJustified = 8200, CaplineFlush = 8208, CaplineGeoAligned = 8224,
        Converted = 65535
    }

    [Flags]
    public enum FontStyles
    {
        Normal = 0, Bold = 1, Italic = 2, Underline = 4, LowerCase = 8, UpperCase = 16, SmallCaps = 32,
        Strikethrough = 64, Superscript = 128, Subscript = 256, Highlight = 512
    }

    public class TMP_TextInfo
    {
        public TMP_Text textComponent;

        public TMP_TextInfo() { }

        public TMP_TextInfo(TMP_Text textComponent)
        {
            this.textComponent = textComponent;
        }
    }

    public abstract class TMP_Text : MaskableGraphic, ILayoutElement
    {
        const float CharWidth = 0.5f;
        const float LineHeight = 1.15f;
        static readonly Regex Tag = new Regex("<[^<>]*>");

        [SerializeField]
        protected string m_text = string.Empty;
        [SerializeField]
        protected float m_fontSize = 36f;

        public float fontSizeMin = 18f;
        public float fontSizeMax = 72f;
        public bool enableAutoSizing;
        public FontStyles fontStyle = FontStyles.Normal;
        public TextAlignmentOptions alignment = TextAlignmentOptions.TopLeft;
        public bool richText = true;
        public bool enableWordWrapping = true;
        public Vector4 margin;
        public float characterSpacing;
        public bool havePropertiesChanged;

        public virtual string text
        {
            get { return m_text; }
            set
            {
                string v = value ?? string.Empty;
                if (m_text != v)
                {
                    m_text = v;
                    havePropertiesChanged = true;
                    SetVerticesDirty();
                    SetLayoutDirty();
                }
            }
        }

        public virtual float preferredWidth
        {
            get { return GetPreferredValues(m_text, 0f, 0f).x; }
        }

        public virtual float preferredHeight
        {
            get { return GetPreferredValues(m_text, RectWidth(), 0f).y; }
        }

        public virtual float minWidth
        {
            get { return 0f; }
        }

        public virtual float flexibleWidth
        {
            get { return -1f; }
        }

        public virtual float minHeight
        {
            get { return 0f; }
        }

        public virtual float flexibleHeight
        {
            get { return -1f; }
        }

        public virtual int layoutPriority
        {
            get { return 0; }
        }

        public virtual void CalculateLayoutInputHorizontal() { }

        public virtual void CalculateLayoutInputVertical() { }

        public void SetText(string sourceText)
        {
            text = sourceText;
        }

        public Vector2 GetPreferredValues()
        {
            return new Vector2(preferredWidth, preferredHeight);
        }

        // width <= 0 means unconstrained; lines wrap at the width less the horizontal margins.
        public Vector2 GetPreferredValues(string text, float width, float height)
        {
            string s = text ?? string.Empty;
            if (richText)
            {
                // Every <...> run is dropped here. TextMesh Pro removes only the tags it
                // recognizes and shows the others as text.
                s = Tag.Replace(s, string.Empty);
            }
            float inner = width > 0f ? Math.Max(0f, width - margin.x - margin.z) : 0f;
            List<string> lines = WrapLines(s, inner);
            int longest = 0;
            foreach (string line in lines)
            {
                longest = Math.Max(longest, line.Length);
            }
            float w = longest * (CurrentFontSize * CharWidth + characterSpacing) + margin.x + margin.z;
            float h = (s.Length == 0 ? 0 : lines.Count) * CurrentFontSize * LineHeight + margin.y + margin.w;
            return new Vector2(w, h);
        }

        float CurrentFontSize
        {
            // Auto-sizing here only clamps the set size to fontSizeMin..fontSizeMax. TextMesh Pro
            // instead searches that range for the size that fits the text in its rect.
            get { return enableAutoSizing ? Mathf.Clamp(m_fontSize, fontSizeMin, fontSizeMax) : m_fontSize; }
        }

        float RectWidth()
        {
            var rt = transform as RectTransform;
            return rt != null ? Math.Max(0f, rt.rect.width - margin.x - margin.z) : 0f;
        }

        List<string> WrapLines(string s, float width)
        {
            var lines = new List<string>();
            float cw = CurrentFontSize * CharWidth + characterSpacing;
            int perLine = width > 0f && enableWordWrapping && cw > 0f ? Math.Max(1, (int)(width / cw)) : int.MaxValue;
            foreach (string paragraph in s.Replace("\r", string.Empty).Split('\n'))
            {
                if (paragraph.Length <= perLine)
                {
                    lines.Add(paragraph);
                    continue;
                }
                var current = new StringBuilder();
                foreach (string word in paragraph.Split(' '))
                {
                    string w = word;
                    while (w.Length > perLine)
                    {
                        if (current.Length > 0)
                        {
                            lines.Add(current.ToString());
                            current.Clear();
                        }
                        lines.Add(w.Substring(0, perLine));
                        w = w.Substring(perLine);
                    }
                    int needed = current.Length == 0 ? w.Length : current.Length + 1 + w.Length;
                    if (needed > perLine && current.Length > 0)
                    {
                        lines.Add(current.ToString());
                        current.Clear();
                    }
                    if (current.Length > 0)
                    {
                        current.Append(' ');
                    }
                    current.Append(w);
                }
                lines.Add(current.ToString());
            }
            return lines;
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TextMeshPro : TMP_Text
    {
    }
}
