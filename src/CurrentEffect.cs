/*
 * Pairs an effect with its start and end times: update turns a time into progress, passes it
 * clamped to 0–1 to the effect and returns true once progress passes 1, after which finishEffect
 * runs the optional callback.
 */
using UnityEngine;

public class CurrentEffect
{
	protected Effect __effect;
	protected float __startTime;
	protected float __endTime;
	protected System.Action<Effect> __callback;
	
	public CurrentEffect(Effect _effect, float _startTime, float _endTime, System.Action<Effect> _cb)
	{
		__effect = _effect;
		__startTime = _startTime;
		__endTime = _endTime;
		__callback = _cb;
	}
	
	public bool update(float _time)
	{
		bool res = false;
		
		float coef = (_time - __startTime) / (__endTime - __startTime);
		if(coef > 1)
		{
			res = true;
		}
		
		coef = Mathf.Clamp01(coef);
		
		__effect.update(coef);
		
		return res;
	}
	
	public void finishEffect()
	{
		if(__callback != null)
		{
			__callback(__effect);
		}
	}
}
