// Stand-in for TextMeshPro (namespace TMPro): a text component whose textInfo (words and lines)
// is computed from its text with the rich-text tags left out. Like TextMeshPro's, the info arrays
// are buffers longer than the counts; the spare entries are empty.
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;

namespace TMPro
{
    public enum TextAlignmentOptions
    {
        TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight
    }

    public class TMP_FontAsset : ScriptableObject
    {
    }

    public class TMP_SpriteAsset : ScriptableObject
    {
    }

    public struct TMP_LineInfo
    {
    }

    public struct TMP_WordInfo
    {
        public TMP_Text textComponent;
    }

    public class TMP_TextInfo
    {
        public int wordCount;
        public int lineCount;
        public TMP_LineInfo[] lineInfo;
        public TMP_WordInfo[] wordInfo;
    }

    public class TMP_Text : UnityEngine.UI.Graphic
    {
        string content = "";

        public TMP_FontAsset font;
        public float fontSize = 36;
        public TextAlignmentOptions alignment = TextAlignmentOptions.Left;
        public TMP_SpriteAsset spriteAsset;

        public string text
        {
            get => content;
            set => content = value ?? "";
        }

        public float alpha
        {
            get => color.a;
            set => color.a = value;
        }

        public void SetText(string sourceText) => text = sourceText;

        public TMP_TextInfo textInfo
        {
            get
            {
                // Lines are split only at '\n' and words only at spaces once tags are removed;
                // TextMeshPro's lineCount also counts lines made by word wrapping, so the counts
                // can differ for the same text.
                var lines = Regex.Replace(content, "<[^>]*>", "").Split('\n')
                    .Select(l => l.Split(' ', System.StringSplitOptions.RemoveEmptyEntries).Length).ToArray();
                int wordCount = lines.Sum();
                var words = new TMP_WordInfo[wordCount + 8];
                for (int i = 0; i < wordCount; i++) words[i].textComponent = this;
                return new TMP_TextInfo
                {
                    wordCount = wordCount,
                    lineCount = lines.Length,
                    lineInfo = new TMP_LineInfo[lines.Length + 8],
                    wordInfo = words,
                };
            }
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }
}
