// Stand-in for NGUI's sprite widgets (UISprite, UITexture, UI2DSprite) and UIAtlas: they hold what the scripts set.
using System.Collections.Generic;
using UnityEngine;

public class UISprite : UIWidget
{
    public UIAtlas atlas;
    public string spriteName;
    public float fillAmount = 1f;
    [SerializeField] bool mGrayScale;

    /// <summary>Whether the sprite is drawn in shades of grey (set with GrayScale).</summary>
    public bool isGrayScale { get { return mGrayScale; } }

    public void GrayScale(bool gray) { mGrayScale = gray; }
}

public class UITexture : UIWidget
{
    public Texture mainTexture;

    /// <summary>Sizes the widget to its texture.</summary>
    public override void MakePixelPerfect()
    {
        if (mainTexture == null) return;
        width = mainTexture.width;
        height = mainTexture.height;
    }
}

public class UI2DSprite : UIWidget
{
    public Sprite sprite2D;
}

/// <summary>An atlas: the names of the sprites it holds (a view lists them in "spriteNames").</summary>
public class UIAtlas : MonoBehaviour
{
    public List<string> spriteNames = new List<string>();

    public BetterList<string> GetListOfSprites()
    {
        BetterList<string> list = new BetterList<string>();
        if (spriteNames != null)
            foreach (string n in spriteNames) list.Add(n);
        return list;
    }
}
