// Stand-in for NGUI's UILabel: holds its text, font and colours; a freely resizing label takes its size from its text.
using UnityEngine;

public class UILabel : UIWidget
{
    public enum Overflow { ShrinkContent, ClampContent, ResizeFreely, ResizeHeight }

    [SerializeField] string mText = "";
    public Font trueTypeFont;
    public int fontSize = 16;
    public Overflow overflowMethod = Overflow.ShrinkContent;
    public Color effectColor = Color.black;

    public string text
    {
        get { return mText; }
        set { mText = value ?? ""; }
    }

    string[] lines { get { return mText.Replace("\r", "").Split('\n'); } }

    /// <summary>A freely resizing label is as wide as its longest line (half a font size per character).</summary>
    public override int width
    {
        get
        {
            if (overflowMethod != Overflow.ResizeFreely) return base.width;
            int longest = 0;
            foreach (string l in lines) longest = Mathf.Max(longest, l.Length);
            return Mathf.Max(2, Mathf.CeilToInt(longest * fontSize * 0.5f));
        }
        set { base.width = value; }
    }

    /// <summary>A freely resizing (or height-resizing) label is as tall as its lines.</summary>
    public override int height
    {
        get
        {
            if (overflowMethod != Overflow.ResizeFreely && overflowMethod != Overflow.ResizeHeight) return base.height;
            return Mathf.Max(2, lines.Length * fontSize);
        }
        set { base.height = value; }
    }
}
