/*
 * Places this object so its widget bounds line up with a pivot around centerX and centerY, also in
 * the editor. It repositions once when repositionNow is ticked, or every frame with autoUpdate.
 */
using UnityEngine;

[ExecuteInEditMode]
public class UICustomPivot : MonoBehaviour
{
	
	public UIAnchor.Side pivot;
	
	public bool repositionNow = false;
	
	public bool autoUpdate = false;
	
	public float centerX = 0;
	
	public float centerY = 0;
	
	void Update()
	{
		if (repositionNow || autoUpdate)
		{
		    reposition();
            repositionNow = false;
		}
	}
	
	public void reposition()
	{
		
        Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(this.transform);
        float x = centerX, y = centerY;
        // Only Center and Right shift the position; other sides leave it at the center point. For
        // example, bounds 200 wide and 50 tall with Center give x = centerX - 100 and y = centerY
        // + 25.
        switch (pivot) 
		{
			case UIAnchor.Side.Center:
				x -= bounds.extents.x;
				y += bounds.extents.y;
            break;
			case UIAnchor.Side.Right:
				x -= bounds.size.x;
				y += bounds.extents.y;
			break;
		}
		
		transform.localPosition = new Vector3(x, y);
	}
}
