/*
 * Update prompt that sets its logo sprite on Start and opens MainUICtrl.MARKET_URL from openStore.
 */
using UnityEngine;

public class PopupUpdateUICtrl : PopupStandardUICtrl
{
	public UISprite logo;

	void Start()
	{
		logo.spriteName = "get_android";
	}
	
	
	protected void openStore()
	{
		Application.OpenURL( MainUICtrl.MARKET_URL);
	}
}
