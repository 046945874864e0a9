/*
 * Shows a fill ratio by scaling this sprite to that fraction of the background's width. For
 * example, 0.5 with a background 300 wide gives 150.
 */
using UnityEngine;

[RequireComponent(typeof(UISlicedSprite))]
public class UICustomProgressBar : MonoBehaviour
{
	protected float __fillAmout;
	
	public UISprite Background;
	
	public void setAmount(float _value)
	{
		__fillAmout = _value;
		
		updateAmount();
	}
	
	protected void updateAmount()
	{
		// Only values above 1 are clamped. A value of 0 or below hides the sprite through alpha
		// instead.
		if (__fillAmout > 1.0f)
			__fillAmout = 1.0f;
		
		transform.localScale = new Vector3(__fillAmout * Background.transform.localScale.x, Background.transform.localScale.y, 0);
		
		if (__fillAmout > 0f)
			GetComponent<UISprite>().alpha = 1.0f;
		else
			GetComponent<UISprite>().alpha = 0.0f;
	}
}
