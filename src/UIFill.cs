/*
 * Every frame, also in the editor, sizes this object to fill an area minus padding. The area is
 * the screen when no container is set, a container panel's clip size, or otherwise a container's
 * local scale. A clipping panel on this object gets its clip range and position set; otherwise
 * local scale and position are set, on the axes chosen by the fill flags.
 */
using UnityEngine;

[ExecuteInEditMode]
public class UIFill : MonoBehaviour
{
	
	public bool fillVertically = true;
	public bool fillHorizontally = true;
	
	public Transform container;
	public RectOffset padding;
	
	void Update()
	{
		float width;
		float height;
		
		if (container == null)
		{
			// For example, a 1024 by 768 screen with left and right padding 10 and top padding 20
			// gives width 1004 and height 748.
			width = Screen.width - padding.horizontal;
			height = Screen.height - padding.vertical;
		}
        else if (container.GetComponent<UIPanel>() != null)
        {
            // Without clipping the panel has no clip size to measure, so nothing changes this
            // frame.
            if (container.GetComponent<UIPanel>().clipping == UIDrawCall.Clipping.None)
            {
                Debug.LogWarning("Container UIPanel has no clipping set. UIFill is not used.");
                return;
            }
            // Clip region is determined by clip position and size
            width = container.GetComponent<UIPanel>().clipRange[2] - padding.horizontal;
            height = container.GetComponent<UIPanel>().clipRange[3] - padding.vertical;
        }
		else // Use container as it is
		{
			width = container.localScale.x - padding.horizontal;
			height = container.localScale.y - padding.vertical;
		}
		
		UIPanel panel = GetComponent<UIPanel>();
        if (panel != null)
        {
            // Same rule for this object's own panel: without clipping there is no clip range to
            // set.
            if (panel.clipping == UIDrawCall.Clipping.None)
            {
                Debug.LogWarning("Space filling UIPanel has no clipping set. UIFill is not used.");
                return;
            }

            // Update panel position and size
            Vector3 position = panel.transform.localPosition;
            Vector4 clipRange = panel.clipRange;
            if (fillHorizontally)
            {
                // The top-left corner sits at (padding.left, -padding.top), and the clip center is
                // half the size away, so the area extends right and down from it.
                position.x = padding.left;
                clipRange[0] = width * 0.5f;
                clipRange[2] = width;
            }
            if (fillVertically)
            {
                position.y = -padding.top;
                clipRange[1] = -height * 0.5f;
                clipRange[3] = height;
            }
            transform.localPosition = position;
            panel.clipRange = clipRange;
        }
        else // No panel, scale and position using transform data
        {
			// Same anchoring as the panel case, but the size goes into local scale.
			Vector3 position = transform.localPosition;
			Vector3 localScale = transform.localScale;
			if (fillHorizontally)
			{
				position.x = padding.left;
				localScale.x = width;
			}
			if (fillVertically)
			{
				position.y = -padding.top;
				localScale.y = height;
			}
			transform.localPosition = position;
			transform.localScale = localScale;
        }
	}
	
}
