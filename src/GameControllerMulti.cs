/*
 * Drives a two-player, turn-based game whose state is exchanged with a server as XML. A new game
 * starts playing at once; a game opened by id is fetched with GetGameState, and loadGame parses
 * the reply to choose between playing, replaying the opponent's last launch or waiting. On a local
 * throw, billeThrow keeps the level before the shot and billeStop sends it with the cannon angle
 * and the resulting level; a replay fires the stored launch, then hands control back. death closes
 * a round on the server, and two first-launch flags choose which server call creates the game or
 * round.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

public class GameControllerMulti : GameController
{
	/// <summary>
	/// update runs the engine only in PLAYING and REPLAYING_BILLE; billeStop and death also branch
	/// on this state.
	/// </summary>
	public enum State
	{
		PLAYING,
		WAITING_OTHER_PLAYER,
		REPLAYING_BILLE,
		WAIT_REPLAY_BILLE,
		DISABLE,
	}
	
	protected State __state;
	
	//game var
	protected int __idGame;
	protected int[]	__playersId;
	protected string[] __playersName;
	protected int[]	__playersScore;
	protected string __levelId;
	
	/// <summary>
	/// 0 or 1, the position of __myPlayerId in __playersId; set by updateMyPlayerIndex and used to
	/// pick terrain, cannon and score slot.
	/// </summary>
	protected int		__myPlayerIndex;
	protected bool		__isFaceToFace;
	protected GameObject[]	__canons;
	protected GameObject[]	__extremiteCanons;
	
	/// <summary>
	/// __gameFirstLaunch makes the next save create the game on the server and __roundFirstLaunch
	/// makes it create a round; saveThrow and death clear both after sending.
	/// </summary>
	protected bool		__gameFirstLaunch;
	protected bool		__roundFirstLaunch;
	
	/// <summary>
	/// Set when a loaded round end leaves nbRounds at 1 or less, so a win during that replay
	/// deletes the game instead of the round.
	/// </summary>
	protected bool		__gameEnded;
	
	protected MultiUICtrl __view;
	
	/// <summary>
	/// Reply from DelRound kept when a next round exists, so reloadRound can load it later; death
	/// clears it.
	/// </summary>
	protected object		__lastResult;
	
	//TEST  XML 
	protected string		__currentThrow	= "<bubbledozer><level nb_coups='1' ><bubble name='Bille_1' x='2.966965' z='18.48177' diametre='15.32016' num='3' type='basic' initial_num='3' /></level><launch canon='20.59' name='Bille_2'><result><level nb_coups='2' ><bubble name='Bille_2' x='13.30846' z='14.49253' diametre='4.04' num='3' type='basic' initial_num='3' /></level></result></launch></bubbledozer>";
	
	[SerializeField]    protected int					__myPlayerId	= 1;
	/// <summary>
	/// Level snapshot taken before the local shot, by toPlayState and billeThrow; it is sent as the
	/// level part ahead of the launch element.
	/// </summary>
	[SerializeField]    protected string				__levelToXML		= string.Empty;
	/// <summary>
	/// Launch element of the opponent's last shot, stored by toWaitReplayState and fired by
	/// toReplayState.
	/// </summary>
	[SerializeField]    protected string				__launchNode		= string.Empty;
	[SerializeField]    protected bool					__isFriendGame		= true;
	[SerializeField]    protected string				__lastMessage		= string.Empty;
	
	
	
	/// <summary>
	/// Starts a new game locally. The player index must be known before initCanon, which reads it
	/// to pick the face-to-face terrain and cannon. Scores start at 0 each, the game is flagged as
	/// a first launch so the first save creates it on the server, and the controller ends in
	/// PLAYING.
	/// </summary>
	public GameControllerMulti(int _userId,int[]  _playersId,string[] _playersName,string _levelId, bool _isFaceToFace, bool _isFriendGame, MultiUICtrl _ctrl)
	{
		__isFaceToFace = _isFaceToFace;
		__isFriendGame = _isFriendGame;
		__playersId = _playersId;
		__playersName = _playersName;
		
		__myPlayerId = _userId;
		updateMyPlayerIndex();
		
		__playersScore = new int[2];
		__playersScore[0] = 0;
		__playersScore[1] = 0;
		
		__levelId = _levelId;
		
		__gameFirstLaunch = true;
		__roundFirstLaunch = false;
		
		__gameEnded = false;
		
		initCanon();
		
		__view = _ctrl;
		GameObject tmpStatic = GameObject.Find("Terrain/StaticBilles");
		if(tmpStatic != null)
			__staticBilles = tmpStatic;
		
		loadStaticBilles();
		
		if(__view != null)
			__view.setTopBarScore(__playersScore,__playersName);
		
		toPlayState();
	}
	
	/// <summary>
	/// Opens an existing game by id: only the ids are set here, and the server reply reaches
	/// loadGame, which builds players, level and state. The optional flag is sent as 1 or 0.
	/// </summary>
	public GameControllerMulti(int _userId,int _idGame, MultiUICtrl _ctrl,bool _callSpecialService=false)
	{
		__gameFirstLaunch = false;
		__idGame = _idGame;
		__myPlayerId = _userId;
		
		int callSpecial = 0;
		if(_callSpecialService)
			callSpecial = 1;
		
		SecurityManager.GetGameState(__myPlayerId,_idGame,callSpecial,loadGame);
		
		__view = _ctrl;
	}
	
	protected void loadGame(object _result)
	{
		__gameFirstLaunch = false;
		string result = (string)_result;
		
		__currentThrow = result;
		
		XmlDocument xml = new XmlDocument();
		xml.XmlResolver = null;
		// A reply that is not valid XML shows an error and leaves the controller as it was.
		try
		{
			xml.LoadXml(result);
		}catch
		{
			ErrorMgr.Show("error_xml");
			xml = null;
		}
		
		if(xml != null)
		{
			XmlNode root = xml.DocumentElement;
			XmlAttributeCollection attribute = root.Attributes;
			
			// An abandoned game is deleted and nothing else is loaded.
			int abandon = int.Parse(attribute.GetNamedItem("abandon").InnerText);
			if(abandon == 1)
			{
				Debug.Log("ABANDON");
				SecurityManager.DelGame(__myPlayerId,__idGame,abandonGameDeleted);
			}
			else
			{
				// Player ids, URL-escaped names and scores come from root attributes; the index is
				// recomputed once the ids are known, before initCanon reads it.
				__playersId = new int[2];
				__playersId[0] = int.Parse(attribute.GetNamedItem("id_player_1").InnerText);
				__playersId[1] = int.Parse(attribute.GetNamedItem("id_player_2").InnerText);
				
				__playersName = new string[2];
				
				__playersName[0] = WWW.UnEscapeURL(attribute.GetNamedItem("name_player_1").InnerText);
				__playersName[1] = WWW.UnEscapeURL(attribute.GetNamedItem("name_player_2").InnerText);
				
				__playersScore = new int[2];
				__playersScore[0] = int.Parse(attribute.GetNamedItem("score_1").InnerText);
				__playersScore[1] = int.Parse(attribute.GetNamedItem("score_2").InnerText);
				
				int playingId = int.Parse(attribute.GetNamedItem("playing").InnerText);
				int isEnded   = int.Parse(attribute.GetNamedItem("is_ended").InnerText);
				
				__isFaceToFace = (int.Parse(attribute.GetNamedItem("isFaceToFace").InnerText)==1);
				__isFriendGame = (int.Parse(attribute.GetNamedItem("isFriendGame").InnerText)==1);
				
				if(attribute.GetNamedItem("message")!=null)
				{
					setNewMessage(WWW.UnEscapeURL(attribute.GetNamedItem("message").InnerText));
				}
				
				updateMyPlayerIndex();
				
				//parsing
				XmlNode levelNode = root.SelectSingleNode("/bubbledozer/level");
				XmlNode launchNode = root.SelectSingleNode("/bubbledozer/launch");
				
				// The saved starting level is loaded first; the branches below may reset and
				// replace it.
				initCanon();
				resetLevel();
				
				__gameEnded = false;
				if(levelNode!=null)
				{
					loadLevelFromXML(levelNode.OuterXml);
				}
				
				// fin de round
				if(playingId == -1)
				{
					//on donne le round "par défault a soit meme"
					int round = int.Parse(attribute.GetNamedItem("nbRounds").InnerText);
					// A playing value of -1 marks a finished round to be replayed: nbRounds is
					// taken off the local score, and with nbRounds of 1 or less the game is marked
					// ended. Example: a local score of 2 with nbRounds 1 becomes 1 and __gameEnded
					// turns true.
					__playersScore[__myPlayerIndex] -= round;
					
					if(round <= 1)
					{
						__gameEnded = true;
					}
					
					toWaitReplayState(launchNode.OuterXml);
				}
				else if(playingId == __myPlayerId)
				{
					//sinon gain normal
					int round = int.Parse(attribute.GetNamedItem("nbRounds").InnerText);
					// Local turn after a round: nbRounds - 1 is taken off the local score, so
					// nbRounds 3 removes 2 and nbRounds 1 removes nothing.
					int victory = (round - 1);
					
					// fin de round
					__playersScore[__myPlayerIndex] -= victory;
					
					// is_ended -1, or 1 when ended_by is the local player, starts a fresh round at
					// once with __roundFirstLaunch set so the next save uses NewRound; any other
					// value first replays the opponent's launch.
					if(isEnded == -1)
					{
						resetLevel();
						toPlayState();
						__roundFirstLaunch = true;
					}
					else if(isEnded == 1)
					{
						int endedBy = int.Parse(attribute.GetNamedItem("ended_by").InnerText);
						if(endedBy == __myPlayerId)
						{
							resetLevel();
							toPlayState();
							__roundFirstLaunch = true;
						}
						else
							toWaitReplayState(launchNode.OuterXml);
					}
					else
						toWaitReplayState(launchNode.OuterXml);
				}
				else
				{
					// Opponent's turn: only the level after the last launch is shown, and the
					// controller waits.
					XmlNode resultBubble = root.SelectSingleNode("/bubbledozer/launch/result/level");
					resetLevel();
					loadLevelFromXML(resultBubble.OuterXml);
					
					toWaitState();
				}
				
				if(__view != null)
					__view.onGameLoaded();
				
				// Static balls are loaded only when a fresh round starts; otherwise any existing
				// static ball group is hidden.
				if(__roundFirstLaunch)
					loadStaticBilles();
				else if(__staticBilles != null)
					__staticBilles.SetActive(false);
				
				Debug.Log("NAMES : " + __playersName[0] + " / " + __playersName[1]);
			}
		}
	}
	
	protected override void initCanon()
	{
		__terrain = GameObject.Find("Terrain");
		
		// GameObject.Find skips inactive objects, so a terrain deactivated by an earlier call
		// could not be found again; the cached reference is kept instead.
		if(__terrainP1 == null)
			__terrainP1 = GameObject.Find("Terrain/P1");
		
		if(__terrainP2 == null)
			__terrainP2 = GameObject.Find("Terrain/P2");
		
		// Both cannons and their tips are kept so loadBubbleThrow can fire from either side.
		__canons = new GameObject[2];
		__canons[0] = GameObject.Find("Terrain/Canons/P1/PtCanon/Canon");
		__canons[1] = GameObject.Find("Terrain/Canons/P2/PtCanon/Canon");
		
		__extremiteCanons =  new GameObject[2];
		__extremiteCanons[0] = GameObject.Find("Terrain/Canons/P1/PtCanon/Canon/ExtremiteCanon");
		__extremiteCanons[1] = GameObject.Find("Terrain/Canons/P2/PtCanon/Canon/ExtremiteCanon");
		
		//face to face
		if(__isFaceToFace)
		{
			// Face to face, each player sees their own side: index 0 uses terrain and cannon P1
			// with number 1, index 1 uses P2 with number 2, and only that cannon's fuse particles
			// emit.
			if(__myPlayerIndex == 0)
			{
				__terrainP1.SetActive(true);
				__terrainP2.SetActive(false);
				
				//meche effect
				GameObject.Find("Terrain/Canons/P2/PtCanon/Canon/Cylinder/Meche").GetComponent<ParticleSystem>().enableEmission = false;
				GameObject.Find("Terrain/Canons/P1/PtCanon/Canon/Cylinder/Meche").GetComponent<ParticleSystem>().enableEmission = true;
				
				__gameEngine.setCanon(__canons[0],"Terrain/Canons/P1/PtCanon/Canon",1);
			}
			else
			{
				__terrainP1.SetActive(false);
				__terrainP2.SetActive(true);
				
				//meche effect
				GameObject.Find("Terrain/Canons/P2/PtCanon/Canon/Cylinder/Meche").GetComponent<ParticleSystem>().enableEmission = true;
				GameObject.Find("Terrain/Canons/P1/PtCanon/Canon/Cylinder/Meche").GetComponent<ParticleSystem>().enableEmission = false;
				
				__gameEngine.setCanon(__canons[1],"Terrain/Canons/P2/PtCanon/Canon",2);
			}
		}
		else
		{
			// Otherwise both players share side P1 and the second cannon group is hidden.
			__terrainP1.SetActive(true);
			//sinon : 2 player -> instance 
			if(__terrainP2 != null)
				__terrainP2.SetActive(false);

			GameObject tmpCanonP2 = GameObject.Find("Terrain/Canons/P2");
			if(tmpCanonP2 != null)
				tmpCanonP2.SetActive(false);
			
			__gameEngine.setCanon(__canons[0],"Terrain/Canons/P1/PtCanon/Canon",1);
		}
	}
	
	public override void update(float _dt)
	{
		switch(__state)
		{
		case State.PLAYING:
			__gameEngine.update(_dt);
			break;
		case State.REPLAYING_BILLE:
			__gameEngine.update(_dt);
			break;
		default:
			break;
		}
	}
	
	public override void billeStop(Bille _bille)
	{
		base.billeStop(_bille);
		
		// PLAYING: a local shot has settled, so it is sent. REPLAYING_BILLE: the opponent's shot
		// has settled; the result is checked against __currentThrow and the local player gets the
		// turn.
		switch(__state)
		{
		case State.PLAYING:
			saveThrow();
			break;
		case State.REPLAYING_BILLE:
			checkThrowResult(__currentThrow);
			toPlayState();
			
			if(__view != null)
				__view.endReplay(true);
			
			break;
		default:
			break;
		}
	}
	
	public override void billeDestroyed(Bille _bille)
	{
		base.billeDestroyed(_bille);
	}

	public override void billeThrow ()
	{
		base.billeThrow ();
		// Snapshot before the ball moves, paired with the after-shot level in saveThrow and death.
		__levelToXML = saveLevelToXML();
		__gameEngine.disableCanon();
	}

	protected void gameSaved(object _result)
	{
		if(__view != null)
			__view.hideLoading();
		
		XmlDocument xml = new XmlDocument();
		xml.XmlResolver = null;
		xml.LoadXml((string)_result);
		
		XmlNode root = xml.DocumentElement;
		XmlAttributeCollection attribute = root.Attributes;
		
		int idGame = int.Parse(attribute.GetNamedItem("id_game").InnerText);
		// An id_game of -1 means the server did not create the game; otherwise the id is kept for
		// every later call.
		if(idGame != -1)
		{
			__idGame = idGame;
		
			toWaitState();
		}
		else
		{
			if(__view != null)
				__view.errorCreationPartie();
			
			Debug.Log("Erreur lors de ma création de la partie");
		}
	}

	public override void death ()
	{
		base.death ();
		
		Debug.Log("DEATH");
		
		__lastResult = null;
		
		// In PLAYING the local shot lost the round: the opponent scores and the round is reported.
		// Otherwise the death came during a replay, so the opponent's shot lost: the local player
		// scores and the round or game is deleted.
		if(__state == State.PLAYING)
		{
			__state = State.DISABLE;
			
			string xml = string.Empty;
			xml += __levelToXML;
			
			//last result
			xml += "<launch canon='" + __gameEngine.getCanonRot().ToString(CultureInfo.InvariantCulture) + "' name='" + __gameEngine.getLastBilleName() + "'>";
			xml += "<result>";
			xml += saveLevelToXML();
			xml += "</result>";
			xml += "</launch>";
			
			__playersScore[getOtherPlayerIndex()]++;
			
			Dictionary<string, string> args = new Dictionary<string, string>();
			args.Add("id_game",__idGame.ToString());
			args.Add("player1",__playersId[0].ToString());
			args.Add("player2",__playersId[1].ToString());
			
			args.Add("xml",xml);
			
			args.Add("score1",__playersScore[0].ToString());
			args.Add("score2",__playersScore[1].ToString());
			
			args.Add("my_user",__myPlayerId.ToString());
			args.Add("sender_name",WWW.EscapeURL(__playersName[__myPlayerIndex]));
			
			// next is the server callback: newRound while the opponent's score stays below
			// NB_ROUNDS_TO_WIN, with playing set to the local id; gameEnded once it reaches it,
			// with playing set to -1.
			Action<object> next = null;
			
			//fin de partie ?
			if(__playersScore[getOtherPlayerIndex()] < Constants.NB_ROUNDS_TO_WIN)
			{
				//on designe l'autre joueur comme gagnant pour le tour
				args.Add("playing",__myPlayerId.ToString());
				next = newRound;
			}
			else
			{
				Debug.Log("LOOSER GAME");
				
				//on finit la partie (le joueur courant a perdu)
				args.Add("playing","-1");
				next = gameEnded;
			}
			
			//premier lancement de la partie, on met les paramètres
			if(__gameFirstLaunch)
			{
				// The first save of a new game also carries names, scene and game flags, since the
				// game does not exist on the server yet; a first round uses EndRoundNewRound and
				// later rounds EndRound.
				args.Add("namePlayer1",WWW.EscapeURL(__playersName[0]));
				args.Add("namePlayer2",WWW.EscapeURL(__playersName[1]));
				args.Add("scene",__levelId);
				int isFace = __isFaceToFace ? 1 :0;
				args.Add("isFaceToFace",isFace.ToString());
				
				int isFriend = __isFriendGame ? 1 :0;
				args.Add("isFriendGame",isFriend.ToString());
				
				SecurityManager.EndRoundNewGame(args,next);
			}
			//premier round on est obligé de créer un nouveau round (pas de tour ni de fin)
			else if(__roundFirstLaunch)
			{
				SecurityManager.EndRoundNewRound(args,next);
			}
			else
			{
				SecurityManager.EndRound(args,next);
			}
		}
		else
		{
			__playersScore[__myPlayerIndex]++;
			
			__state = State.DISABLE;
			
			if(__view != null)
				__view.endReplay(false);
			
			// __gameEnded comes from loadGame; the reply of DelRound goes to loadNextRound.
			if(!__gameEnded)
			{
				Debug.Log("WINNER ROUND");
				//on supprimer le tour
				SecurityManager.DelRound(__myPlayerId,__idGame,loadNextRound);
			}
			else
			{
				Debug.Log("WINNER GAME");
				//on finit la partie (le joueur courant a gagné)
				SecurityManager.DelGame(__myPlayerId,__idGame,gameEnded);
			}
		}
		// Cleared on both paths so later saves use the plain round and turn calls.
		__gameFirstLaunch = false;
		__roundFirstLaunch = false;
		
		if(__view != null)
			__view.setTopBarScore(__playersScore,__playersName);
		
		Debug.Log("SCORE : " + __playersScore[0] + " / " + __playersScore[1]);
	}

	protected void loadNextRound(object _result)
	{
		Debug.Log((string)_result);

		XmlDocument xml = new XmlDocument();
		xml.XmlResolver = null;
		xml.LoadXml((string)_result);
		
		XmlNode root = xml.DocumentElement;
		XmlAttributeCollection attribute = root.Attributes;
		
		int next = int.Parse(attribute.GetNamedItem("next_round").InnerText);

		if(__view != null)
			__view.endOfRound(true);

		// A next_round of 1 keeps the reply for reloadRound; any other value waits for the
		// opponent.
		if(next == 1)
		{
			__lastResult = _result;
		}
		else
		{
			toWaitState();
		}
	}
	
	public void reloadRound()
	{
		// Does nothing until loadNextRound has stored a reply.
		if(__lastResult != null)
			loadGame(__lastResult);
	}

	protected void newRound(object _result)
	{
		XmlDocument xml = new XmlDocument();
		xml.XmlResolver = null;
		Debug.Log(_result);
		xml.LoadXml((string)_result);

		XmlNode root = xml.DocumentElement;
		XmlAttributeCollection attribute = root.Attributes;
		
		// When the reply carries id_game, it replaces the stored id.
		if(attribute.GetNamedItem("id_game") != null)
			__idGame = int.Parse(attribute.GetNamedItem("id_game").InnerText);
		
		// The next saveThrow will then open the round with NewRound.
		__roundFirstLaunch = true;
		
		resetLevel();
		
		loadStaticBilles();

		if(__view != null)
			__view.endOfRound(false);
		
		toPlayState();
	}
	
	protected void saveThrow()
	{
		if(__view != null)
			__view.showLoading();
		
		string xml = string.Empty;
		xml += __levelToXML;
		xml += "<launch canon='" + __gameEngine.getCanonRot().ToString(CultureInfo.InvariantCulture) + "' name='" + __gameEngine.getLastBilleName() + "'>";
		xml += "<result>";
		xml += saveLevelToXML();
		xml += "</result>";
		xml += "</launch>";
		
		// A brand-new game sends everything the server needs to create it; the first shot of a
		// round opens a round; later shots only update the game state. Each branch passes the turn
		// by naming the other player's id in playing.
		if(__gameFirstLaunch)
		{
			Dictionary<string, string> args = new Dictionary<string, string>();
			args.Add("player1",__playersId[0].ToString());
			args.Add("player2",__playersId[1].ToString());
			
			args.Add("namePlayer1",WWW.EscapeURL(__playersName[0]));
			args.Add("namePlayer2",WWW.EscapeURL(__playersName[1]));
			
			args.Add("playing",__playersId[getOtherPlayerIndex()].ToString());
			args.Add("scene",__levelId);
			int isFace = __isFaceToFace ? 1 :0;
			args.Add("isFaceToFace",isFace.ToString());
			
			int isFriend = __isFriendGame ? 1 :0;
			args.Add("isFriendGame",isFriend.ToString());
			
			args.Add("xml",xml);
			
			SecurityManager.NewGame(args,gameSaved);
		}
		else if(__roundFirstLaunch)
		{
			Dictionary<string, string> args = new Dictionary<string, string>();
			args.Add("id_game",__idGame.ToString());
			args.Add("playing",__playersId[getOtherPlayerIndex()].ToString());
			args.Add("sender_name",WWW.EscapeURL(__playersName[__myPlayerIndex]));
			
			args.Add("xml",xml);
			
			SecurityManager.NewRound(args,toWaitState);
		}
		else
		{
			Dictionary<string, string> args = new Dictionary<string, string>();
			args.Add("id_game",__idGame.ToString());
			args.Add("sender_name",WWW.EscapeURL(__playersName[__myPlayerIndex]));
			
			args.Add("xml",xml);
			args.Add("playing",__playersId[getOtherPlayerIndex()].ToString());
			
			SecurityManager.SetGameState(args,toWaitState);
		}
		
		__gameFirstLaunch = false;
		__roundFirstLaunch = false;
	}
	
	protected void toPlayState()
	{
		// The level as it stands before the coming shot becomes the level part of the next save.
		__levelToXML = saveLevelToXML();
		
		if(__isFaceToFace)
		{
			if(__myPlayerIndex == 0)
			{
				__terrainP1.SetActive(true);
				__terrainP2.SetActive(false);
			}
			else
			{
				__terrainP1.SetActive(false);
				__terrainP2.SetActive(true);
			}
		}
		
		if(__view != null)
			__view.setPlayerNameCurrentlyPlaying(__playersName[__myPlayerIndex]);
		
		if(__view != null)
			__view.setTopBarScore(__playersScore,__playersName);
		
		__state = State.PLAYING;
		__gameEngine.enableCanon();
	}
	
	/// <summary>
	/// Overload with the callback signature used by the server calls.
	/// </summary>
	protected void toWaitState(object _result)
	{
		if(__view != null)
			__view.hideLoading();
		
		toWaitState();
	}
	
	protected void toWaitState()
	{
		if(__view != null)
			__view.endOfTurn();
		
		Debug.Log("WAIT STATE");
		
		__state = State.WAITING_OTHER_PLAYER;
		__gameEngine.disableCanon();
	}
	
	protected void toWaitReplayState(string _launchNode)
	{
		__launchNode = _launchNode;
		
		__state = State.WAIT_REPLAY_BILLE;
		__gameEngine.disableCanon();
		
		// Face to face, the opponent's side is shown, the reverse of toPlayState.
		if(__isFaceToFace)
		{
			if(__myPlayerIndex != 0)
			{
				__terrainP1.SetActive(true);
				__terrainP2.SetActive(false);
			}
			else
			{
				__terrainP1.SetActive(false);
				__terrainP2.SetActive(true);
			}
		}
		
		if(__view != null)
		{
			__view.setPlayerNameCurrentlyPlaying(__playersName[getOtherPlayerIndex()]);
			__view.onNewReplay();
		}
	}
	
	public void toReplayState()
	{
		// Needs toWaitReplayState to have run first, since it stores the launch XML fired here.
		__state = State.REPLAYING_BILLE;
		__gameEngine.disableCanon();
		
		if(__isFaceToFace)
		{
			if(__myPlayerIndex != 0)
			{
				__terrainP1.SetActive(true);
				__terrainP2.SetActive(false);
			}
			else
			{
				__terrainP1.SetActive(false);
				__terrainP2.SetActive(true);
			}
		}
		
		loadBubbleThrow(__launchNode);
	}
	
	protected void updateMyPlayerIndex()
	{
		// Any id other than the first player's, even one matching neither, gives index 1.
		if(__myPlayerId == __playersId[0])
		{
			__myPlayerIndex = 0;
		}
		else
		{
			__myPlayerIndex = 1;
		}
	}
	
	public int getOtherPlayerIndex()
	{
		if(__myPlayerIndex == 0)
			return 1;
		else
			return 0;
	}
	
	public void loadBubbleThrow(string _xml)
	{
		XmlDocument xml = new XmlDocument();
		xml.XmlResolver = null;
		xml.LoadXml(_xml);
		
		XmlNode root = xml.DocumentElement;
		XmlAttributeCollection attribute = root.Attributes;
		
		// The angle was written with the invariant culture, so it is read the same way whatever
		// the device culture.
		float canonRotation = float.Parse(attribute.GetNamedItem("canon").InnerText, CultureInfo.InvariantCulture);
		string billeName = attribute.GetNamedItem("name").InnerText;
		
		// Face to face, the shot comes from the opponent's cannon; otherwise from the shared first
		// cannon.
		if(__isFaceToFace)
		{
			int playerIndex = getOtherPlayerIndex();
			__gameEngine.fireTemporized(canonRotation,billeName,__canons[playerIndex],__extremiteCanons[playerIndex]);
		}
		else
		{
			__gameEngine.fireTemporized(canonRotation,billeName,__canons[0],__extremiteCanons[0]);
		}
	}

	public void gameEnded(object _result)
	{
		Debug.Log("FIN DE PARTIE");
		Debug.Log((string)_result);
		
		XmlDocument xml = new XmlDocument();
		xml.XmlResolver = null;
		xml.LoadXml((string)_result);

		XmlNode root = xml.DocumentElement;
		XmlAttributeCollection attribute = root.Attributes;
		
		int winner = int.Parse(attribute.GetNamedItem("winner").InnerText);
		// A winner of 1 shows the victory screen; any other value shows the defeat screen.
		if(winner == 1)
		{
			if(__view != null)
				__view.endOfGame(true);
		}
		else
		{
			if(__view != null)
				__view.endOfGame(false);
		}
	}
	
	public bool sendMessage(string _text)
	{
		int playerId = __playersId[getOtherPlayerIndex()];
		
		bool result = true;
		
		if(result)
		{
			Dictionary<string, string> args = new Dictionary<string, string>();
			args.Add("id_game",__idGame.ToString());
			args.Add("message_to",playerId.ToString());
			args.Add("message_text",_text);
			
			SecurityManager.SendMessage(args,messageSent);
		}
		
		return result;
	}

	protected void messageSent(object _result)
	{
		XmlDocument xml = new XmlDocument();
		xml.XmlResolver = null;
		Debug.Log((string)_result);
		xml.LoadXml((string)_result);
		
		XmlNode root = xml.DocumentElement;
		XmlAttributeCollection attribute = root.Attributes;
		
		int messageResult = int.Parse(attribute.GetNamedItem("result").InnerText);
		// -1 is the only result treated as failure, and it is only logged.
		if(messageResult == -1)
		{
			Debug.Log("ERREUR LORS DE L'ENVOI DU MESSAGE");
		}
	}
	
	public string getMessage()
	{
		return __lastMessage;
	}
	
	protected void abandonGameDeleted(object _result)
	{
		if(__view != null)
		{
			__view.hideLoading();
			__view.back();
		}
	}
	
	public string getLevelId()
	{
		return __levelId;
	}
	
	public string getPlayerName(int _num)
	{
		// Player numbers are 1-based: 1 reads index 0 and 2 reads index 1.
		return __playersName[_num-1];
	}
	
	public int getPlayerScore(int _num)
	{
		return __playersScore[_num-1];
	}
	
	public int getPlayerId(int _num)
	{
		return __playersId[_num-1];
	}
	
	public void setNewMessage(string _message)
	{
		__lastMessage = _message;
		
		// The view is only told whether a message is present; getMessage returns its text.
		if(__view != null)
			__view.onNewMessage((_message!=string.Empty));
	}
	
	public int getGameId()
	{
		return __idGame;
	}
	
	public bool isFriendlyGame()
	{
		return __isFriendGame;
	}
	
	/// <summary>
	/// Rebuilds the waiting state from __currentThrow, the last game XML received, without a server
	/// call. It always ends in the waiting state, showing the result level, unless no game XML was
	/// received yet (a new game), which leaves everything as it is.
	/// </summary>
	public override void alerteGenerale()
	{
		Debug.Log("/!\\ /!\\ /!\\   Alerte générale   /!\\ /!\\ /!\\");
		
		string result = __currentThrow;
		
		XmlDocument xml = new XmlDocument();
		xml.XmlResolver = null;
		xml.LoadXml(result);
		
		XmlNode root = xml.DocumentElement;
		XmlAttributeCollection attribute = root.Attributes;
		
		// A new game still holds the test XML, which names no players.
		if(attribute.GetNamedItem("id_player_1") == null)
			return;
		
		__gameFirstLaunch = false;
		
		__playersId = new int[2];
		__playersId[0] = int.Parse(attribute.GetNamedItem("id_player_1").InnerText);
		__playersId[1] = int.Parse(attribute.GetNamedItem("id_player_2").InnerText);
		
		__playersName = new string[2];
		
		__playersName[0] = WWW.UnEscapeURL(attribute.GetNamedItem("name_player_1").InnerText);
		__playersName[1] = WWW.UnEscapeURL(attribute.GetNamedItem("name_player_2").InnerText);
		
		// Scores are taken as stored, without the round adjustments loadGame applies.
		__playersScore = new int[2];
		__playersScore[0] = int.Parse(attribute.GetNamedItem("score_1").InnerText);
		__playersScore[1] = int.Parse(attribute.GetNamedItem("score_2").InnerText);
		
		__isFaceToFace = (int.Parse(attribute.GetNamedItem("isFaceToFace").InnerText)==1);
		__isFriendGame = (int.Parse(attribute.GetNamedItem("isFriendGame").InnerText)==1);
		
		if(attribute.GetNamedItem("message")!=null)
		{
			setNewMessage(WWW.UnEscapeURL(attribute.GetNamedItem("message").InnerText));
		}
		
		updateMyPlayerIndex();
		
		//parsing
		XmlNode levelNode = root.SelectSingleNode("/bubbledozer/level");
		XmlNode launchNode = root.SelectSingleNode("/bubbledozer/launch");
		
		initCanon();
		resetLevel();
		
		__gameEnded = false;
		if(levelNode!=null)
		{
			loadLevelFromXML(levelNode.OuterXml);
		}
		
		XmlNode resultBubble = root.SelectSingleNode("/bubbledozer/launch/result/level");
		resetLevel();
		loadLevelFromXML(resultBubble.OuterXml);
		
		toWaitState();
		
		if(__view != null)
			__view.onGameLoaded();
		
		// __roundFirstLaunch keeps whatever value it had before the call.
		if(__roundFirstLaunch)
			loadStaticBilles();
		else if(__staticBilles != null)
			__staticBilles.SetActive(false);
	}
}
