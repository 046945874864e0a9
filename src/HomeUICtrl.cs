/*
 * Home menu controller. Each show* button sends a "hide_*" event and remembers the chosen screen;
 * quit() then sends the matching "show_*" event. autoHelp runs first-visit help, decides when to
 * show the note popup, and paces ads using the launch count stored by MainUICtrl.
 */
using System;
using UnityEngine;

public class HomeUICtrl : UIController {

	protected enum Screens
	{
		Home,
		Arcade,
		Adventure,
		Classic,
		Multiplayer
	}


	public UILocalize title;
	public MainUICtrl main;
	public GameObject notePopup;
	/// <summary>
	/// Written by the show* methods and read by quit() once the hide transition has finished.
	/// </summary>
	protected Screens __screenToOpen;

	public void show () {
		title.key = "GameName";
		title.Localize();
	}

	public void playMusic()
	{
		SoundsManager.instance.playMusic(SoundsManager.MUSIC_MAIN, false);
	}

	public void stopMusic()
	{
		SoundsManager.instance.stopMusic();
	}
	public void quit()
	{
		string ev = string.Empty;
		switch(__screenToOpen)
		{
			case Screens.Adventure:
				ev = "show_adventure";
				break;
			case Screens.Classic:
				ev = "show_classic";
				break;
			case Screens.Arcade:
				ev = "show_arcade";
				break;
			case Screens.Multiplayer:
				ev = "show_multiplayer";
				break;
				
			default:
				break;
		}
		getFSM().SendEvent(ev);
	}

	public override void onEscape()
	{
		// Escape closes the application only when the main FSM is in its Home state; in any other
		// state it does nothing here.
		if(main.getFSM().ActiveStateName.Equals("Home"))
		{
			Application.Quit();
		}
	}

	public void autoHelp()
	{
		// On the first visit, the flag is stored, help opens, and the ad counter resets, so the
		// next ad waits a full cycle.
		if(!SavedInfosManager.getInstance().hasSetting(gameObject.name))
		{
			SavedInfosManager.getInstance().setPlayerPrefString(gameObject.name, "1");
			MainUICtrl.instance.showHelp();
			MainUICtrl.instance.rebootAds();
		}
		else if(SavedInfosManager.getInstance().hasSetting("note"))
		{
			string status = SavedInfosManager.getInstance().getPlayerPrefString("note");
			// While "note" is still "0", the note popup appears once nb_show reaches 3 or more.
			if(status.Equals("0"))
			{
				string nb_show = SavedInfosManager.getInstance().getPlayerPrefString("nb_show");
				if(int.Parse(nb_show) >= 3)
				{
					notePopup.SetActive(true);
					MainUICtrl.instance.rebootAds();
				}
			}
			
			int idx =  int.Parse(SavedInfosManager.getInstance().getPlayerPrefString("nb_show"));
			// Ads are requested for nb_show values 1, 2, 4 and above, but not for 0 or 3; showAds
			// itself opens an ad only every fifth request.
			if(idx > 0 && idx != 3)
			{
				MainUICtrl.instance.showAds();
			}
		}
		else
		{
			// When the note flag is missing, both note and nb_show start at "0".
			SavedInfosManager.getInstance().setPlayerPrefString("note", "0");
			SavedInfosManager.getInstance().setPlayerPrefString("nb_show", "0");
		}
		
		
	}

	public void showAdventure()
	{
		getFSM().SendEvent("hide_adventure");
		__screenToOpen = Screens.Adventure;
	}

	public void showClassic()
	{
		getFSM().SendEvent("hide_classic");
		__screenToOpen = Screens.Classic;
	}

	public void showArcade()
	{

		getFSM().SendEvent("hide_arcade");
		__screenToOpen = Screens.Arcade;
	}

	public void showMulti()
	{
		getFSM().SendEvent("hide_multi");
		__screenToOpen = Screens.Multiplayer;
	}

	public void showLeadBoard()
	{
		if(ScoreloopManager.getInstance().isConnected())
		{
			ScoreloopManager.getInstance().openRankingList();
		}
		else
		{
			// Connects with the bool overload as callback; on success it retries, which opens the
			// ranking list, and on failure nothing happens.
			ScoreloopManager.getInstance().connect(showLeadBoard);
		}

	}

	public void showLeadBoard(bool _state)
	{
		if(_state)
			showLeadBoard();
	}

	protected void hide()
	{
		getFSM().SendEvent("hide");
	}
}
