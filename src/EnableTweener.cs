/*
 * Restarts the assigned tweener from its beginning each time this object is enabled.
 */
using UnityEngine;

public class EnableTweener : MonoBehaviour
{

	public UITweener component;
	
	void OnEnable()
	{
		if (component != null)
		{
			component.Reset();
			component.enabled = true;
		}	
	}
	
	void Update()
	{

	}
}
