/*
 * Asks its stack to show only this layer whenever this object is enabled.
 */
using UnityEngine;

public class UILayerStack : MonoBehaviour
{
	
	public UIStack stackRoot;
	
	void OnEnable()
	{
		if (stackRoot != null)
		{
			stackRoot.showLayer(this);
		}
	}
	
}
