using UnityEngine;
using System.Collections.Generic;

public class EffectsManager
{
	protected List<CurrentEffect> __currentEffects;
	
	public EffectsManager()
	{
		__currentEffects = new List<CurrentEffect>();
	}
	
	/// <summary>
	/// Callbacks run for effects still in progress too, before the list is cleared. Iterates a copy
	/// so callbacks can add new effects during the loop.
	/// </summary>
	public void reinit()
	{
		foreach(CurrentEffect c in new List<CurrentEffect>(__currentEffects))
		{
			c.finishEffect();
		}
		
		__currentEffects.Clear();
	}
	
	public void addEffect(Effect _effect, float _duration, System.Action<Effect> _cb = null)
	{
		float currentTime = Time.time;
		
		CurrentEffect c = new CurrentEffect(_effect, currentTime, currentTime + _duration, _cb);
		__currentEffects.Add(c);
	}
	
	/// <summary>
	/// Iterates a copy so finished effects can be removed, and callbacks can add new effects,
	/// during the loop.
	/// </summary>
	public void update(float _time)
	{
		List<CurrentEffect> currentEffectsList = new List<CurrentEffect>(__currentEffects);
		foreach(CurrentEffect c in currentEffectsList)
		{
			if(c.update(_time))
			{
				__currentEffects.Remove(c);
				c.finishEffect();
			}
		}
	}
}
