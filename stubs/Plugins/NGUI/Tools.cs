// Replacement for NGUI: NGUITools and NGUIMath helpers.
using System.Globalization;
using UnityEngine;

public static class NGUITools
{
    // A copy of the prefab under parent, on the parent's layer, with its local transform reset.
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        GameObject go = (GameObject)Object.Instantiate(prefab);
        if (parent != null)
        {
            Transform t = go.transform;
            t.parent = parent.transform;
            t.localPosition = Vector3.zero;
            t.localRotation = Quaternion.identity;
            t.localScale = Vector3.one;
            go.layer = parent.layer;
        }
        return go;
    }

    // A box collider (reused if there is one) around the widgets of the object, flat in z.
    public static BoxCollider AddWidgetCollider(GameObject go)
    {
        if (go == null) return null;
        BoxCollider box = go.GetComponent<BoxCollider>();
        if (box == null) box = go.AddComponent<BoxCollider>();
        Bounds b = NGUIMath.CalculateRelativeWidgetBounds(go.transform);
        box.isTrigger = true;
        box.center = b.center;
        box.size = new Vector3(b.size.x, b.size.y, 0f);
        return box;
    }

    // "rrggbb" read from offset; digits that are not hex count as 0.
    public static Color ParseColor(string text, int offset)
    {
        return new Color(Hex(text, offset) / 255f, Hex(text, offset + 2) / 255f, Hex(text, offset + 4) / 255f, 1f);
    }

    static int Hex(string text, int at)
    {
        int v;
        return text != null && at + 2 <= text.Length && int.TryParse(text.Substring(at, 2), NumberStyles.HexNumber, null, out v) ? v : 0;
    }

    public static void SetActive(GameObject go, bool state)
    {
        if (go != null) go.SetActive(state);
    }
}

// A widget covers its transform's unit square centred on the transform (its localScale is its size).
public static class NGUIMath
{
    // Bounds of the active widgets under trans (itself included), in world space.
    public static Bounds CalculateAbsoluteWidgetBounds(Transform trans) { return Calculate(trans, null); }

    // The same, in trans's local space (trans's own scale not applied).
    public static Bounds CalculateRelativeWidgetBounds(Transform trans) { return Calculate(trans, trans); }

    static Bounds Calculate(Transform trans, Transform space)
    {
        Bounds b = new Bounds();
        bool any = false;
        Vector3 lo = Vector3.zero, hi = Vector3.zero;
        foreach (UIWidget w in trans.GetComponentsInChildren<UIWidget>())
        {
            for (int i = 0; i < 4; i++)
            {
                Vector3 p = w.transform.TransformPoint(new Vector3((i & 1) == 0 ? -0.5f : 0.5f, (i & 2) == 0 ? -0.5f : 0.5f, 0f));
                if (space != null) p = space.InverseTransformPoint(p);
                lo = any ? Vector3.Min(lo, p) : p;
                hi = any ? Vector3.Max(hi, p) : p;
                any = true;
            }
        }
        b.min = lo;
        b.max = hi;
        return b;
    }
}
