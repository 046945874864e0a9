/*
 * When this object is destroyed, sends the message to an optional target and then runs an optional
 * callback, in that order.
 */
using UnityEngine;
using System;

public class OnDestroySendMessage : MonoBehaviour
{
	public GameObject target;
	
	public string message;
	
	public Action action;
	
	void OnDestroy()
	{
		if (target != null)
		{
			target.SendMessage(message, SendMessageOptions.DontRequireReceiver);	
		}
		
		if (action != null)
			action();
	}
	
}
