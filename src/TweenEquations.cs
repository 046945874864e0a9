/*
 * Easing curves over progress _t: linear, cubic ease-in t³, and cubic ease-out 1-(1-t)³; each
 * gives _b at 0 and _b+_c at 1.
 */
using UnityEngine;

public class TweenEquations
{
	public static float Linear(float _t, float _b, float _c)
	{
		return _b + _c * _t;
	}
	
	public static float EaseIn(float _t, float _b, float _c)
	{
		return _b + _c * Mathf.Pow(_t, 3);
	}
	
	public static float EaseOut(float _t, float _b, float _c)
	{
		return _b + _c * (Mathf.Pow(_t, 3) - 3 * Mathf.Pow(_t, 2) + 3 * _t);
	}
}
