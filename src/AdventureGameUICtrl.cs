/*
 * Runs the in-game interface of one adventure level: it builds a GameControllerAdventure for the
 * chosen world and level, shows the level goal, the current and next bubble sprites and up to two
 * progress counters, pops floating point notifications, and opens an end popup with stars. newGame
 * must run before initController, because initController reads the level that newGame selects. The
 * controller then calls back into updateBubbles, updateProgress and the on... handlers during
 * play. The end of a level is deferred while notifications are alive: onEnd stores the star count,
 * and endPopNotif replays it once the last notification is destroyed. Screen changes go through
 * state machine events such as "resume", "restart", "level_end", "death" and "next".
 */
using UnityEngine;
using System;
using System.Collections;

public class AdventureGameUICtrl : GameUICtrl {

	protected string progressPrefix = string.Empty;
	protected AdventureModeManager __manager;
	protected GameControllerAdventure __castedController;
	
	protected AdventureUICtrl __levelsView;
	
	public UILabel pauseGoal;
	public UILabel goal;
	public GameObject nextBubbleContainer;
	protected UISprite __nextBubble;
	protected Vector3 __nextBubbleOrigin;
	public GameObject currentBubbleContainer;
	protected UISprite __currentBubble;
	
	public UILabel progress1;
	public UILabel progress2;
	
	public UILabel title;
	
	protected Level __currentLevel;
	/// <summary>
	/// Holds -1 when no end is pending; otherwise it holds the star count that onEnd received while
	/// notifications were still on screen.
	/// </summary>
	protected int __currentLevelState = -1;
	/// <summary>
	/// Counts the notifications still alive, so the end popup waits until they finish.
	/// </summary>
	protected int __nbNotifsPop = 0;
	public GameObject bbDozerAnchor;
	
	/// <summary>
	/// These three flags are set by updateObjectif and decide which counters updateProgress shows.
	/// </summary>
	protected bool __useScore;
	protected bool __useNbShots;
	protected bool __useNbBubblesOnScreen;
	
	protected bool __endOfGame = false;
	
	public UISmoothBlink lastBubble;
	
	// ECRAN FIN 
	public UILabel endPopupTitle;
	public UISprite[] endPopupStars;
	protected int __endPopupNbStars;
	public GameObject nextLevelButton;
	public GameObject restartLevelButton;
	public UITable bottomButtonsContainer;
	public UICustomPivot customPivot;
	/// <summary>
	/// Set by updateButtonToHighlight to the next-level button or the restart button, and pulsed by
	/// scaleHighLightButton.
	/// </summary>
	protected GameObject __buttonToHighlight;
	
	protected bool __nextEnable;

	/// <summary>
	/// Reads __currentLevel, so newGame must have run first. The title shows 1-based numbers: world
	/// id 0 and level id 2 display as "1-3".
	/// </summary>
	protected override void initController() {
		int idWorld = __currentLevel.getWorld().getId();
		int idLevel = __currentLevel.getId();
		__controller = new GameControllerAdventure(__manager,idWorld,idLevel);
		__castedController = (GameControllerAdventure)__controller;
		__castedController.setView(this);
		NGUITools.SetActive(__camera,false);      

		__canon  = GameObject.Find("Terrain/Canons/P1");
		
		pause();
		gameFSMNext();
		
		title.text = Localization.instance.Get("adventure_level") +" "+(idWorld+1)+"-"+(idLevel+1);
		updateProgress();
	}
	
	protected void loadLevel() {
		StartCoroutine(loadScene(__currentLevel.getSceneName()));
	}
	

	/// <summary>
	/// Resets the pending end and the end flag, so a new or next level starts without an end popup
	/// queued from the previous one.
	/// </summary>
	public void newGame(string _worldId, string _levelId, AdventureModeManager _manager) {
		setManager(_manager);
		int worldId = int.Parse(_worldId);
		int levelId = int.Parse(_levelId);
		__currentLevel = __manager.getLevel(worldId,levelId);
		__currentLevelState = -1;
		__endOfGame = false;
		updateObjectif();
	}

	public void setManager(AdventureModeManager _manager) {
		__manager = _manager;
	}
	
	
	/// <summary>
	/// While the end popup state is active, escape sends "quit"; in any other state it toggles
	/// between pause and resume.
	/// </summary>
	public override void onEscape() {
		if(!getFSM().ActiveStateName.Equals("Popup Fin Ouvert")) {
			if(__playing) {
				pause();
			} else {
				resume();		
			}
		} else {
			getFSM().SendEvent("quit");
		}
	}
	
	protected void pauseGame() {
		__playing = false;
	}

	protected void resume() {
		getFSM().SendEvent("resume");
	}
	
	protected void quit() {
		getFSM().SendEvent("quit");
	}

	/// <summary>
	/// Clears the pending star count before restarting, so a notification destroyed later cannot
	/// replay the previous attempt's end.
	/// </summary>
	protected void restart() {
		GameUICtrl.Engine.reinit();
		__currentLevelState = -1;
		__endOfGame = false;
		getFSM().SendEvent("restart");
	}


	public void updateStars(string _idWorld, string _idLevel) {
		__levelsView.updateStars(_idWorld,_idLevel);
	}
	
	public void setLevelsView(AdventureUICtrl _view) {
		__levelsView = _view;
	}
	
	/// <summary>
	/// Chooses the localization keys and the counter flags from the level's runtime type. For
	/// example, a LevelScore with goal 1 uses the singular key and replaces "[goal]" with "1".
	/// LevelBille and LevelBilles leave the parameter empty, so "[goal]" becomes an empty string. A
	/// level of any other type leaves both keys empty and keeps the previous flags.
	/// </summary>
	protected void updateObjectif() {
		Level currentLevel = __currentLevel;
		string objectif = string.Empty;
		string objectifShort = string.Empty;
		string parametre = string.Empty;
		if(currentLevel is LevelBille) {
			objectif = "adventure_level_bille";
			objectifShort = "adventure_level_bille_short";
			__useScore = false;
			__useNbShots = true;
			__useNbBubblesOnScreen = false;
		} else if(currentLevel is LevelBilles) {
			objectif = "adventure_level_billes";
			objectifShort = "adventure_level_billes_short";
			__useScore = false;
			__useNbShots = true;
			__useNbBubblesOnScreen = false;
		} else if(currentLevel is LevelScore) {
			int score = ((LevelScore)currentLevel).getScoreObjectif();
			if(score==1) {
				objectif = "adventure_level_1score";
				objectifShort = "adventure_level_1score_short";
			} else {
				objectif = "adventure_level_score";
				objectifShort = "adventure_level_score_short";
			}
			parametre = score.ToString();
			__useScore = true;
			__useNbShots = true;
			__useNbBubblesOnScreen = false;
		} else if(currentLevel is LevelSurvie) {
			int nb = ((LevelSurvie)currentLevel).getNbCoupSurvie();
			if(nb==1) {
				objectif = "adventure_level_1survie";
				objectifShort = "adventure_level_1survie_short";
			} else {
				objectif = "adventure_level_survie";
				objectifShort = "adventure_level_survie_short";
			}
			parametre = nb.ToString();
			__useScore = true;
			__useNbShots = true;
			__useNbBubblesOnScreen = false;
		} else if(currentLevel is LevelNbBille) {
			objectif = "adventure_level_nb_bille";
			objectifShort = "adventure_level_nb_bille_short";
			parametre= ((LevelNbBille)currentLevel).getNbBilles().ToString();
			__useScore = false;
			__useNbShots = true;
			__useNbBubblesOnScreen = true;
		}
		objectif = Localization.instance.Get(objectif).Replace("[goal]",parametre);
		objectifShort = Localization.instance.Get(objectifShort).Replace("[goal]",parametre);
		goal.text = objectifShort;
		pauseGoal.text = objectif;
	}
	
	

	/// <summary>
	/// Finds the two sprites on first use and caches them. A bubble type that the switch does not
	/// list gets an empty sprite name.
	/// </summary>
	public void updateBubbles() {
		if(__currentBubble == null) {
			__currentBubble = currentBubbleContainer.GetComponentInChildren<UISprite>();
		}
		__currentBubble.alpha = 1;
		TypeBille type = __castedController.getCurrentBubble();
		string bill = string.Empty;
		switch(type) {
		case TypeBille.CLASSIQUE_3 :
			bill = "ingame_bubble_3_big";
			break;
		case TypeBille.CLASSIQUE_5 :
			bill = "ingame_bubble_5_big";
			break;
		case TypeBille.CLASSIQUE_7 :
			bill = "ingame_bubble_7_big";
			break;
		case TypeBille.RETARDEMENT :
			bill = "ingame_bubble_3_ret_big";
			break;	
		case TypeBille.BOMBE :
			bill = "ingame_bubble_bombe_big";
			break;
		}
		__currentBubble.spriteName = bill;
		
		if(__nextBubble == null) {
			__nextBubble = nextBubbleContainer.GetComponentInChildren<UISprite>();
		}
		if(__castedController.hasNextBubble()) {
			__nextBubble.alpha = 1;
			type = __castedController.getNextBubble();
			bill = string.Empty;
			switch(type) {
			case TypeBille.CLASSIQUE_3 :
				bill = "ingame_bubble_3_big";
				break;
			case TypeBille.CLASSIQUE_5 :
				bill = "ingame_bubble_5_big";
				break;
			case TypeBille.CLASSIQUE_7 :
				bill = "ingame_bubble_7_big";
				break;
			case TypeBille.RETARDEMENT :
				bill = "ingame_bubble_3_ret_big";
				break;
			case TypeBille.BOMBE :
				bill = "ingame_bubble_bombe_big";
				break;
			}
			__nextBubble.spriteName = bill;			
		} else {
			__nextBubble.alpha = 0;
			lastShot();
			GameUICtrl.Engine.enableCanon();
		}
	}

	/// <summary>
	/// Pause and help stay off while the next bubble slides into the current slot over 0.7 s; the
	/// scale tween ends slightly earlier, at 0.65 s. The origin is saved so that resetNextBubble,
	/// which iTween calls on this object when the move completes, can put the container back.
	/// </summary>
	public void animateNextBubble() {
		disablePause();
		disableHelp();
		__nextBubbleOrigin = nextBubbleContainer.transform.localPosition;
		Hashtable htIn = new Hashtable();
		htIn.Add("position", currentBubbleContainer.transform.localPosition);
		htIn.Add("islocal", true);
		htIn.Add("time", 0.7f);
		htIn.Add("easetype", iTween.EaseType.easeOutBack);
		htIn.Add("oncomplete","resetNextBubble");
		htIn.Add("oncompletetarget",gameObject);
		iTween.MoveTo(nextBubbleContainer,htIn);
		htIn = new Hashtable();
		htIn.Add("scale", currentBubbleContainer.transform.localScale);
		htIn.Add("islocal", true);
		htIn.Add("time", 0.65f);
		iTween.ScaleTo(nextBubbleContainer,htIn);
	}
	
	/// <summary>
	/// Snaps the container back to its origin at zero scale, refreshes both sprites, then grows it
	/// to full size over 0.35 s. After that the cannon, pause and help are enabled again.
	/// </summary>
	protected void resetNextBubble() {
		nextBubbleContainer.transform.localPosition = __nextBubbleOrigin;
		nextBubbleContainer.transform.localScale = Vector3.zero;
		updateBubbles();
		Hashtable htIn = new Hashtable();
		htIn.Add("scale", Vector3.one);
		htIn.Add("islocal", true);
		htIn.Add("time", 0.35f);
		htIn.Add("easetype", iTween.EaseType.easeOutBack);
		iTween.ScaleTo(nextBubbleContainer,htIn);
		GameUICtrl.Engine.enableCanon();
		enablePause();
		enableHelp();
	}
	
	public void currentBubbleHasBeenShot() {
		__currentBubble.alpha = 0;
		lastBubble.destroy();
	}




	/// <summary>
	/// Each enabled counter goes into the first empty label, in the order score, shots, bubbles on
	/// screen. A LevelScore shows bubbles destroyed in progress1 and shots in progress2. A
	/// LevelNbBille shows shots first and the current bubble count second.
	/// </summary>
	public void updateProgress() {
		string txt1 = string.Empty;
		string txt2 = string.Empty;
		if(__useScore) {
			txt1 = Localization.instance.Get("adventure_prefix_score")+" "+__castedController.getBubblesDestroyed();;
		}
		if(__useNbShots) {
			if(txt1.Equals(string.Empty)) {
				txt1 = Localization.instance.Get("adventure_prefix_shoots")+" "+__castedController.getNbShot();;
			} else {
				txt2 = Localization.instance.Get("adventure_prefix_shoots")+" "+__castedController.getNbShot();
			}
		}
		if(__useNbBubblesOnScreen) {
			if(txt1.Equals(string.Empty)) {
				txt1 = Localization.instance.Get("adventure_prefix_bubbles")+" "+Engine.getBilles().Count;
			} else {
				txt2 = Localization.instance.Get("adventure_prefix_bubbles")+" "+Engine.getBilles().Count;
			}
		}	

		progress1.text = txt1;
		progress2.text = txt2;
	}
	
	public void lastShot() {
		SoundsManager.instance.playSound(SoundsManager.SOUNDS_LAST_LIFE);
		NGUITools.SetActive(lastBubble.gameObject,true);
	}
	
	/// <summary>
	/// Converts the anchor's world position to screen space and back through this object's camera.
	/// The destroy callback is a delegate rather than a message, but it still goes through
	/// endPopNotif, so the counter stays balanced.
	/// </summary>
	public void onBubbledozer() {
		Vector2 anchorScreenPos = camera.camera.WorldToScreenPoint(bbDozerAnchor.transform.position);
		Vector3 anchorWorldPos = camera.ScreenToWorldPoint(anchorScreenPos);
		GameObject notifElem = (GameObject)Resources.Load("bbdozer");
		GameObject notif = NGUITools.AddChild(gameObject,notifElem);
		UILabel text = notif.GetComponentInChildren<UILabel>();
		text.text = Localization.instance.Get("arcade_bbdozer");
		text.color = Color.white;
		text.effectColor = EnvConstants.RED_COLOR;
		notif.transform.position = anchorWorldPos;
		OnDestroySendMessage message = notif.AddComponent<OnDestroySendMessage>();
		message.action = endPopNotif;
		__nbNotifsPop++;
    }
	
	/// <summary>
	/// Converts the bubble position from the game camera to screen space and then into UI world
	/// space. The label scales with a third of the bubble radius. Progress is refreshed even when
	/// no points were scored.
	/// </summary>
	public void onCombo(Bille _bille, int _points) {
		if(_points>0) {
			Vector2 screenPos = __camera.camera.WorldToScreenPoint(_bille.getPosition());
			Vector3 worldPos = camera.ScreenToWorldPoint(screenPos);
			popNotif(Localization.instance.Get("arcade_combo")+"\n+"+_points,worldPos,_bille.getRadius()/3,Color.white,EnvConstants.YELLOW_COLOR);
		}
		updateProgress();
	}
	
	/// <summary>
	/// The outline colour follows the bubble type; any type not listed, such as BOMBE, keeps blue.
	/// </summary>
	public void onBilleDestroyed(Bille _bille, int _points) {
		if(_points>0) {
			Vector2 screenPos = __camera.camera.WorldToScreenPoint(_bille.getPosition());
			Vector3 worldPos = camera.ScreenToWorldPoint(screenPos);
			Color effectColor = EnvConstants.BLUE_COLOR;
			switch(_bille.getType()) {
			case TypeBille.RETARDEMENT :
				effectColor = EnvConstants.GREEN_COLOR;
				break;
			case TypeBille.CLASSIQUE_3 :
				effectColor = EnvConstants.GREEN_COLOR;
				break;
			case TypeBille.CLASSIQUE_5 :
				effectColor = EnvConstants.ORANGE_COLOR;
				break;
			case TypeBille.CLASSIQUE_7 :
				effectColor = EnvConstants.RED_COLOR;
				break;
			}
			popNotif("+"+_points,worldPos,_bille.getRadius()/3,Color.white,effectColor);
		}
		updateProgress();
	}
	
	/// <summary>
	/// Uses a label larger than the bubble (1.3 times its radius) and does not refresh progress.
	/// </summary>
	public void onBombeShot(Bille _bille) {
		Vector2 screenPos = __camera.camera.WorldToScreenPoint(_bille.getPosition());
		Vector3 worldPos = camera.ScreenToWorldPoint(screenPos);
		popNotif(Localization.instance.Get("arcade_boum"),worldPos,_bille.getRadius()*1.3f,Color.white,EnvConstants.BROWN_COLOR);
	}
	
	/// <summary>
	/// Instantiates the "notif" prefab under this object and multiplies its prefab scale. On
	/// destruction it sends "endPopNotif" back here, which pairs each increment of the counter with
	/// one decrement.
	/// </summary>
	protected void popNotif(string _content, Vector3 _position, float _scale, Color _textcolor, Color _effectcolor) {
		GameObject notifElem = (GameObject)Resources.Load("notif");
		GameObject notif = NGUITools.AddChild(gameObject,notifElem);
		UILabel text = notif.GetComponentInChildren<UILabel>();
		text.text = _content;
		text.color = _textcolor;
		text.effectColor = _effectcolor;
		notif.transform.position = _position;
		notif.transform.localScale *= _scale;
		OnDestroySendMessage message = notif.AddComponent<OnDestroySendMessage>();
		message.target = gameObject;
		message.message = "endPopNotif";
		__nbNotifsPop++;
	}
	
	/// <summary>
	/// Clamps the counter at zero. When the last notification goes away and an end is pending, it
	/// calls onEnd again, which now opens the popup.
	/// </summary>
	protected void endPopNotif() {
		__nbNotifsPop--;
		if(__nbNotifsPop<0) {
			__nbNotifsPop = 0;
		}
		if(__nbNotifsPop==0) {
			if(__currentLevelState!=-1) {
				onEnd(__currentLevelState);
			}
		}
	}
	
	/// <summary>
	/// While notifications are alive, only the stars are stored. A positive count picks the success
	/// title by suffix, for example "adventure_end_success_3" with the "level_end" event. Zero
	/// picks the failure title with "death". __endOfGame is set in both cases.
	/// </summary>
	public void onEnd(int _nbStars) {
		if(__nbNotifsPop>0) {
			__currentLevelState = _nbStars;
		} else {
			__endPopupNbStars = _nbStars;
			if(_nbStars>0) {
				endPopupTitle.text = Localization.instance.Get("adventure_end_success_"+_nbStars);
				getFSM().SendEvent("level_end");
				SoundsManager.instance.playSound(SoundsManager.SOUNDS_LEVEL_DONE);
			} else {
				endPopupTitle.text = Localization.instance.Get("adventure_end_failed");
				getFSM().SendEvent("death");
				SoundsManager.instance.playSound(SoundsManager.SOUNDS_LEVEL_FAILED);
			}
			disableHelp();
			disablePause();
			end();
		}
		__endOfGame = true;
	}
	
	protected void updateButtonToHighlight() {
		__nextEnable = isNextAvailable();
		if(__nextEnable) {
			__buttonToHighlight = nextLevelButton;
		} else {
			__buttonToHighlight = restartLevelButton;
		}
	}

	/// <summary>
	/// Next is offered only when a following level exists and the manager reports it as unlocked.
	/// </summary>
	protected bool isNextAvailable() {
		Level nextLevel = __manager.getNextLevel(__currentLevel);
		if(nextLevel!=null) {
			return (__manager.isLevelUnlocked(nextLevel.getWorld().getId(),nextLevel.getId()));
		} else {
			return false;
		}
	}

	public void onDeath() {
		onEnd(0);
	}

	/// <summary>
	/// Lit stars get full alpha and the rest get 0.3; with 2 stars and 3 sprites the alphas are 1,
	/// 1 and 0.3. Both button pulses stop, the pending state clears, and the stars and title shrink
	/// to zero so that showStars can animate them in.
	/// </summary>
	protected void end() {
		for(int i=0; i<endPopupStars.Length; i++) {
			endPopupStars[i].alpha = (i<__endPopupNbStars)? 1 : 0.3f;
		}
		customPivot.enabled = true;
		updateButtonToHighlight();
		restartLevelButton.GetComponent<TweenScale>().enabled = false;
		restartLevelButton.transform.localScale = Vector3.one;
		nextLevelButton.GetComponent<TweenScale>().enabled = false;
		nextLevelButton.transform.localScale = Vector3.one;
		__currentLevelState = -1;
		for(int i=0; i<endPopupStars.Length; i++) {
			endPopupStars[i].gameObject.transform.localScale = Vector3.zero;
		}
		endPopupTitle.transform.localScale = Vector3.zero;
		endPopupTitle.alpha = 0;
	}
	
	/// <summary>
	/// Hides the next button when it is unavailable, then repositions the table so that the
	/// remaining buttons close the gap.
	/// </summary>
	public void updateEndPopup() {
		NGUITools.SetActive(nextLevelButton,__nextEnable);
		bottomButtonsContainer.Reposition();
		endPopupTitle.transform.localScale = Vector3.zero;
		for(int i=0; i<endPopupStars.Length; i++) {
			endPopupStars[i].gameObject.transform.localScale = Vector3.zero;
		}
	}
	
	/// <summary>
	/// Star i grows to scale 100 over 0.35 s after a delay of 0.1 × i. Only stars that end made
	/// fully opaque play a sound, and each sound uses the same delay. With 3 stars, the title
	/// starts after (0.35 / 2) × 3 = 0.525 s, grows to scale 142, and then starts the highlight
	/// pulse.
	/// </summary>
	public void showStars() {
		float animDuration = 0.1f;
		float totalDuration = 0.35f;
		Hashtable htIn = new Hashtable();
		for(int i=0; i<endPopupStars.Length; i++) {
			htIn = new Hashtable();
			htIn.Add("scale", Vector3.one*100);
			htIn.Add("islocal", true);
			htIn.Add("time", totalDuration);
			htIn.Add("delay", animDuration*i);
			htIn.Add("easetype", iTween.EaseType.easeOutBack);
			iTween.ScaleTo(endPopupStars[i].gameObject,htIn);
			if(endPopupStars[i].alpha==1) {
				SoundsManager.instance.playSound(SoundsManager.SOUNDS_STAR, animDuration*i);
			}
		}
		htIn = new Hashtable();
		htIn.Add("scale", Vector3.one * 142);
		htIn.Add("islocal", true);
		htIn.Add("time", totalDuration);
		htIn.Add("delay", (totalDuration/2)*endPopupStars.Length);
		htIn.Add("easetype", iTween.EaseType.easeOutBack);
		htIn.Add("oncomplete","scaleHighLightButton");
		htIn.Add("oncompletetarget",gameObject);
		endPopupTitle.alpha = 1;
		iTween.ScaleTo(endPopupTitle.gameObject, htIn);
		customPivot.enabled = false;
	}
	
	protected void scaleHighLightButton() {
		__buttonToHighlight.GetComponent<TweenScale>().enabled = true;
	}

	public void next() {
		getFSM().SendEvent("next");
	}

	/// <summary>
	/// Only resets this object's state for the following level; it does nothing when there is no
	/// next level.
	/// </summary>
	public void loadNextLevel() {
		Level nextLevel = __manager.getNextLevel(__currentLevel);
		if(nextLevel!=null) {
			newGame(nextLevel.getWorld().getId().ToString(),nextLevel.getId().ToString(),__manager);
		}
	}
	
	
	public void hideCanonRestart() {
		hideCanon();
	}
}
