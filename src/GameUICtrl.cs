/*
 * Base for in-game UI screens, driven by FSM events sent through getFSM(). loadScene loads a level
 * additively, creates the shared engine once, then sends "next". showCanon and hideCanon slide the
 * __canon object along z, and each sends "next" when its tween ends. play() starts the game, or
 * shows help on the first visit. While __playing is set, Update passes input to the controller and
 * FixedUpdate steps it. The authorizePause and authorizeHelp flags gate openPause and openHelp.
 */
using System.Collections;
using UnityEngine;

public abstract class GameUICtrl : UIController {

	public GameObject loading;

	protected GameObject __camera;
	protected GameObject __canon;
	/// <summary>
	/// Static, so every subclass instance shares one engine; it is built only while null, and
	/// destroyLevel calls reinit on it rather than replacing it.
	/// </summary>
	protected static GameEngine Engine;
	protected GameController __controller;
	public GameObject topContainer;
	public Camera camera;
	protected bool __playing = false;
	public GameObject pausePopup;
	public GameObject helpPopup;

	// can pause
	protected bool authorizePause = true;
	// can open help
	protected bool authorizeHelp = true;

	protected abstract void initController();

	protected void Start()
	{

		__camera = GameObject.Find("GameCamera");

	}

	protected IEnumerator loadScene(string _name)
	{
		// Pause and help stay blocked during loading and the canon tweens; play() turns them back
		// on.
		disablePause();
		disableHelp();
		AsyncOperation ope = Application.LoadLevelAdditiveAsync(_name);

		while(!ope.isDone)
		{
			yield return null;
		}
		initEngine();

		gameFSMNext();
	}

	protected virtual void initEngine()
	{
		if(Engine == null)
		{
			Engine = new GameEngine ();

			if(topContainer != null && camera!= null)
			{
				float marge = 0;
				Bounds b = NGUIMath.CalculateAbsoluteWidgetBounds(topContainer.transform);
				// Margin is the screen-space y of the top of topContainer's widget bounds minus
				// the screen height; for example, a top edge at 1300 px on a 1280 px screen gives
				// 20.
				marge = camera.WorldToScreenPoint(b.max).y - Screen.height;
				Engine.setMarge(marge);
			}


		}

	}

	protected virtual void showCanon()
	{
		NGUITools.SetActive(__camera, true);

		// Each call adds a new TweenPosition that runs for 0.5 s from 10 units back on z to the
		// current local position; NGUI then calls finShowCanon by name on this object.
		TweenPosition tw = __canon.AddComponent<TweenPosition>();
		tw.duration = 0.5f;
		Vector3 base_pos = __canon.transform.localPosition;
		tw.to = base_pos;
		tw.from = new Vector3(base_pos.x, base_pos.y, base_pos.z - 10.0f);
		tw.callWhenFinished = "finShowCanon";
		tw.eventReceiver = gameObject;
		tw.Play(true);
		playMusic();
	}

	protected virtual void play()
	{
		enableHelp();
		enablePause();
		// On the first visit, no setting exists under this object's name, so it is stored as "1"
		// and help opens instead; __playing stays false until play() runs again.
		if(!SavedInfosManager.getInstance().hasSetting(gameObject.name))
		{
			SavedInfosManager.getInstance().setPlayerPrefString(gameObject.name, "1");
			MainUICtrl.instance.showHelp();
		}
		else
		{
			__playing = true;
		}
	}

	protected virtual void pause()
	{
		__playing = false;
		disableHelp();
		disablePause();
		getFSM().SendEvent("pause");

	}

	protected virtual void resume()
	{
		getFSM().SendEvent("resume");
	}

	protected virtual void Update()
	{
		base.Update();
		// Input is read once per frame, while the simulation steps in FixedUpdate with the fixed
		// timestep.
		if(__controller != null && __playing)
		{
			__controller.manageInput();
		}
	}

	protected virtual void FixedUpdate()
	{
		if(__controller != null && __playing)
		{
			__controller.update (Time.fixedDeltaTime);

		}
	}

	protected virtual void finShowCanon()
	{
		gameFSMNext();
	}

	protected virtual void hideCanon()
	{
		TweenPosition tw = __canon.AddComponent<TweenPosition>();
		tw.duration = 0.5f;
		Vector3 base_pos = __canon.transform.localPosition;
		tw.from = base_pos;
		tw.to = new Vector3(base_pos.x, base_pos.y, base_pos.z - 10.0f);
		// The callback is looked up by this exact string, so it must keep the lowercase h of
		// finhideCanon.
		tw.callWhenFinished = "finhideCanon";
		tw.eventReceiver = gameObject;
		tw.Play(true);
	}

	protected void finhideCanon()
	{
		gameFSMNext();
	}

	public void showLoading()
	{
		NGUITools.SetActive(loading, true);
		loading.SendMessage("OnActivate", true);

	}

	public void hideLoading()
	{
		if(loading.activeInHierarchy)
			loading.SendMessage("OnActivate", false);
	}

	protected virtual void destroyLevel()
	{
		// Resets the engine, tears down the controller's level, then pause() clears __playing and
		// sends "pause".
		Engine.reinit();
		__controller.destroyLevel();
		pause();
	}

	protected virtual void gameFSMNext()
	{
		getFSM().SendEvent("next");
	}

	public void enablePause()
	{
		authorizePause = true;
	}

	public void disablePause()
	{
		authorizePause = false;
	}

	public void enableHelp()
	{
		authorizeHelp = true;
	}

	public void disableHelp()
	{
		authorizeHelp = false;
	}

	public void openHelp()
	{
		// Without permission or an assigned popup, the main FSM receives "back" instead.
		if(authorizeHelp && helpPopup != null)
		{
			NGUITools.SetActive(helpPopup, true);
		}
		else
		{
			MainUICtrl.instance.getFSM().SendEvent("back");
		}
	}

	public void playMusic()
	{
		SoundsManager.instance.playMusic(SoundsManager.MUSIC_GAME, false);
	}
	
	public void stopMusic()
	{
		SoundsManager.instance.stopMusic();
	}

	public void openPause()
	{
		// Needs both the flag and an assigned pausePopup; pause() then blocks pause and help until
		// play() re-enables them.
		if(authorizePause && pausePopup != null)
		{
			pause();
		}
	}
}
