/*
 * Tweens a uniform horizontal scale between the x components of the start and end vectors with the
 * chosen easing curve; y and z of those vectors are not read. A Bille with a live object is
 * resized to the value; otherwise the plain object gets it on X and Z, with its Y scale kept.
 */
using UnityEngine;

public class ScaleTweenTransformation : TweenTransformation
{
	protected Vector3 __startValue;
	protected Vector3 __endValue;
	
	public ScaleTweenTransformation(GameObject _go, Bille _bille, TweenEquation _tweenEquation, Vector3 _startValue, Vector3 _endValue) : base(_go, _bille, _tweenEquation)
	{
		__startValue = _startValue;
		__endValue = _endValue;
		
		__bille = _bille;
	}
	
	public override void update(float _coef)
	{
		float res = 0;
		
		switch(__tweenEquation)
		{
		case TweenEquation.LINEAR:
			res = TweenEquations.Linear(_coef, __startValue.x, __endValue.x - __startValue.x);
			break;
		case TweenEquation.EASE_IN:
			res = TweenEquations.EaseIn(_coef, __startValue.x, __endValue.x - __startValue.x);
			break;
		case TweenEquation.EASE_OUT:
			res = TweenEquations.EaseOut(_coef, __startValue.x, __endValue.x - __startValue.x);
			break;
		default:
			res = TweenEquations.Linear(_coef, __startValue.x, __endValue.x - __startValue.x);
			break;
		}
		
		if(__bille != null && __bille.getGameObject() != null)
		{
			__bille.resize(res);
		}
		else if(__gameObject != null)
		{
			__gameObject.transform.localScale = new Vector3(res, __gameObject.transform.localScale.y, res);
		}
	}

	public Vector3 getStartValue()
	{
		return __startValue;
	}
}
