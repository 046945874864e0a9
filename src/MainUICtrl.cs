/*
 * Main menu controller, kept reachable through a static instance. boot() wires the network, score
 * and sound managers, sets the language, counts launches in nb_show, then sends "end_boot" and
 * "show_home". Push notifications with a known prefix are queued. Update then handles the queue
 * across the frames after the app regains focus: it skips the first frame, opens or refreshes the
 * multiplayer screen on the second, and later shows a banner for each notification. showAds opens
 * an ad on every fifth call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MainUICtrl : UIController {

	/// <summary>
	/// Assigned in Start, so it is null for any caller that runs before that, including ShowAds.
	/// </summary>
	public static MainUICtrl instance;

	public PlayMakerFSM multiplayer;
	protected int __adCall;

	public static int SHARE_SCREEN_SIZE = 340;
	protected static int NB_SCREEN_BETWEEN_AD = 5;

	public GameObject loading;
	public GameObject notif;
	public UILabel notifText;
	protected static float TIME_SHOW_NOTIF = 3.5f;

	public static string MARKET_URL = "market://details?id=com.obvozo.bubbledozerlite";

	protected bool __isApplicationFocused = true;
	protected bool __isFirstFrameApplicationFocused = true;
	protected bool __isSecondFrameApplicationFocused = true;
	protected Stack<string> __notifsList = new Stack<string>();
	

	// Use this for initialization
	void Start () {
		instance = this;
		// Starting at 4 means the first showAds call reaches 5 and opens an ad.
		__adCall = NB_SCREEN_BETWEEN_AD - 1;
	}

	// final init
	private void boot()
	{


		HTTPManager.getInstance().setErrorCallback(networkError);
		new SavedInfosManager();
		ScoreloopManager.getInstance().setLoading(loading);
		checkLanguage();
		ScoreloopManager.getInstance().registerNotifications(onPushNotif);
		ScoreloopManager.getInstance().checkConnection(onConnect);

		// nb_show counts launches: when missing, it and note start at "0"; otherwise it is
		// incremented, so "2" becomes "3". HomeUICtrl.autoHelp reads both values.
		if(!SavedInfosManager.getInstance().hasSetting("nb_show"))
		{
			SavedInfosManager.getInstance().setPlayerPrefString("note", "0");
			SavedInfosManager.getInstance().setPlayerPrefString("nb_show", "0");
		}
		else
		{

			int idx =  int.Parse(SavedInfosManager.getInstance().getPlayerPrefString("nb_show"));
			SavedInfosManager.getInstance().setPlayerPrefString("nb_show", (idx+1).ToString());
		}
		SoundsManager.instance.init();

		getFSM().SendEvent("end_boot");
		showHome ();
	}


	private void checkLanguage()
	{
		if(Application.systemLanguage == SystemLanguage.French)
			Localization.instance.currentLanguage = "fr";
		else
			Localization.instance.currentLanguage = "en";
	}	

	public void showHome()
	{
		getFSM().SendEvent("show_home");
	}

	public void showConfig()
	{
		getFSM().SendEvent("show_config");
	}

	public void showHelp()
	{
		getFSM().SendEvent("show_help");
	}

	public void showLeaderBoard()
	{

		getFSM().SendEvent("show_leadboard");
	}

	protected void networkError()
	{
		ErrorMgr.Show("error_network");
		PlayMakerFSM.BroadcastEvent("error");
	}

	protected void onConnect(bool _isConnected)
	{
		Debug.Log("CONNECTED : "+_isConnected);
	}

	protected void onPushNotif(string _notif)
	{
		if(_notif.StartsWith("bbdozer"))
		{
			// Drops the seven-character prefix tested above and URL-unescapes the rest; being a
			// stack, it enumerates the newest entry first.
			__notifsList.Push(WWW.UnEscapeURL(_notif.Substring(7)));
				
			AndroidJavaClass activityClass = new AndroidJavaClass("com.obvozo.bubbledozerlite.GCMIntentService");
			activityClass.CallStatic("DeleteNotif");
		}
	}

	protected void onNotifed(string _result)
	{
		Debug.Log("NOTIFIED");
	}

	void OnApplicationFocus(bool _isFocused)
	{
		__isApplicationFocused = _isFocused;
		// Regaining focus empties the queue and arms the first-frame flag, so the frames that
		// follow can handle notifications that arrive with the resume.
		if(__isApplicationFocused)
		{
			__isFirstFrameApplicationFocused = true;
			__notifsList.Clear();
		}

	}

	void Update()
	{
		// First focused frame: nothing is handled. Second frame: any queued notification leads to
		// the multiplayer screen. Later frames: each one becomes a banner. The queue is emptied on
		// every focused frame, so each notification is handled once.
		if(__isApplicationFocused)
		{
			if(__isFirstFrameApplicationFocused)
			{
				__isSecondFrameApplicationFocused = true;
				__isFirstFrameApplicationFocused = false;
				
			}
			else if(__isSecondFrameApplicationFocused)
			{
				__isSecondFrameApplicationFocused = false;
				__isFirstFrameApplicationFocused = false;
				if(__notifsList.Count > 0)
					goToMultiScreen();
			}
			else 
			{
				foreach(string notif in __notifsList)
				{
					showLocalNotif(notif);
				}
			}
			
			__notifsList.Clear();

		}

	}

	protected void goToMultiScreen()
	{
		if(getFSM().ActiveStateName.Equals("Multiplayer"))
		{
			// Already in Multiplayer, the screen gets a "refresh" message; from Home the FSM moves
			// there; any other state ignores it.
			multiplayer.SendMessage("refresh");
		}
		else if(getFSM().ActiveStateName.Equals("Home"))
		{
			getFSM().SendEvent("show_multiplayer");
		}
	}

	public void share()
	{
		ScoreloopManager.getInstance().share(string.Empty, SHARE_SCREEN_SIZE);
	}


	public void showLocalNotif(string _text)
	{
		NGUITools.SetActive(notif, true);
		// One Timer component is reused and restarted on each call, so the banner hides 3.5 s
		// after the latest notification.
		Timer t = gameObject.GetComponent<Timer>();
		if(t == null)
		{
			t = gameObject.AddComponent<Timer>();
		}
		
		t.callback = new System.Action(hideNotif);
		t.time = TIME_SHOW_NOTIF;
		t.reinit();
		notifText.text = _text;
		notif.SendMessage("OnActivate", true, SendMessageOptions.DontRequireReceiver);

	}

	public void hideNotif()
	{
		notif.SendMessage("OnActivate", false, SendMessageOptions.DontRequireReceiver);
	}

	public void playClickEffect()
	{
		SoundsManager.instance.playSound(SoundsManager.SOUNDS_CLICK, 0f);
	}

	public void buy()
	{
		Application.OpenURL("market://details?id=com.obvozo.bubbledozerfull");
	}

	public void showAds()
	{
		__adCall ++;
		// For example, after rebootAds sets the counter to 0, the fifth call reaches 5, opens an
		// ad through the Android Java class, and resets the counter to 0.
		if(__adCall == NB_SCREEN_BETWEEN_AD)
		{
			AndroidJavaClass adClass = new AndroidJavaClass("com.obvozo.bubbledozerlite.SimpleAdMob");
			adClass.CallStatic("open");
			__adCall = 0;
		}


	}

	public void rebootAds()
	{
		__adCall = 0;
	}

	/// <summary>
	/// Static entry point that forwards to the singleton instance.
	/// </summary>
	public static void ShowAds()
	{
		instance.showAds();
	}
}
