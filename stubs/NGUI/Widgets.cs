// Stand-in for NGUI's widgets and controls (UIWidget with anchors, UISprite, UILabel, UITexture, UIRoot, UIAtlas, UIFont, UIButton, UIToggle, UIInput, UIProgressBar, UISlider): they hold their values; nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    /// <summary>One edge's anchor: the edge sits at relative (0 = target's left/bottom, 1 = right/top) across the target, plus absolute pixels.</summary>
    [Serializable]
    public class AnchorPoint
    {
        public Transform target;
        public float relative;
        public int absolute;
        public AnchorPoint() { }
        public AnchorPoint(float relative) { this.relative = relative; }
    }

    [SerializeField] Color mColor = Color.white;
    [SerializeField] int mWidth = 100;
    [SerializeField] int mHeight = 100;
    [SerializeField] int mDepth;
    public AnchorPoint leftAnchor = new AnchorPoint(0f);
    public AnchorPoint rightAnchor = new AnchorPoint(1f);
    public AnchorPoint bottomAnchor = new AnchorPoint(0f);
    public AnchorPoint topAnchor = new AnchorPoint(1f);
    string mAppliedAnchors;

    public Color color { get { return mColor; } set { mColor = value; } }
    public int width { get { return mWidth; } set { mWidth = value; } }
    public int height { get { return mHeight; } set { mHeight = value; } }
    public int depth { get { return mDepth; } set { mDepth = value; } }

    public bool isAnchored { get { return leftAnchor.target || rightAnchor.target || bottomAnchor.target || topAnchor.target; } }

    /// <summary>Places and sizes the widget (centre pivot) on each axis whose two edges are anchored. Target rectangles come from the
    /// target's UIWidget, or from the UIRoot's screen; their scale is taken to be that of the widget's parent.</summary>
    public void UpdateAnchors()
    {
        mAppliedAnchors = AnchorKey();
        var pos = transform.localPosition;
        float a, b;
        if (Edges(leftAnchor, rightAnchor, true, out a, out b)) { mWidth = Mathf.RoundToInt(b - a); pos.x = (a + b) / 2f; }
        if (Edges(bottomAnchor, topAnchor, false, out a, out b)) { mHeight = Mathf.RoundToInt(b - a); pos.y = (a + b) / 2f; }
        transform.localPosition = pos;
    }

    // Anchors apply when the widget is enabled, and again whenever their values change; a tween moving the widget is left alone.
    protected virtual void OnEnable() { if (isAnchored) UpdateAnchors(); }
    protected virtual void Update() { if (isAnchored && AnchorKey() != mAppliedAnchors) UpdateAnchors(); }

    string AnchorKey()
    {
        Func<AnchorPoint, string> k = p => (p.target ? p.target.GetInstanceID() : 0) + ":" + p.relative + ":" + p.absolute + ";";
        return k(leftAnchor) + k(rightAnchor) + k(bottomAnchor) + k(topAnchor);
    }

    bool Edges(AnchorPoint lo, AnchorPoint hi, bool x, out float a, out float b)
    {
        a = b = 0f;
        if (!lo.target || !hi.target) return false;
        a = Edge(lo, x);
        b = Edge(hi, x);
        return true;
    }

    float Edge(AnchorPoint p, bool x)
    {
        var centre = transform.parent != null ? transform.parent.InverseTransformPoint(p.target.position) : p.target.position;
        float size = 0f;
        var w = p.target.GetComponent<UIWidget>();
        var root = p.target.GetComponent<UIRoot>();
        if (w != null) size = x ? w.width : w.height;
        else if (root != null) size = x ? root.activeHeight * Screen.width / (float)Screen.height : root.activeHeight;
        return (x ? centre.x : centre.y) - size / 2f + p.relative * size + p.absolute;
    }
}

public class UISpriteData
{
    public string name;
    public int width, height;
}

public class UIAtlas : MonoBehaviour
{
    public List<UISpriteData> spriteList = new List<UISpriteData>();

    public UISpriteData GetSprite(string name) { return spriteList.Find(s => s.name == name); }

    /// <summary>The project's patch: reload the atlas for the current multiresolution set. Nothing is drawn here, so nothing changes.</summary>
    public void ForceUpdateMultiresolution() { }
}

public class UIFont : MonoBehaviour
{
    public UIFont replacement;
}

public class UISprite : UIWidget
{
    public UIAtlas atlas;
    [SerializeField] string mSpriteName;

    public string spriteName { get { return mSpriteName; } set { mSpriteName = value; } }

    /// <summary>The atlas entry for spriteName; null without an atlas or entry.</summary>
    public UISpriteData GetAtlasSprite() { return atlas != null ? atlas.GetSprite(mSpriteName) : null; }
}

public class UILabel : UIWidget
{
    [SerializeField] string mText = "";

    public string text { get { return mText; } set { mText = value ?? ""; } }
}

public class UITexture : UIWidget
{
    [SerializeField] Texture mTexture;
    [SerializeField] Shader mShader;

    public Texture mainTexture { get { return mTexture; } set { mTexture = value; } }
    public Shader shader { get { return mShader; } set { mShader = value; } }
}

/// <summary>Scales the UI so that activeHeight UI units fill the screen height (localScale 2/activeHeight, as for an orthographic camera of size 1).</summary>
public class UIRoot : MonoBehaviour
{
    public enum Scaling { Flexible, Constrained, ConstrainedOnMobiles }

    public Scaling scalingStyle = Scaling.Flexible;
    public int manualWidth = 1280;
    public int manualHeight = 720;

    public int activeHeight { get { return scalingStyle == Scaling.Flexible || manualHeight <= 0 ? Screen.height : manualHeight; } }

    void Update()
    {
        float s = 2f / activeHeight;
        transform.localScale = new Vector3(s, s, s);
    }
}

/// <summary>A click (OnClick message) runs onClick while the button is enabled. The state colours are kept, not shown.</summary>
public class UIButton : MonoBehaviour
{
    public List<EventDelegate> onClick = new List<EventDelegate>();
    public Color defaultColor = Color.white;
    public Color hover = Color.white;
    public Color pressed = Color.white;
    public Color disabledColor = Color.white;

    void OnClick() { if (enabled) EventDelegate.Execute(onClick); }
}

/// <summary>A check box: a click flips value; a change runs onChange.</summary>
public class UIToggle : MonoBehaviour
{
    public List<EventDelegate> onChange = new List<EventDelegate>();
    [SerializeField] bool mValue;

    public bool value
    {
        get { return mValue; }
        set { if (mValue == value) return; mValue = value; EventDelegate.Execute(onChange); }
    }

    void OnClick() { if (enabled) value = !value; }
}

/// <summary>A text field; the host types into it with NGUIHost.Type.</summary>
public class UIInput : MonoBehaviour
{
    [SerializeField] string mValue = "";

    public string value { get { return mValue; } set { mValue = value ?? ""; } }
}

/// <summary>A 0..1 value; a change runs onChange.</summary>
public class UIProgressBar : MonoBehaviour
{
    public List<EventDelegate> onChange = new List<EventDelegate>();
    [SerializeField] float mValue = 1f;

    public float value
    {
        get { return mValue; }
        set { value = Mathf.Clamp01(value); if (mValue == value) return; mValue = value; EventDelegate.Execute(onChange); }
    }
}

public class UISlider : UIProgressBar { }
