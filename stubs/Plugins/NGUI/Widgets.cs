// Replacement for NGUI: widgets (label, sprites, texture), panel, atlas, font, anchor, sprite animation; they hold their values.
using UnityEngine;

// A widget's size is its transform's localScale (NGUI 2 style), centred on the transform: see NGUIMath.
public class UIWidget : MonoBehaviour
{
    public Color color = Color.white;
    public float alpha { get { return color.a; } set { Color c = color; c.a = value; color = c; } }
    public virtual Texture mainTexture { get; set; }
}

public class UILabel : UIWidget
{
    string mText = "";
    public string text { get { return mText; } set { mText = value ?? ""; } }
    public Color effectColor = Color.black;
}

public class UISprite : UIWidget
{
    public UIAtlas atlas;
    public string spriteName = "";
}

public class UISlicedSprite : UISprite { }

public class UITexture : UIWidget
{
    Texture mTexture;
    public Material material;
    // The texture is the material's when there is one, as NGUI draws the texture through it.
    public override Texture mainTexture
    {
        get { return material != null ? material.mainTexture : mTexture; }
        set { mTexture = value; if (material != null) material.mainTexture = value; }
    }
}

public class UIDrawCall : MonoBehaviour
{
    public enum Clipping { None, HardClip, AlphaClip, SoftClip }
}

public class UIPanel : MonoBehaviour
{
    public UIDrawCall.Clipping clipping = UIDrawCall.Clipping.None;
    // Centre x, y and size width, height of the clipped area, in the panel's local space.
    public Vector4 clipRange;
}

public class UIAtlas : MonoBehaviour
{
    UIAtlas mReplacement;
    // Widgets that use a reference atlas draw with its replacement (e.g. the SD or HD atlas).
    public UIAtlas replacement { get { return mReplacement; } set { mReplacement = value == this ? null : value; } }
}

public class UIFont : MonoBehaviour
{
    UIFont mReplacement;
    public UIFont replacement { get { return mReplacement; } set { mReplacement = value == this ? null : value; } }
}

public class UIAnchor : MonoBehaviour
{
    public enum Side { BottomLeft, Left, TopLeft, Top, TopRight, Right, BottomRight, Bottom, Center }
    public Side side = Side.Center;
}

// Plays frames by switching its sprite's name: namePrefix + frame number, framesPerSecond, frameCount frames.
public class UISpriteAnimation : MonoBehaviour
{
    public string namePrefix = "";
    public int framesPerSecond = 30;
    public int frameCount;
    public bool loop = true;
    public int frame { get; private set; }
    public bool isPlaying { get; private set; } = true;
    float mDelta;

    public void Reset()
    {
        frame = 0;
        mDelta = 0f;
        isPlaying = true;
        Show();
    }

    void Update()
    {
        if (!isPlaying || frameCount <= 0 || framesPerSecond <= 0) return;
        mDelta += Time.deltaTime;
        float rate = 1f / framesPerSecond;
        while (mDelta >= rate && isPlaying)
        {
            mDelta -= rate;
            if (frame + 1 < frameCount) frame++;
            else if (loop) frame = 0;
            else isPlaying = false;
        }
        Show();
    }

    void Show()
    {
        UISprite sprite = GetComponent<UISprite>();
        if (sprite != null && frameCount > 0) sprite.spriteName = namePrefix + frame;
    }
}
