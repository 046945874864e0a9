/*
 * Turns off a tweener once its delay plus one full play has passed in unscaled real time, so
 * looping tweens stop after one cycle. The length is set when this component is enabled, and
 * timing starts on the first frame the tween is enabled.
 */
using UnityEngine;

public class AutoDisableTween : MonoBehaviour
{
	public UITweener tween;
	
	protected float timeStarted;
	
	protected float duration;

	
	void OnEnable()
	{
		timeStarted = 0.0f;
		updateTweenerInfo();
	}
	
	void Update()
	{
		if (tween.enabled)
		{
			// Zero means timing has not started yet.
			if (timeStarted == 0.0f)
				timeStarted = Time.realtimeSinceStartup;
			
			if (Time.realtimeSinceStartup - timeStarted > duration)
			{
				tween.enabled = false;
				timeStarted = 0.0f;
			}
		}
	}
	
	protected void updateTweenerInfo()
	{
		switch(tween.style)
		{
            case UITweener.Style.Once:
            case UITweener.Style.Loop:
                duration = tween.delay + tween.duration;
                break;
            case UITweener.Style.PingPong:
                // A ping-pong cycle plays forward and back. For example, delay 0.5 and duration 1
                // give 2.5 seconds.
                duration = tween.delay + tween.duration * 2;
                break;
		}
	}
}
