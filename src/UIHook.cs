/*
 * Binds one property of this object to a value read every frame, also in the editor. The value
 * comes from hookTo's position, scale or panel clip size, or from the screen size. It is written
 * as value * multiplier + offset into a position, scale, panel size or slider height here. Panels
 * and the slider are found lazily and cached.
 */
using UnityEngine;

[ExecuteInEditMode]
public class UIHook : MonoBehaviour
{
    /// <summary>
    /// Both source and destination use this enum. UISliderH acts only as a destination, and a
    /// source of it reads 0. ScreenW and ScreenH act only as sources.
    /// </summary>
    public enum Param
    {
        LocalPosX,
        LocalPosY,
        LocalPosZ,
        LocalScaleX,
        LocalScaleY,
        LocalScaleZ,
        PanelW,
        PanelH,
        ScreenW,
        ScreenH,
        UISliderH,
    }

    public Transform hookTo;
    public Param hookToParam;
    public Param localParamToChange;

    public float offset;
    public float multiplier = 1f;
    
    private UIPanel hookToPanel;
    private UIPanel thisPanel;
    
    private UISlider thisSlider;

    void Update()
    {
        // Screen sources need no hookTo; every other source reads from it.
        if (hookTo != null || hookToParam == Param.ScreenW || hookToParam == Param.ScreenH)
        {
            // The cache is filled once found. A null result is looked up again next frame.
            if (hookToPanel == null && hookTo != null)
                hookToPanel = hookTo.GetComponent<UIPanel>();
            if (thisPanel == null)
                thisPanel = GetComponent<UIPanel>();

            float val = 0;
            switch (hookToParam)
            {
                case Param.LocalPosX:
                    val = hookTo.localPosition.x;
                    break;
                case Param.LocalPosY:
                    val = hookTo.localPosition.y;
                    break;
                case Param.LocalPosZ:
                    val = hookTo.localPosition.z;
                    break;
                case Param.LocalScaleX:
                    val = hookTo.localScale.x;
                    break;
                case Param.LocalScaleY:
                    val = hookTo.localScale.y;
                    break;
                case Param.LocalScaleZ:
                    val = hookTo.localScale.z;
                    break;
                case Param.PanelW:
                    // Indices 2 and 3 of clipRange are the clip width and height. PanelW and
                    // PanelH sources need a UIPanel on hookTo.
                    val = hookToPanel.clipRange[2];
                    break;
                case Param.PanelH:
                    val = hookToPanel.clipRange[3];
                    break;
                case Param.ScreenW:
                    val = Screen.width;
                    break;
                case Param.ScreenH:
                    val = Screen.height;
                    break;
            }

            // For example, ScreenH 768 with multiplier 0.5 and offset -10 gives 374.
            float target = val * multiplier + offset;

            Vector3 localPos = transform.localPosition;
            Vector3 localScale = transform.localScale;

            // Zero when this object has no panel. The PanelW and PanelH destinations still need a
            // panel to write to.
            Vector4 panelClipping = (thisPanel != null) ? thisPanel.clipRange : Vector4.zero;

            switch (localParamToChange)
            {
                case Param.LocalPosX:
                    localPos.x = target;
                    transform.localPosition = localPos;
                    break;
                case Param.LocalPosY:
                    localPos.y = target;
                    transform.localPosition = localPos;
                    break;
                case Param.LocalPosZ:
                    localPos.z = target;
                    transform.localPosition = localPos;
                    break;
                case Param.LocalScaleX:
                    localScale.x = target;
                    transform.localScale = localScale;
                    break;
                case Param.LocalScaleY:
                    localScale.y = target;
                    transform.localScale = localScale;
                    break;
                case Param.LocalScaleZ:
                    localScale.z = target;
                    transform.localScale = localScale;
                    break;
                case Param.PanelW:
                    // Panel sizes are cut to whole units and kept at least 1, so a target of 0.7
                    // or below gives 1.
                    panelClipping[2] = Mathf.Max(1, (int)target);
                    thisPanel.clipRange = panelClipping;
                    break;
                case Param.PanelH:
                    panelClipping[3] = Mathf.Max(1, (int)target);
                    thisPanel.clipRange = panelClipping;
                    break;
                case Param.UISliderH:
                    if (thisSlider == null)
                        thisSlider = GetComponent<UISlider>();

                    // Needs a BoxCollider and a UISlider on this object. The collider gets the new
                    // height with its center at half of it, so it spans local y from 0 up to the
                    // target.
                    BoxCollider box = collider as BoxCollider;
                    thisSlider.fullSize = new Vector2(thisSlider.fullSize.x, target);
                    box.size = new Vector3(box.size.x, target, box.size.z);
                    box.center = new Vector3(box.center.x, target / 2f, box.center.z);
                    break;
            }
        }
    }
}
