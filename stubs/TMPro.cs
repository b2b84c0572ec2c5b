// Stand-in for TextMesh Pro: text components that keep what they are given and draw nothing.
using UnityEngine;

namespace TMPro
{
    public enum TextAlignmentOptions { Center }

    public class TMP_Text : Component
    {
        public string text;
        public float fontSize;
        public Color32 color;
        public TextAlignmentOptions alignment;
        public void SetText(string value) => text = value;
    }

    public class TextMeshPro : TMP_Text { }

    public class TextMeshProUGUI : TMP_Text { }
}
