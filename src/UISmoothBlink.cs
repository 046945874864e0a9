/*
 * Fades this object's alpha in and out nbBlink times with one TweenAlpha, then deactivates the
 * object. Each finished tween calls the other direction by name: fadeIn plays forward and counts a
 * blink, and fadeOut plays back. The fadeIn after the last blink removes the tween and hides the
 * object.
 */
using UnityEngine;

public class UISmoothBlink : MonoBehaviour
{
	
	public float timeFade;
	
	public int nbBlink;
	
	protected int __currentBlink;
	
	protected float __timeLastStep;
	
	protected TweenAlpha __currentTween;
	
	void OnEnable()
	{
		__timeLastStep = Time.realtimeSinceStartup;
		
		__currentBlink = 0;
		
		fadeIn();
	}
	
	protected void fadeIn()
	{
		if (__currentTween == null)
		{
			__currentTween = gameObject.AddComponent<TweenAlpha>();
            __currentTween.from = 0.0f;
            __currentTween.to = 1.0f;
            __currentTween.duration = timeFade;
			__currentTween.eventReceiver = gameObject;
		}
		
		// For example, with nbBlink 2, fade-ins 1 and 2 play, and the third call ends the cycle.
		__currentBlink ++;
		
		if (__currentBlink <= nbBlink)
		{
            __currentTween.callWhenFinished = "fadeOut";
            __currentTween.Play(true);
		}
		else
		{
			destroyTweener();
			NGUITools.SetActive(gameObject, false);
		}
	}
	
	protected void fadeOut()
	{
		if (__currentTween != null)
		{
			__currentTween.callWhenFinished = "fadeIn";
            __currentTween.Play(false);
		}	
	}
	
	/// <summary>
	/// Removing the tween on disable lets the next enable add a fresh one once Unity treats the
	/// destroyed reference as null.
	/// </summary>
	void OnDisable()
	{
		if (__currentTween != null)
			destroyTweener();
	}
	
	public void destroy()
	{
        // Marking the last blink and then fading out means the fadeIn that follows ends the cycle.
        __currentBlink = nbBlink;
        fadeOut();
	}
	
	protected void destroyTweener()
	{
		Destroy(__currentTween);
	}
}
