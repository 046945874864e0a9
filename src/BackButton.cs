/*
 * On press down, sends onEscape to every UIController under root. Controllers without a handler
 * are skipped.
 */
using UnityEngine;

public class BackButton : MonoBehaviour
{
	public GameObject root;
	
	void OnPress(bool _val)
	{
		if (_val)
		{
			foreach (UIController controller in root.GetComponentsInChildren<UIController>())
		    {
        	    controller.SendMessage("onEscape", null, SendMessageOptions.DontRequireReceiver);
		    }
		}
	}
}
