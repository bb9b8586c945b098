// Stand-in for TextMeshPro (TMPro): TMP_Text / TextMeshProUGUI keep text, colour, font size and
// alignment (TMP's bit values); GetRenderedValues estimates the text's size from its characters.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    /// <summary>TMP's values: horizontal bits Left 1, Center 2; vertical Middle 512.</summary>
    public enum TextAlignmentOptions
    {
        Left = 513,
        Center = 514
    }

    public class TMP_Text : Graphic
    {
        static readonly Regex richTextTag = new Regex("<[^<>]*>");

        string m_text = "";
        float m_fontSize = 36f;
        TextAlignmentOptions m_textAlignment = TextAlignmentOptions.Center;

        public string text
        {
            get { return m_text; }
            set { m_text = value ?? ""; }
        }

        public float fontSize
        {
            get { return m_fontSize; }
            set { m_fontSize = value; }
        }

        public TextAlignmentOptions alignment
        {
            get { return m_textAlignment; }
            internal set { m_textAlignment = value; }
        }

        /// <summary>
        /// Width and height of the rendered text: each character is fontSize × 0.5 wide (CJK and
        /// full-width ones fontSize × 1), each line fontSize high; rich-text tags take no room.
        /// With onlyVisibleCharacters, white space at the ends of lines and blank lines at the ends
        /// of the text do not count. (0, 0) for empty text.
        /// </summary>
        public Vector2 GetRenderedValues(bool onlyVisibleCharacters)
        {
            var plain = richTextTag.Replace(m_text, "").Replace("\r", "");
            var lines = new List<string>(plain.Split('\n'));
            if (onlyVisibleCharacters)
            {
                for (int i = 0; i < lines.Count; i++)
                {
                    lines[i] = lines[i].Trim();
                }
                while (lines.Count > 0 && lines[0].Length == 0)
                {
                    lines.RemoveAt(0);
                }
                while (lines.Count > 0 && lines[lines.Count - 1].Length == 0)
                {
                    lines.RemoveAt(lines.Count - 1);
                }
            }
            if (lines.Count == 0 || lines.Count == 1 && lines[0].Length == 0)
            {
                return new Vector2(0f, 0f);
            }
            float width = 0f;
            foreach (var line in lines)
            {
                float w = 0f;
                foreach (char c in line)
                {
                    w += IsFullWidth(c) ? 1f : 0.5f;
                }
                width = Math.Max(width, w);
            }
            return new Vector2(width * m_fontSize, lines.Count * m_fontSize);
        }

        static bool IsFullWidth(char c)
        {
            return c >= 0x1100 && c <= 0x115F
                || c >= 0x2E80 && c <= 0xA4CF
                || c >= 0xAC00 && c <= 0xD7A3
                || c >= 0xF900 && c <= 0xFAFF
                || c >= 0xFE30 && c <= 0xFE4F
                || c >= 0xFF00 && c <= 0xFF60
                || c >= 0xFFE0 && c <= 0xFFE6;
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }
}
