/*
 * Makes radio buttons under a shared root exclusive: pressing one sends OnSelect true to itself
 * and false to every other UIRadioButton under root. With reinitOnEnable, enabling sends OnSelect
 * false once the frame ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIRadioButton : MonoBehaviour
{
	public Transform root;
    public bool reinitOnEnable = false;
	
	void OnEnable()
	{
        if (reinitOnEnable)
            StartCoroutine(reinit());
	}
	
	public void OnPress(bool _val)
	{
		if (root != null && _val)
		{
		    // GetComponentsInChildren skips inactive objects by default, so hidden buttons get no
		    // message.
		    foreach(UIRadioButton button in root.GetComponentsInChildren<UIRadioButton>())
		    {
                bool val = button == this;
		        button.gameObject.SendMessage("OnSelect", val, SendMessageOptions.DontRequireReceiver);
		    }	
		}
	}
	
    public IEnumerator reinit()
    {
        // Waiting for the end of the frame puts the deselect after this frame's updates.
        yield return new WaitForEndOfFrame();
        this.gameObject.SendMessage("OnSelect", false, SendMessageOptions.DontRequireReceiver);
    }
}
