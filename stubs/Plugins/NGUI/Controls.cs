// Replacement for NGUI: controls (checkbox, input, slider), table layout and panel dragging.
using System.Collections.Generic;
using UnityEngine;

// OnClick toggles. Once started, each change sends `functionName` (bool state) to `eventReceiver`, or to
// its own object when none is set; `checkSprite` shows the state through its alpha.
public class UICheckbox : MonoBehaviour
{
    public UIWidget checkSprite;
    public GameObject eventReceiver;
    public string functionName = "OnActivate";
    public bool startsChecked = true;
    bool mChecked = true, mStarted;

    public bool isChecked { get { return mChecked; } set { Set(value); } }

    void Awake() { mChecked = startsChecked; }
    void Start() { mStarted = true; Show(); }
    void OnClick() { Set(!mChecked); }

    void Set(bool state)
    {
        if (!mStarted) { mChecked = startsChecked = state; Show(); return; }
        if (mChecked == state) return;
        mChecked = state;
        Show();
        GameObject receiver = eventReceiver != null ? eventReceiver : gameObject;
        if (!string.IsNullOrEmpty(functionName)) receiver.SendMessage(functionName, mChecked, SendMessageOptions.DontRequireReceiver);
    }

    void Show() { if (checkSprite != null) checkSprite.alpha = mChecked ? 1f : 0f; }
}

// Typed text; it shows on `label` when there is one. OnInput adds what the keyboard typed.
public class UIInput : MonoBehaviour
{
    public UILabel label;
    string mText = "";
    public string text
    {
        get { return mText; }
        set { mText = value ?? ""; if (label != null) label.text = mText; }
    }

    void OnInput(string input) { text = mText + input; }
}

public class UISlider : IgnoreTimeScale
{
    public Vector2 fullSize { get; set; }
}

// Lays out its active children in a grid, left to right then down: `columns` per row (0: all in one row),
// each cell as wide and high as the largest child of its column and row plus `padding` on each side.
public class UITable : MonoBehaviour
{
    public int columns = 1;
    public Vector2 padding;
    public bool sorted;
    public bool hideInactive = true;

    void Start() { Reposition(); }

    public void Reposition()
    {
        var children = new List<Transform>();
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform t = transform.GetChild(i);
            if (!hideInactive || t.gameObject.activeSelf) children.Add(t);
        }
        if (sorted) children.Sort((a, b) => string.CompareOrdinal(a.name, b.name));

        int n = children.Count, cols = columns > 0 ? columns : System.Math.Max(n, 1);
        var bounds = new Bounds[n];
        var widths = new float[cols];
        var heights = new float[(n + cols - 1) / cols];
        for (int i = 0; i < n; i++)
        {
            Bounds b = NGUIMath.CalculateRelativeWidgetBounds(children[i]);
            Vector3 s = children[i].localScale;
            b.min = Vector3.Scale(b.min, s);
            b.max = Vector3.Scale(b.max, s);
            bounds[i] = b;
            widths[i % cols] = Mathf.Max(widths[i % cols], b.size.x);
            heights[i / cols] = Mathf.Max(heights[i / cols], b.size.y);
        }

        float y = 0f;
        for (int row = 0; row * cols < n; row++)
        {
            float x = 0f;
            for (int col = 0; col < cols && row * cols + col < n; col++)
            {
                int i = row * cols + col;
                Vector3 p = children[i].localPosition;
                p.x = x + padding.x - bounds[i].min.x;
                p.y = y - padding.y - bounds[i].max.y;
                children[i].localPosition = p;
                x += widths[col] + 2f * padding.x;
            }
            y -= heights[row] + 2f * padding.y;
        }
    }
}

// Scrolls its contents by moving itself, `scale` per axis, while shifting the clip area of its UIPanel
// the other way so the visible window stays put. ResetPosition goes back to where it started.
public class UIDraggablePanel : IgnoreTimeScale
{
    public Vector3 scale = Vector3.one;
    bool mStartKnown;
    Vector3 mStartPosition;

    void Start() { Remember(); }

    void Remember()
    {
        if (mStartKnown) return;
        mStartKnown = true;
        mStartPosition = transform.localPosition;
    }

    internal void Drag(Vector2 delta) { MoveRelative(Vector3.Scale(delta, scale)); }

    public void ResetPosition()
    {
        Remember();
        MoveRelative(mStartPosition - transform.localPosition);
    }

    internal void MoveRelative(Vector3 offset)
    {
        transform.localPosition = transform.localPosition + offset;
        UIPanel panel = GetComponent<UIPanel>();
        if (panel == null) return;
        Vector4 clip = panel.clipRange;
        clip.x -= offset.x;
        clip.y -= offset.y;
        panel.clipRange = clip;
    }
}

// Drags on this object (e.g. a list row) scroll the draggable panel.
public class UIDragPanelContents : MonoBehaviour
{
    public UIDraggablePanel draggablePanel;
    bool mPressed;

    void OnPress(bool pressed) { mPressed = pressed; }
    void OnDrag(Vector2 delta) { if (mPressed && enabled && draggablePanel != null) draggablePanel.Drag(delta); }
}

// While pressed, drags move `target` by the drag delta, `scale` per axis.
public class UIDragObject : IgnoreTimeScale
{
    public Transform target;
    public Vector3 scale = Vector3.one;
    bool mPressed;

    void OnPress(bool pressed) { mPressed = pressed; }
    void OnDrag(Vector2 delta)
    {
        if (mPressed && target != null) target.localPosition = target.localPosition + Vector3.Scale(delta, scale);
    }
}

// When enabled, scrolls the draggable panel above it so the child nearest the panel's centre sits there.
public class UICenterOnChild : MonoBehaviour
{
    void OnEnable() { Recenter(); }

    public void Recenter()
    {
        UIDraggablePanel drag = null;
        for (Transform t = transform; t != null && drag == null; t = t.parent) drag = t.GetComponent<UIDraggablePanel>();
        if (drag == null || transform.childCount == 0) return;
        Transform pt = drag.transform;
        UIPanel panel = drag.GetComponent<UIPanel>();
        Vector3 centre = panel != null ? new Vector3(panel.clipRange.x, panel.clipRange.y, 0f) : Vector3.zero;

        Vector3 best = Vector3.zero;
        float bestDist = float.MaxValue;
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform child = transform.GetChild(i);
            if (!child.gameObject.activeSelf) continue;
            Vector3 p = pt.InverseTransformPoint(child.position);
            p.z = 0f;
            float d = (p - centre).sqrMagnitude;
            if (d < bestDist) { bestDist = d; best = p; }
        }
        if (bestDist < float.MaxValue) drag.MoveRelative(centre - best);
    }
}

// Moves its panel towards `target` (local position) with `strength`, then stops.
public class SpringPanel : IgnoreTimeScale
{
    public Vector3 target;
    public float strength = 10f;

    void Update()
    {
        UIDraggablePanel drag = GetComponent<UIDraggablePanel>();
        Vector3 now = transform.localPosition;
        Vector3 next = Vector3.Lerp(now, target, strength * Time.deltaTime);
        if ((next - target).sqrMagnitude < 0.0001f) { next = target; enabled = false; }
        if (drag != null) drag.MoveRelative(next - now); else transform.localPosition = next;
    }
}
