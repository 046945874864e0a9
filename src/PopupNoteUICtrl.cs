/*
 * Handles the rate-the-app popup by saving "note": "1" after opening the market page, "-1" when
 * disabled, and "0" for later, which also resets "nb_show" to "0". close resets "nb_show" again
 * whenever "note" is "0".
 */
using UnityEngine;

public class PopupNoteUICtrl : PopupStandardUICtrl
{
	protected void openMarket()
	{
		
		Application.OpenURL( MainUICtrl.MARKET_URL);
		SavedInfosManager.getInstance().setPlayerPrefString( "note", "1");
		
		close();
	}
	
	protected void later()
	{
		SavedInfosManager.getInstance().setPlayerPrefString( "note", "0");
		SavedInfosManager.getInstance().setPlayerPrefString( "nb_show", "0");
		
		close();
	}
	
	protected void disable()
	{
		SavedInfosManager.getInstance().setPlayerPrefString( "note", "-1");
		
		close();
	}
	
	public override void close()
	{
		if( SavedInfosManager.getInstance().getPlayerPrefString( "note").Equals( "0"))
		{
			SavedInfosManager.getInstance().setPlayerPrefString( "nb_show", "0");
		}
		
		base.close();
	}
}
