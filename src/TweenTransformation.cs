/*
 * Lists the easing curves and gives tween effects a stored choice of one; the base update does
 * nothing, and subclasses apply the curve.
 */
using UnityEngine;

public enum TweenEquation
{
	LINEAR,
	EASE_IN,
	EASE_OUT
}

public class TweenTransformation : Effect
{
	protected TweenEquation __tweenEquation;
	
	public TweenTransformation(GameObject _go, Bille _bille, TweenEquation _tweenEquation) : base(_go, _bille)
	{
		__tweenEquation = _tweenEquation;
	}

	public override void update(float _coef)
	{
	}
}
