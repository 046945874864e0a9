/*
 * Tweens a colour channel by channel from a start value to an end value, each channel computed as
 * start plus (end minus start) shaped by the chosen easing curve at progress _coef. The colour
 * goes to the first material of the Bille's texture object or, when no Bille with a live object is
 * attached, to the first material of the plain object. On the Bille path the second and third
 * materials only ever have their alpha lowered to the tweened alpha, so a fade-out takes them
 * along but a fade-in leaves them as they are.
 */
using UnityEngine;

public class ColorTweenTransformation : TweenTransformation
{
	protected Color __startValue;
	protected Color __endValue;
	
	protected Bille __bille;
	
	public ColorTweenTransformation(GameObject _go, Bille _bille, TweenEquation _tweenEquation, Color _startValue, Color _endValue) : base(_go, _bille, _tweenEquation)
	{
		__startValue = _startValue;
		__endValue = _endValue;
		
		__bille = _bille;
	}
	
	public override void update(float _coef)
	{
		float r = 0;
		float g = 0;
		float b = 0;
		float a = 0;
		
		switch(__tweenEquation)
		{
		case TweenEquation.LINEAR:
			r = TweenEquations.Linear(_coef, __startValue.r, __endValue.r - __startValue.r);
			g = TweenEquations.Linear(_coef, __startValue.g, __endValue.g - __startValue.g);
			b = TweenEquations.Linear(_coef, __startValue.b, __endValue.b - __startValue.b);
			a = TweenEquations.Linear(_coef, __startValue.a, __endValue.a - __startValue.a);
			break;
		case TweenEquation.EASE_IN:
			r = TweenEquations.EaseIn(_coef, __startValue.r, __endValue.r - __startValue.r);
			g = TweenEquations.EaseIn(_coef, __startValue.g, __endValue.g - __startValue.g);
			b = TweenEquations.EaseIn(_coef, __startValue.b, __endValue.b - __startValue.b);
			a = TweenEquations.EaseIn(_coef, __startValue.a, __endValue.a - __startValue.a);
			break;
		case TweenEquation.EASE_OUT:
			r = TweenEquations.EaseOut(_coef, __startValue.r, __endValue.r - __startValue.r);
			g = TweenEquations.EaseOut(_coef, __startValue.g, __endValue.g - __startValue.g);
			b = TweenEquations.EaseOut(_coef, __startValue.b, __endValue.b - __startValue.b);
			a = TweenEquations.EaseOut(_coef, __startValue.a, __endValue.a - __startValue.a);
			break;
		// Equations with no case of their own fall back to linear.
		default:
			r = TweenEquations.Linear(_coef, __startValue.r, __endValue.r - __startValue.r);
			g = TweenEquations.Linear(_coef, __startValue.g, __endValue.g - __startValue.g);
			b = TweenEquations.Linear(_coef, __startValue.b, __endValue.b - __startValue.b);
			a = TweenEquations.Linear(_coef, __startValue.a, __endValue.a - __startValue.a);
			break;
		}
		
		if(__bille != null && __bille.getGameObject() != null)
		{
			Material[] mats = __bille.getTextureObject().renderer.materials;
			mats[0].color = new Color(r, g, b, a);
			
			// The Bille's renderer needs at least three materials here. For example, a tweened
			// alpha of 0.4 lowers a material alpha of 0.8 to 0.4 but leaves 0.2 untouched.
			if(a < mats[1].color.a)
			{
				mats[1].color = new Color(mats[1].color.r, mats[1].color.g, mats[1].color.b, a);
			}
			if(a < mats[2].color.a)
			{
				mats[2].color = new Color(mats[2].color.r, mats[2].color.g, mats[2].color.b, a);
			}
			__bille.getTextureObject().renderer.materials = mats;
		}
		else if(__gameObject != null)
		{
			Material[] mats = __gameObject.renderer.materials;
			mats[0].color = new Color(r, g, b, a);
			__gameObject.renderer.materials = mats;
		}
	}
}
