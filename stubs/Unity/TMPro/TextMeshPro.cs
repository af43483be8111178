// Stand-in for TextMesh Pro (TMPro, not available here): text components that keep their text and style; nothing is drawn.
using System;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;

namespace TMPro
{
    [Flags]
    public enum FontStyles { Normal = 0, Bold = 1 }

    public class TextMeshProUGUI : MonoBehaviour
    {
        [field: SerializeField] public string text { get; set; } = "";
        [field: SerializeField] public Color color { get; set; } = Color.white;
        [field: SerializeField] public float fontSize { get; set; } = 36;
        [field: SerializeField] public FontStyles fontStyle { get; set; }

        /// <summary>Width of the longest line: visible characters (rich-text tags left out) at half the font size each.</summary>
        public float preferredWidth => (text ?? "").Split('\n').Max(line => Regex.Replace(line, "<[^>]*>", "").Length) * fontSize * 0.5f;
    }

    public class TMP_InputField : MonoBehaviour
    {
        [field: SerializeField] public string text { get; set; } = "";
    }
}
