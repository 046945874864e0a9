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
		// After the delay runs out, the message is sent again on every frame from then on, not
		// only once.
		if (Time.realtimeSinceStartup - start > delay)
		{
			target.SendMessage(message, SendMessageOptions.DontRequireReceiver);
		}
	}
}
