using UnityEngine;

public class AutoSendMessage : MonoBehaviour
{
	public float delay;
	
	public string message;
	
	public GameObject target;
	
	protected float start;

	void Start()
	{
        start = Time.realtimeSinceStartup;
	}

	void Update()
	{
		// Once the delay runs out, the message is sent once and the component turns itself off.
		if (Time.realtimeSinceStartup - start > delay)
		{
			target.SendMessage(message, SendMessageOptions.DontRequireReceiver);
			enabled = false;
		}
	}
}
