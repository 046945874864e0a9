/*
 * Runs the multiplayer menus and turn-based match flow. It loads the player's games and friends
 * from remote services, turns them into list rows, and passes the chosen opponent and level to a
 * GameControllerMulti. Screen changes happen by sending PlayMaker FSM events. Asynchronous
 * callbacks fill __games and __rematchList, keyed by opponent server id. Selection methods such as
 * loadGame, setGameId, parseRandomUserId and playWithFriendsRealId set the shared __gameId,
 * __opponentId and __levelId fields, which loadLevel and initController then read; clean() clears
 * them. Once a match is loaded, the controller reports back through endOfTurn, endOfRound,
 * endOfGame, onNewReplay and onNewMessage.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Xml;
using System.Collections.Generic;

/// <summary>
/// GameUICtrl supplies the base behaviour used here: loading indicator, getFSM, __controller,
/// __playing, __camera and the cannon animations. This class adds the two-player layer on top.
/// </summary>
public class MultiUICtrl : GameUICtrl
{
    /// <summary>
    /// parseGameVersion compares this value to the server's answer as an exact string, so "2"
    /// matches only "2". Any other answer sends "version_error".
    /// </summary>
    public static string VERSION = "2";
    /// <summary>
    /// USER_ID and USER_NAME become the local identity on every platform except iPhone and Android.
    /// __userId is passed to int.Parse in many places, so USER_ID must stay numeric.
    /// </summary>
    public static string USER_ID = "16";
    public static string USER_NAME = "Panda";
    /// <summary>
    /// When the server's "playing" attribute holds this value, parseGames treats the game as
    /// finished. It also counts it as the player's turn and removes the full round count from the
    /// score.
    /// </summary>
    protected static string END_OF_GAME_ID = "-1";
    
    /// <summary>
    /// gameClicked sets this when it is the opponent's turn and more than one round has been
    /// played. initController passes it to the GameControllerMulti constructor and then clears it,
    /// so it affects only the next load of an existing game.
    /// </summary>
    protected bool __forceGetRealLastTurn = false;
    
    /// <summary>
    /// Minimum gap, in seconds of real time, between two accepted refresh() calls.
    /// </summary>
    protected static float DT_BETWEEN_REFRESH = 15f;
    
    public UILabel gameScore;
    public UILabel playerTurn;
    
    public GameObject gameList;
    public GameObject friendsList;
    
    public UILocalize title;
    
    public GameObject popupconfig;
    
    public PlayMakerFSM gameFSM;
    public GameObject endRoundPopup;
    public GameObject endGamePopup;
    public GameObject helpButton;
    
    /// <summary>
    /// The second player's cannon, found by scene path in onGameLoaded. showCanon and hideCanon
    /// animate it, so they need a level that has already been loaded.
    /// </summary>
    protected GameObject __canonP2;
    
    public GameObject topStdContainer;
    public GameObject topScreenshot;
    public UILabel screenshotScore;
    public UILabel screenshotResult;
    
    protected enum Opponent
    {
        Friend = 0,
        Public = 1
    }
    
    protected enum MultiplayersType
    {
        FTF = 0,
        SBS = 1
    }
    
    /// <summary>
    /// Holds one game as parsed from the server list. scoreStr is the text shown in the list row.
    /// myScore may be lowered from the raw server value (see parseGames).
    /// </summary>
    protected struct GameDetails
    {
        public string id;
        public string otherId;
        public string otherIdentifier;
        public string otherName;
        public string otherImgUrl;
        public DateTime date;
        public string scoreStr;
        public string scene;
        public bool myTurn;
        public bool canceled;
        public string nbRounds;
        public int myScore;
        public int otherScore;
    }
    
    /// <summary>
    /// Passed to the controller as the "friendly" flag when a new game is created. onGameLoaded
    /// overwrites it with the controller's own answer.
    /// </summary>
    protected Opponent __opponentType;
    protected MultiplayersType __gamestype;
    
    protected Texture __opponentTexture;
    
    /// <summary>
    /// Set only in onGameLoaded. The turn, round, game, message and share methods dereference it,
    /// so they assume a game has finished loading.
    /// </summary>
    protected GameControllerMulti __castedController;
    
    /// <summary>
    /// An empty value or "-1" means "create a new game" in loadLevel, initController and
    /// processRematch. Any other value is a server game id to resume.
    /// </summary>
    protected string __levelId = string.Empty;
    protected string __gameId = string.Empty;
    
    /// <summary>
    /// The opponent's numeric server id, used in int.Parse comparisons that decide player order.
    /// __opponentIdentifier, in contrast, is the friend-service identifier used by isFriend and the
    /// friend rows.
    /// </summary>
    protected string __opponentId = string.Empty;
    protected string __opponentName = string.Empty;
    protected string __opponentIdentifier = string.Empty;
    
    /// <summary>
    /// Maps game id to its list row. __friendsGo maps a friend's identifier to that friend's row.
    /// </summary>
    protected Dictionary<string, GameObject> __gamesGO;
    protected Dictionary<string, GameObject> __friendsGo;
    
    /// <summary>
    /// While true, getGameListe reloads __userId and __userName from the platform each time it
    /// runs.
    /// </summary>
    protected bool __firtOpen = true;
    
    /// <summary>
    /// Keyed by opponent id, so only one game per opponent is kept here. When the server lists two
    /// games against the same opponent, the lower game id stays here and the higher one goes to
    /// __rematchList.
    /// </summary>
    protected Dictionary<string, GameDetails> __games;
    
    public PopupEndOfRoundUICtrl popupEndOfRound;
    public PopupEndOfGameUICtrl popupEndOfGame;
    public PopupEndOfTurnUICtrl popupEndOfTurn;
    public PopupShowMessageUICtrl popupMessage;
    public PopupMultiLeadboardUICtrl popupLeadboard;
    
    /// <summary>
    /// Holds a replay until play() or onNewReplay can start it.
    /// </summary>
    protected bool __replayToPlay = false;
    /// <summary>
    /// Latched true by onNewMessage. Cleared only when checkMessage or an end-of-round/game popup
    /// shows the message.
    /// </summary>
    protected bool __messageToShow = false;
    /// <summary>
    /// Set true in initController and cleared at the end of onGameLoaded, so onGameLoaded does its
    /// setup once per load.
    /// </summary>
    protected bool __gameLoading = false;
    
    public GameObject mainCtrl;
    
    /// <summary>
    /// Holds the newer game against an opponent who also appears in __games. It is keyed by the
    /// same opponent id.
    /// </summary>
    protected Dictionary<string, GameDetails> __rematchList;
    
    /// <summary>
    /// Game ids that removeGame has taken off the screen. parseGames skips these ids, so a later
    /// server list cannot bring the rows back.
    /// </summary>
    protected List<string> __gamesEnded;
    
    /// <summary>
    /// Starts at Start time, so the first refresh is also refused during the first 15 seconds.
    /// </summary>
    protected float __lastRefresh;
    
    /// <summary>
    /// The local player's id as a numeric string and the display name, filled in getGameListe.
    /// Every int.Parse(__userId) depends on it having been set.
    /// </summary>
    protected string __userId;
    protected string __userName;
    
    // Use this for initialization
    void Start ()
    {
        // base.Start runs first. The dictionaries and lists are then created here, so no parse or
        // list method may run before Start.
        base.Start ();
        
        __rematchList = new Dictionary<string, GameDetails> ();
        
        __friendsGo = new Dictionary<string, GameObject> ();
        
        __gamesEnded = new List<string> ();
        
        __games = new Dictionary<string, GameDetails> ();
        __gamesGO = new Dictionary<string, GameObject> ();
        
        __lastRefresh = Time.realtimeSinceStartup;
    }
    
    void OnEnable ()
    {
        // The title key is reset every time the object is enabled, in case another screen changed
        // it while this one was hidden.
        title.key = "home_multiplayers";
        title.Localize ();
    }
    
    protected void onCloseConnectionPopup (bool _result)
    {
        // Callback for the connection attempt made in getGameListe. It hides the loading indicator
        // that was shown there, then resumes the FSM on success or leaves the multiplayer screens
        // on failure.
        hideLoading ();
        
        if (_result) {
            getFSM ().SendEvent ("resume");
        } else {
            quit ();
        }
    }
    
    protected XmlDocument loadXml (string _value)
    {
        // If the text is malformed, the error message is shown and the empty document is still
        // returned, so callers find no nodes in it.
        XmlDocument doc = new XmlDocument ();
        try {
            doc.LoadXml (_value);
        } catch (Exception) {
            ErrorMgr.Show ("error_xml");
        }
        return doc;
    }
    
    public void getGameVersion ()
    {
        // The loading indicator shown here is hidden by parseGameVersion when the answer arrives.
        showLoading ();
        HTTPManager.getInstance ().doGet ("http://www.game-services.example/bubbledozer/services/get_game_version.php", HTTPManager.HTTPReturnType.TEXT, parseGameVersion);
    }
    
    protected void parseGameVersion (object _obj)
    {
        hideLoading ();
        XmlDocument xDoc = loadXml ((string)_obj);
        // The answer must be an "answer" root element with a "version" attribute.
        string version = xDoc.SelectSingleNode ("/answer").Attributes.GetNamedItem ("version").Value;
        if (version.Equals (VERSION)) {
            getFSM ().SendEvent ("next");
        } else {
            getFSM ().SendEvent ("version_error");
        }
    }
    
    // FSM: Load New Game level >
    public void getGameListe ()
    {
        // Desktop and editor builds count as connected. Only iPhone and Android need the platform
        // connection before the list can load.
        bool isConnectionAvailable = ScoreloopManager.getInstance ().isConnected () || (Application.platform != RuntimePlatform.IPhonePlayer && Application.platform != RuntimePlatform.Android);
        
        if (!isConnectionAvailable) {
            // If no connection exists, connect is started with onCloseConnectionPopup as its
            // callback and the FSM moves to "open_gree". The game list is not requested on this
            // path.
            ScoreloopManager.getInstance ().connect (onCloseConnectionPopup);
            getFSM ().SendEvent ("open_gree");
            showLoading ();
        } else {
            if (__firtOpen) {
                if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android) {
                    __userId = ScoreloopManager.getInstance ().getPlayerId ();
                    __userName = ScoreloopManager.getInstance ().getPlayerName ();
                } else {
                    __userId = USER_ID;
                    __userName = USER_NAME;
                }
            }
            
        
            updateGameList ();
        }
        
        // Runs on both paths and before any asynchronous answer arrives. Selection state from the
        // previous match is therefore cleared as soon as the list screen is entered.
        clean ();
    }
    
    protected void updateGameList ()
    {
        showLoading ();
        // The game list request and the friend-cache refresh both start here. Their callbacks can
        // arrive in either order, so friendsCache may still be null or stale while the list is
        // parsed.
        SecurityManager.GetGameList (int.Parse (__userId), callBackGetGameList);
        updateFriendCache ();
    }
    
    protected void callBackGetGameList (object _value)
    {
        // parseGames fills __games first, so openScreen can pick its screen from the new count.
        parseGames ((string)_value);
        hideLoading ();
        openScreen ();
        
    }
    
    protected void parseGames (string _xml)
    {
        // Both dictionaries are rebuilt from scratch on each call. Row GameObjects in __gamesGO
        // survive and are reconciled later by generateGamesGo. A null or empty answer leaves both
        // dictionaries empty and starts no rebuild, so existing rows stay on screen.
        __games.Clear ();
        __rematchList.Clear ();
        
        if (_xml != null && !_xml.Equals (string.Empty)) {
                   
            XmlDocument xDoc = loadXml (_xml);
            
            XmlNode bubbleDozer = xDoc.SelectSingleNode ("/bubbledozer");
            
            foreach (XmlNode childNode in bubbleDozer.ChildNodes) {
                XmlAttributeCollection attributes = childNode.Attributes;
                string id = attributes.GetNamedItem ("id_game").Value;
                string oId = attributes.GetNamedItem ("otherId").Value;
                string identifier = attributes.GetNamedItem ("identifier").Value;
                bool isRematch = false;

                // Games this client has already removed (listed in __gamesEnded) are skipped
                // entirely, even if the server still returns them.
                bool canceled = __gamesEnded.Contains (id);

                
                if (!canceled) { 
                    
                    string myScore = attributes.GetNamedItem ("myScore").Value;
                    // Player names arrive URL-escaped and are unescaped before display and
                    // comparison.
                    string oName = WWW.UnEscapeURL (attributes.GetNamedItem ("otherPlayerName").Value);
                    string oScore = attributes.GetNamedItem ("otherScore").Value;
                    string nbRounds = attributes.GetNamedItem ("nbRounds").Value;
                    string playing = attributes.GetNamedItem ("playing").Value;
                    string scene = attributes.GetNamedItem ("scene").Value;
                    string abandon = attributes.GetNamedItem ("abandon").Value;
                    string otherImgUrl = attributes.GetNamedItem ("imgUrl").Value;
                    

            
                    DateTime date = DateTime.Parse (attributes.GetNamedItem ("lastModif").Value);

                    GameDetails gd = new GameDetails ();
                    
                    gd.id = id;
                    // A game counts as "my turn" when "playing" holds the local id, or when it
                    // holds END_OF_GAME_ID so that a finished game can still be opened.
                    gd.myTurn = playing.Equals (__userId) || playing.Equals (END_OF_GAME_ID);
                    gd.canceled = abandon.Equals ("1");
                    gd.otherId = oId;
                    gd.otherName = oName;
                    gd.otherImgUrl = otherImgUrl;
                    gd.otherIdentifier = identifier;
                    gd.nbRounds = nbRounds;
                    int iNbRound = int.Parse (nbRounds);
                    int iMyScore = int.Parse (myScore);
                    // Only turn-ready games get the score correction. With nbRounds 3 and myScore
                    // 5, a running game shows 5 - 2 = 3 and a finished one shows 5 - 3 = 2. Games
                    // waiting on the opponent keep the raw value.
                    if (gd.myTurn) {
                        if (playing.Equals (END_OF_GAME_ID)) {
                            iMyScore -= iNbRound;
                        } else {
                            iMyScore -= iNbRound - 1;      
                        }
                        myScore = iMyScore.ToString ();
                    }
                    // The opponent's score comes first, e.g. "2 - 3", followed by a localized turn
                    // note.
                    gd.scoreStr = oScore + " - " + myScore;
                    gd.otherScore = int.Parse (oScore);
                    gd.myScore = iMyScore;
                    if (gd.myTurn) {
                        gd.scoreStr = gd.scoreStr + ", " + Localization.instance.Get ("multi_your_turn");
                    } else {
                        gd.scoreStr = gd.scoreStr + ", " + Localization.instance.Get ("multi_player_turn").Replace ("[player]", oName.ToUpper ());
                    }
                    gd.date = date;
                    gd.scene = scene;
                    
                    // This handles two games against the same opponent. If id 40 is stored and id
                    // 52 arrives, 52 goes to __rematchList and 40 stays. If 52 is stored and 40
                    // arrives, 52 moves to __rematchList and 40 replaces it. __games always ends
                    // with the lower id.
                    if (__games.ContainsKey (oId)) {
                        GameDetails last = __games [oId];
                    
                        if (!last.id.Equals (id)) {
                            if (int.Parse (id) > int.Parse (last.id)) {
                                isRematch = true;
                                __rematchList [oId] = gd;
                            } else {
                                __rematchList [oId] = last;
                            }
                        }
                    }
                    
                    if (!isRematch) {
                        __games [oId] = gd;
                    }
                }
            }
            
            // The rows are rebuilt in a coroutine, which waits one frame before touching the UI.
            StartCoroutine (generateGamesGo ());
        }
    }
    
    // Ouvre la première fenêtre
    protected void openScreen ()
    {
        // Games are listed when at least one entry remains in __games. Otherwise the FSM goes
        // straight to the new-game screen.
        string anim_to_play = string.Empty;
        
        if (getNbGamesToShow () > 0) {
            anim_to_play = "open_games_list";
        } else {
            anim_to_play = "new_game";
        }

        getFSM ().SendEvent (anim_to_play);
    }
    
    protected int getNbGamesToShow ()
    {
        return __games.Count;
    }
    
    /// <summary>
    /// Stays null until the first friend list arrives. Until then isFriend returns false and
    /// getFriendsList fetches the list itself.
    /// </summary>
    protected ScoreloopManager.User[] friendsCache = null;
    
    protected void updateFriendCache ()
    {
        // parseFriendsList only stores the result. No UI is built from this refresh.
        ScoreloopManager.getInstance ().getFriendList (parseFriendsList);
    }
    
    protected void parseFriendsList (string _res)
    {
        friendsCache = parseFriendListRAW (_res);
    }
    
    protected bool isFriend (string _identifier)
    {
        // Matches on the friend-service identifier, not on the numeric server id.
        if (friendsCache != null) {
            for (int i = 0; i < friendsCache.Length; i++) {
                if (friendsCache [i].identifier.Equals (_identifier)) {
                    return true;
                }
            }
        }
        
        return false;
    }
    
    // Récupère la liste des IDs de mes amis pour en sortir la liste des personnes avec qui je ne suis pas en train de jouer
    protected void getFriendsList ()
    {
        // Only iPhone and Android have a friend service. Other platforms always get
        // "show_no_friends".
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android) {
            showLoading ();
            
            // A cached list is used without a new request. Otherwise generateFriends runs once the
            // list arrives.
            if (friendsCache != null) {
                generateFriends ();
            } else {
                ScoreloopManager.getInstance ().getFriendList (generateFriends);
            }
            
        } else {
            getFSM ().SendEvent ("show_no_friends");
        }
    }
    
    protected void generateFriends (string _users = null)
    {
        // A null argument means "use friendsCache as is", which is how getFriendsList calls it
        // when the cache exists.
        hideLoading ();
        
        if (_users != null) {
            friendsCache = parseFriendListRAW (_users);
        }
        
        ScoreloopManager.User[] users = friendsCache;
        int nbFrRaw = users.Length;
        int nbFrPlaying = 0;
        foreach (ScoreloopManager.User user in users) {
            if (alreadyPlayingAgainst (user.identifier)) {
                nbFrPlaying++;
            }
        }
        
        // The friend list is shown only if at least one friend has no current game. With 5 friends
        // and 5 already playing, the result is 0 and "show_no_friends" is sent instead.
        if (nbFrRaw - nbFrPlaying > 0) {
            getFSM ().SendEvent ("show_friends");
            
            StartCoroutine (generateFriendsGO (users));
        } else {
            getFSM ().SendEvent ("show_no_friends");
        }
    }
    
    protected ScoreloopManager.User[] parseFriendListRAW (string _res)
    {
        // The raw text separates entries with "::@::" and fields with "/:@:/". Empty pieces are
        // dropped before fields are read by position.
        string[] users = _res.Split (new string[]{ "::@::" }, 10000000, StringSplitOptions.RemoveEmptyEntries);
        ScoreloopManager.User[] rUsers = new ScoreloopManager.User[users.Length];
        for (int i = 0; i < rUsers.Length; i++) {
            ScoreloopManager.User user = new ScoreloopManager.User ();
            string[] userInfos = users [i].Split (new string[]{ "/:@:/" }, 10000000, StringSplitOptions.RemoveEmptyEntries);
            // Fields are read by position: nickname, image URL, then identifier. Every entry must
            // have at least three fields.
            user.nickname = userInfos [0];
            user.imgUrl = userInfos [1];
            user.identifier = userInfos [2];
            rUsers [i] = user;
        }
        return rUsers;
    }
    
    // Sélection d'un niveau dans la page Listes des niveaux
    public void setLevelId (string _id)
    {
        // This is the last step of loadGame, so opponent and game fields must already be set
        // before the "load_level" event fires.
        __levelId = _id;
        
        getFSM ().SendEvent ("load_level");
    }
    
    // Chargement du niveau sélectionné
    public void loadLevel ()
    {
        // Nothing happens without an opponent id. A new game starts the top bar at zero, and an
        // existing game shows the scores stored in __games.
        if (__opponentId != null && !__opponentId.Equals (string.Empty)) {
            if (__gameId.Equals (string.Empty) || __gameId.Equals ("-1")) {
                resetScore ();
            } else {
                updateTopBarScore ();
            }
            // The scene name is built from the level id, so level "4" loads "multi_level_4".
            StartCoroutine (loadScene ("multi_level_" + __levelId));
        }
    }
    
    protected override void initController ()
    {
        // Marks a load as pending so that onGameLoaded does its setup exactly once.
        __gameLoading = true;
        
        int myId = int.Parse (__userId);
        
        // A new game needs both player arrays in ascending id order. resetScore, updateTopBarScore
        // and getFriendsHistoryValue use the same ordering.
        if (__gameId.Equals (string.Empty) || __gameId.Equals ("-1")) {
            
            int oponentId = int.Parse (__opponentId);
            
            int[] playerIds = new int[2];
            string[] playerNames = new string[2];

           
            // Example: with local id 16 and opponent 9, ids become [9, 16] and names become
            // [opponent, local]. The names always follow their ids.
            if (myId < oponentId) {
                playerIds [0] = myId;
                playerIds [1] = oponentId;

                playerNames [0] = __userName;
                playerNames [1] = __opponentName;
            } else {
                playerIds [0] = oponentId;
                playerIds [1] = myId;

                playerNames [0] = __opponentName;
                playerNames [1] = __userName;
            }
            
            __controller = new GameControllerMulti ( 
                myId, 
                playerIds, 
                playerNames,
                __levelId, 
                true,
                __opponentType == Opponent.Friend,
                this);
            // For a new game, setup finishes right here: the turn label is cleared and
            // onGameLoaded runs immediately.
            cleanPlayerNameCurrentlyPlaying ();
            onGameLoaded ();
        } else { 
            // For an existing game, onGameLoaded is not called here. The loading indicator stays
            // up and __gameLoading stays true until onGameLoaded is called.
            showLoading ();
            __controller = new GameControllerMulti (myId, int.Parse (__gameId), this, __forceGetRealLastTurn);
            // The flag is cleared as soon as it has been passed on, so later loads do not inherit
            // it.
            __forceGetRealLastTurn = false;
        }

        // Every multiplayer game, new or resumed, uses this ball type.
        GameUICtrl.Engine.setBilleType (TypeBille.CLASSIQUE_3);
    }

    public void onGameLoaded ()
    {
        // Calls made when no load is pending do nothing.
        if (__gameLoading) {
            hideLoading ();
            
            __castedController = (GameControllerMulti)__controller;
            
            // Hides the menu camera and moves the separate in-game FSM forward.
            NGUITools.SetActive (__camera, false);
            
            gameFSMNext ();
            
            int indexOtherPlayer = __castedController.getOtherPlayerIndex ();

            // A resumed game may arrive without opponent data. The id and name are then taken from
            // the controller, whose player numbering starts at 1 (as in the getPlayerName(1)/(2)
            // calls in endOfGame), hence the + 1.
            if (__opponentId == null || __opponentId.Equals (string.Empty)) {
                __opponentId = __castedController.getPlayerId (indexOtherPlayer + 1).ToString ();
            }
            
            if (__opponentName == null || __opponentName.Equals (string.Empty)) {
                __opponentName = __castedController.getPlayerName (indexOtherPlayer + 1);
            }
            
            
            // The avatar is looked up in the texture cache by opponent name. If it is not cached,
            // "default_avatar" is used.
            if (__opponentTexture == null) {
                if (UserTextureHolder.GetInstance ().containTexture (__opponentName)) {
                    __opponentTexture = UserTextureHolder.GetInstance ().getTexture (__opponentName);
                } else {
                    __opponentTexture = UserTextureHolder.GetInstance ().getTexture ("default_avatar");
                }
            }
            
            if (__levelId == null || __levelId.Equals (string.Empty)) {
                __levelId = __castedController.getLevelId ();
            }
            
            updateTopBarScore ();
            
            __gameLoading = false;
            
            // The controller decides the opponent type for the rest of the match, replacing what
            // the selection step chose.
            if (__castedController.isFriendlyGame ()) {
                __opponentType = Opponent.Friend;
            } else {
                __opponentType = Opponent.Public;
            }
            
            // Both cannons are found by path, so the loaded level must contain Terrain/Canons/P1
            // and P2.
            __canon = GameObject.Find ("Terrain/Canons/P1");
            __canonP2 = GameObject.Find ("Terrain/Canons/P2");
        }
    }
    
    protected string getDeltaDate (DateTime dRef, DateTime dHappenend)
    {
        // The largest non-zero unit is shown: 1 day 5 h shows days "1", 3 h 20 min shows hours
        // "3", and 45 min shows minutes "45".
        TimeSpan tsDelta = dRef - dHappenend;
        Localization local = Localization.instance;
        
        string dateStr = string.Empty;
        
        if (tsDelta.Days > 0) {
            dateStr = local.Get ("common_delta_days").Replace ("[days]", Math.Abs (tsDelta.Days).ToString ());
        } else if (tsDelta.Hours > 0) {
            dateStr = local.Get ("common_delta_hours").Replace ("[hours]", Math.Abs (tsDelta.Hours).ToString ());
        } else {
            // A future date gives a negative span, which falls through to this branch. Math.Abs
            // makes the value positive, so -2 h -10 min shows "10" minutes.
            dateStr = local.Get ("common_delta_minutes").Replace ("[minutes]", Math.Abs (tsDelta.Minutes).ToString ());
        }
        
        return dateStr;
    }
    
    public IEnumerator generateGamesGo ()
    {
        // Waits one frame before building rows.
        yield return null;
        
        if (__games != null) {
                       
            UIDraggablePanel dragablePanel = gameList.transform.parent.gameObject.GetComponent<UIDraggablePanel> ();
            
            GameObject prefab = (GameObject)Resources.Load ("gamelist_template");
            

            List<string> gamesUsed = new List<string> ();
            
            // Rows are reused by game id. Only a newly created row gets its photo, user name,
            // panel links and click handlers. State-dependent parts (color, score, date, buttons)
            // are refreshed on every pass.
            foreach (GameDetails details in __games.Values) {
                
                bool isNew = false;
                GameObject game;
                
                if (__gamesGO.ContainsKey (details.id)) {
                    game = __gamesGO [details.id];
                } else {
                    game = NGUITools.AddChild (gameList, prefab);
                    __gamesGO [details.id] = game;
                    isNew = true;
                }
                
                NGUITools.SetActive (game, true);
                
                string goName = string.Empty;
                
                // The name prefix groups rows by state: "0" for the player's turn, "1" for
                // waiting, "2." for canceled.
                if (details.canceled) {
                    goName = "2.";
                } else if (details.myTurn) {
                    goName = "0";
                } else {
                    goName = "1";
                }
                string partyIdLongString = details.id;
                
                // Ids of up to 10 characters are left-padded with '0', so "42" becomes
                // "0000000042". This keeps the text order of names equal to their numeric order.
                if (partyIdLongString.Length <= 10) {
                    char[] prefix = new char[10];
                    for (int i = 0; i < 10 - partyIdLongString.Length; i++) {
                        prefix [i] = '0';
                    }
                    for (int i = 0; i < partyIdLongString.Length; i++) {
                        prefix [10 - partyIdLongString.Length + i] = partyIdLongString [i];
                    }
                    partyIdLongString = new String (prefix);
                }

                // Full name example: "0.0003-05-07-09.0000000042", meaning my turn, last change 3
                // days 5 h 7 min 9 s ago, game 42.
                goName = goName + "." + getOffsetDateStr (details.date) + "." + partyIdLongString;
                game.gameObject.name = goName;

                // Scans every component of the row and its children and decides what to do by the
                // GameObject's name. Several components can share one GameObject, so a name branch
                // can match more than once.
                foreach (Component widget in game.GetComponentsInChildren<Component>()) {
                    
                    string widgetName = widget.gameObject.name;
                    
                    
                    // Widget Button
                    if (widgetName.Equals ("Background")) {
                        // The background color follows the state checked below: canceled, waiting
                        // on the opponent, or playable.
                        if (widget is UISlicedSprite) {
                            if (details.canceled) {
                                ((UISlicedSprite)widget).color = EnvConstants.BROWN_COLOR;
                            } else if (!details.myTurn) {
                                ((UISlicedSprite)widget).color = EnvConstants.ORANGE_COLOR;
                            } else {
                                ((UISlicedSprite)widget).color = EnvConstants.GREEN_COLOR;
                             
                            }
                        }
                    } else if (widgetName.Equals ("DeleteLeft") || widgetName.Equals ("DeleteRight")) {
                        // Both delete buttons are hidden on every rebuild.
                        NGUITools.SetActive (widget.gameObject, false);
                    } else if (widgetName.Equals ("Date")) { // Widget Date
                        if (widget is UILabel) {
                            ((UILabel)widget).text = getDeltaDate (DateTime.Now, details.date);
                        }
                    } else if (widgetName.Equals ("Hide")) {
                        // The "Hide" overlay is destroyed for active games, so only canceled rows
                        // keep it.
                        if (!details.canceled) {
                            Destroy (widget.gameObject);
                        }
                    } else if (widgetName.Equals ("Photo")) { // Widget Texture
                        if (isNew) {
                            if (widget is UIUserPicture) {
                                UIUserPicture widgetTexture = (UIUserPicture)widget;
                                widgetTexture.userId = details.otherName;
                                if (UserTextureHolder.GetInstance ().containTexture (details.otherName)) {
                                    widgetTexture.loadTexture ();
                                } else {
                                    widgetTexture.setTexture (UserTextureHolder.GetInstance ().getTexture ("default_avatar"));
                                    // The server sends the text "null" when a player has no image.
                                    // The default avatar then stays in place.
                                    if (details.otherImgUrl != null && !details.otherImgUrl.Equals ("null")) {
                                        widgetTexture.getTexture (details.otherImgUrl);
                                    }
                                }
                            }
                        }
                    } else if (widgetName.Equals ("Play")) { // Widget Play
                        // The Play button survives only when it is the player's turn and the game
                        // is not canceled.
                        if (!details.myTurn || details.canceled) {
                            Destroy (widget.gameObject);
                        }
                    } else if (widgetName.Equals ("Score")) { // Widget Score
                        if (widget is UILabel) {
                            if (!details.canceled) {
                                ((UILabel)widget).text = details.scoreStr;
                            } else {
                                ((UILabel)widget).text = Localization.instance.Get ("multi_canceled").Replace ("[player]", details.otherName);
                            }
                        }
                    } else if (widgetName.Equals ("User")) { // Widget User
                        if (isNew) {
                            if (widget is UILabel) {
                                 ((UILabel)widget).text = details.otherName;
                            }
                        }
                    } else if (widget is UIDragPanelContents) {
                        if (isNew) {
                            ((UIDragPanelContents)widget).draggablePanel = dragablePanel;
                        }
                    } else if (widget is UITouchListEntry) {
                        if (isNew) {
                            ((UITouchListEntry)widget).container = dragablePanel;
                        }
                    }
                }
                
                if (isNew) {
                    UITouchListEntry touch = game.GetComponent<UITouchListEntry> ();
                    touch.callOnClick = "gameClicked";
                    // The parameter has the form gameId_otherId_scene_otherIdentifier.
                    // gameClicked, gameDeleted and loadGame split it on '_', so none of these
                    // parts may contain '_'.
                    touch.parameterOnClick = details.id + "_" + details.otherId + "_" + details.scene + "_" + details.otherIdentifier;
                    touch.targetOnClick = gameObject;
                    
                    touch.callOnDelete = "gameDeleted";
                    touch.parameterOnDelete = details.id + "_" + details.otherId + "_" + details.scene + "_" + details.otherIdentifier;
                    touch.targetOnDelete = gameObject;
                    
                    NGUITools.AddWidgetCollider (game);
                }
                
                
                gamesUsed.Add (details.id);
            }
            
            // Rows whose game is missing from this parse are removed. removeGame also records them
            // in __gamesEnded, which keeps them out of later parses.
            List<string> toRemove = new List<string> ();
            foreach (string gameUse in __gamesGO.Keys) {
                if (!gamesUsed.Contains (gameUse)) {
                    toRemove.Add (gameUse);
                }
            }
            
            foreach (string gameId in toRemove) {
                removeGame (gameId);
            }
            
            // After rows are added or removed, the table is laid out again and the scroll position
            // is reset.
            gameList.GetComponent<UITable> ().Reposition ();
            dragablePanel.ResetPosition ();
            
            Resources.UnloadUnusedAssets ();
        }
    }
    
    protected string getOffsetDateStr (DateTime _date)
    {
        string res = string.Empty;
        // Always measured against the current time. Example: 3 days 5 h 7 min 9 s ago gives
        // "0003-05-07-09", with padding so that text order matches age.
        TimeSpan tsOffset = DateTime.Now - _date;
        res = tsOffset.Days.ToString ("D4") + "-" + tsOffset.Hours.ToString ("D2") + "-" + tsOffset.Minutes.ToString ("D2") + "-" + tsOffset.Seconds.ToString ("D2");
        
        
        return res;
    }
    
    protected IEnumerator generateFriendsGO (ScoreloopManager.User[] _users)
    {
        // Waits one frame before building rows.
        yield return null;
        
        UIDraggablePanel dragablePanel = friendsList.transform.parent.gameObject.GetComponent<UIDraggablePanel> ();
        
        GameObject prefab = (GameObject)Resources.Load ("friendslist_template");
        
        List<string> userIds = new List<string> ();
        
        foreach (ScoreloopManager.User user in _users) {
            
            // Friends who already have a game are not listed. Each remaining friend gets a row
            // once, keyed by identifier, and is recorded in userIds whether the row is new or
            // reused.
            if (!alreadyPlayingAgainst (user.identifier)) {
                if (!__friendsGo.ContainsKey (user.identifier)) {
                    
                    GameObject friend = NGUITools.AddChild (friendsList, prefab);
                    NGUITools.SetActive (friend, true);
                

                    friend.gameObject.name = user.nickname;
                    foreach (Component widget in friend.GetComponentsInChildren<Component>()) {
                        if (widget.gameObject.name.Equals ("Photo")) {
                            if (widget is UIUserPicture) {
                                UIUserPicture widgetTexture = (UIUserPicture)widget;
                                widgetTexture.userId = user.nickname;
                                if (UserTextureHolder.GetInstance ().containTexture (user.nickname)) {
                                    widgetTexture.loadTexture ();
                                } else {
                                    widgetTexture.setTexture (UserTextureHolder.GetInstance ().getTexture ("default_avatar"));
                                    if (user.imgUrl != null && !user.imgUrl.Equals ("null")) {
                                        widgetTexture.getTexture (user.imgUrl);
                                    }                   
                                }
                            }
                        } else if (widget.gameObject.name.Equals ("User")) {
                            if (widget is UILabel) {
                                ((UILabel)widget).text = user.nickname;
                            }
                        }  else if (widget is UIDragPanelContents) {
                            ((UIDragPanelContents)widget).draggablePanel = dragablePanel;
                        } 
                    }
                    
                    UISendMessage click = friend.GetComponent<UISendMessage> ();
                    if (click == null) {
                        click = friend.AddComponent<UISendMessage> ();
                    }
                    // Clicking a row calls playWithFriends on this object with the friend's
                    // identifier.
                    click.function = "playWithFriends";
                    click.param = user.identifier;
                    click.target = gameObject;
                    
                    NGUITools.AddWidgetCollider (friend);
                    
                    __friendsGo.Add (user.identifier, friend);

                }
                userIds.Add (user.identifier);
            }   
        }

        // Rows for friends who were not listed in this pass are destroyed. For example, a friend
        // who now has a game loses their row.
        List<string> friendIds = new List<string> (__friendsGo.Keys);
        foreach (string friendId in friendIds) {
            if (!userIds.Contains (friendId)) {
                DestroyImmediate (__friendsGo [friendId]);
                __friendsGo.Remove (friendId);
            }
        }
        
        Resources.UnloadUnusedAssets ();
        
        friendsList.GetComponent<UITable> ().Reposition ();
    }
    
    // par Controller
    protected override void play ()
    {

        // Any replay that arrived while play was suspended starts as soon as play resumes.
        base.play ();
        
        hideLoading ();
        checkPlayReplay ();
    }
    
    protected void loadGame (string _id)
    {
        // _id uses the row-parameter format gameId_otherId_scene_otherIdentifier.
        string[] idSplit = _id.Split (new char[]{ '_' });
        
        __gameId = idSplit [0];
        __opponentId = idSplit [1];
        // The name is read from __games, so the opponent must still have an entry there.
        __opponentName = __games [__opponentId].otherName;
        __opponentIdentifier = idSplit [3];
        
        GameObject objChild = __gamesGO [__gameId];
        // The avatar is taken from the row's UITexture. If there are several, the last one found
        // is used.
        foreach (UIWidget widget in objChild.GetComponentsInChildren<UIWidget>()) {
            if (widget is UITexture) {
                __opponentTexture = widget.mainTexture;
            }
        }
        
        // The top bar is filled with the stored scores before setLevelId starts the level load.
        updateTopBarScore ();
        setLevelId (idSplit [2]);
    }
    
    // Animations
    protected override void showCanon ()
    {
        base.showCanon ();
        
        // Each call adds a new TweenPosition that brings the P2 cannon from 10 units back on z to
        // its current position over 0.5 s.
        TweenPosition tweenPosition = __canonP2.AddComponent<TweenPosition> ();
        tweenPosition.duration = 0.5f;
        Vector3 v = __canonP2.transform.localPosition;
        tweenPosition.to = v;
        tweenPosition.from = new Vector3 (v.x, v.y, v.z + 10);
        tweenPosition.Play (true);
    }
    
    protected override void finShowCanon ()
    {
        // Moves the in-game FSM forward, not the menu FSM.
        gameFSMNext ();
    }
    
    protected override void hideCanon ()
    {
        base.hideCanon ();
        
        // The reverse of showCanon: P2 moves 10 units back on z over 0.5 s.
        TweenPosition tweenPosition = __canonP2.AddComponent<TweenPosition> ();
        tweenPosition.duration = 0.5f;
        Vector3 v = __canonP2.transform.localPosition;
        tweenPosition.from = v;
        tweenPosition.to = new Vector3 (v.x, v.y, v.z + 10);
        tweenPosition.Play (true);
    }
    
    public void pauseGame ()
    {            
        // Pausing is refused while a ball is moving.
        if (GameUICtrl.Engine != null && !GameUICtrl.Engine.isBilleMoving ()) {
            openPause ();
        }
    }
    
    public override void onEscape ()
    {
        // Escape does nothing while the config or help popup is open, or while a ball is moving.
        if (!popupconfig.activeInHierarchy && !helpPopup.activeSelf) {
            if (GameUICtrl.Engine == null || !GameUICtrl.Engine.isBilleMoving ()) { 
                // The action depends on the current state. "Playing" pauses. "Paused" resumes. The
                // games list, or the new-game screen when there are no games, quits. Any other
                // state goes back.
                if (getFSM ().ActiveStateName.Equals ("Playing")) {
                    pause (); 
                } else if (getFSM ().ActiveStateName.Equals ("Paused")) {
                    play ();
                    getFSM ().SendEvent ("resume");
                } else if (getFSM ().ActiveStateName.Equals ("New Game") && getNbGamesToShow () <= 0 || 
                    getFSM ().ActiveStateName.Equals ("Games List")) {
                    quit ();
                } else {
                    back ();
                }
                
                hideLoading ();
            }
        }
    }
    
    public void getOpponentPublic ()
    {
        // All opponent fields are cleared before the random lookup, so an earlier pick cannot leak
        // into this one.
        __opponentId = string.Empty;
        __opponentName = string.Empty;
        __opponentIdentifier = string.Empty;
        __opponentTexture = null;
        
        showLoading ();
        SecurityManager.GetRandomUser (int.Parse (__userId), parseRandomUserId);
    }
    
    protected void parseRandomUserId (object _value)
    {
        XmlDocument xDoc = loadXml ((string)_value);
        
        // The answer must contain a "bubbledozer/user" element with id, nickname and identifier
        // attributes. If the element is missing, only the error is shown.
        XmlNode answerNode = xDoc.SelectSingleNode ("/bubbledozer/user");
        if (answerNode != null) {
            string userId = answerNode.Attributes.GetNamedItem ("id").Value;
            string nickname = WWW.UnEscapeURL (answerNode.Attributes.GetNamedItem ("nickname").Value);
            string identifier = answerNode.Attributes.GetNamedItem ("identifier").Value;
            
            __opponentId = userId;
            __opponentName = nickname;
            __opponentIdentifier = identifier;
            
            if (UserTextureHolder.GetInstance ().containTexture (nickname)) {
                __opponentTexture = UserTextureHolder.GetInstance ().getTexture (nickname);
            } else {
                __opponentTexture = UserTextureHolder.GetInstance ().getTexture ("default_avatar");
            }
            
            // A random opponent who happens to be in the friend cache is treated as a friend.
            if (isFriend (__opponentIdentifier)) {
                __opponentType = Opponent.Friend;
            } else {
                __opponentType = Opponent.Public;
            }
            
            hideLoading ();
            
            next ();
        } else {
            ErrorMgr.Show ("error_no_opponents");
        }
    }
    
    // Teste si on est pas deja en train de jouer
    protected bool alreadyPlayingAgainst (string _id)
    {
        // Returns true when _id is a key in __rematchList (an opponent server id) or matches the
        // identifier of any game in __games.
        bool playing = false;
        
        if (__rematchList is Dictionary<string, GameDetails>) {
            if (__rematchList.ContainsKey (_id)) {
                playing = true;
            }
        }
        
        if (!playing && __games is Dictionary<string, GameDetails>) {
            foreach (GameDetails details in __games.Values) {
                if (details.otherIdentifier.Equals (_id)) {
                    playing = true;
                }
            }
        }
        
        return playing;
    }
    
    // Choix d'un ami de la liste dans la page Lancement d'une nouvelle game
    protected void playWithFriends (string _id)
    {
        // The identifier is stored before the request, because playWithFriendsRealId later uses it
        // to find the friend's row.
        __opponentIdentifier = _id;
        if (!alreadyPlayingAgainst (_id)) {
            showLoading ();
            // The friend's numeric server id is looked up by identifier, which is URL-escaped. The
            // answer goes to parseFriendInfos.
            HTTPManager.getInstance ().doGet ("http://www.game-services.example/bubbledozer/services/get_user_id.php?identifier=" + WWW.EscapeURL (_id), HTTPManager.HTTPReturnType.TEXT, parseFriendInfos);
        } else {
            ErrorMgr.Show ("error_already_opp");
        }
    }
    
    protected void parseFriendInfos (object _obj)
    {
        XmlDocument xDoc = loadXml ((string)_obj);
        
        XmlNode answerNode = xDoc.SelectSingleNode ("/answer");
        
        // The answer must have an "answer" root element with an "id" attribute.
        string userId = answerNode.Attributes.GetNamedItem ("id").Value;
        
        hideLoading ();
        
        playWithFriendsRealId (userId);
    }
    
    protected void playWithFriendsRealId (string _id)
    {
        // Checks again with the numeric id. The row in __friendsGo is then found by the identifier
        // that playWithFriends stored.
        if (!alreadyPlayingAgainst (_id)) {
            GameObject objChild = __friendsGo [__opponentIdentifier];
            __opponentId = _id;
            // The opponent's name and avatar are read from the friend row's "User" label and
            // "Photo" texture.
            foreach (Component widget in objChild.GetComponentsInChildren<Component>()) {
                if (widget.gameObject.name.Equals ("Photo")) {
                    if (widget is UITexture) {
                        __opponentTexture = ((UITexture)widget).mainTexture;
                    }
                } else if (widget.gameObject.name.Equals ("User")) {
                    if (widget is UILabel) {
                        __opponentName = ((UILabel)widget).text;
                    }
                } 
            }
            __opponentType = Opponent.Friend;
            
            next ();
        } else {
            ErrorMgr.Show ("error_already_opp");
        }
    }
    
    protected void next ()
    {
        // next, back, quit and newGame only send events to the menu FSM; what happens next is up
        // to that FSM.
        getFSM ().SendEvent ("next");
    }
    
    public void back ()
    {
        getFSM ().SendEvent ("back");
    }
    
    protected void quit ()
    {
        getFSM ().SendEvent ("quit");
    }
    
    public void newGame ()
    {
        getFSM ().SendEvent ("new_game");
    }

    public void onNewReplay ()
    {
        // If a game is in play, the replay starts now. Otherwise it waits for play().
        __replayToPlay = true;
        if (__playing) {
            checkPlayReplay ();
        }
    }

    public bool checkPlayReplay ()
    {
        // Returns whether a replay was started. The flag is cleared so that each replay starts
        // only once.
        if (__replayToPlay) {                     
            getFSM ().SendEvent ("play_replay");
            __replayToPlay = false;
            return true;
        }
        return false;
    }

    protected void playReplay ()
    {
        // Needs __castedController, so it can only run after onGameLoaded.
        __castedController.toReplayState ();
    }

    public void onNewMessage (bool _new)
    {
        // The flag only moves from false to true here; a false argument never clears a pending
        // message.
        if (!__messageToShow) {
            __messageToShow = _new;
        }
        if (__playing) {
            checkMessage ();
        }
    }
    
    protected void checkMessage ()
    {
        // Messages are shown only in friendly games. In other games the flag stays set.
        if (__messageToShow && __castedController.isFriendlyGame ()) {
            getFSM ().SendEvent ("show_message");
            string msgContent = __castedController.getMessage ();
            string title = Localization.instance.Get ("multi_show_message_title").Replace ("[player]", __opponentName);
            popupMessage.setContent (title, msgContent, __opponentTexture);
            __messageToShow = false;
        }
    }
    
    public void endReplay (bool _openMessage)
    {
        // Leaves the replay first, then shows any pending message if asked to.
        back ();
        
        if (_openMessage) {
            checkMessage ();
        }
    }
    
    public void endOfTurn ()
    {
        if (__castedController != null) {
            // The end-of-turn popup appears for friendly games or friend opponents. Public games
            // go straight back.
            if (__castedController.isFriendlyGame () || isFriend (__opponentIdentifier)) {
                popupEndOfTurn.setContent (__opponentName);
                getFSM ().SendEvent ("turn_end");
            } else {
                getFSM ().SendEvent ("back");
            }
        }
    }
    
    public void endOfGame (bool _won)
    {
        // The finished game's row is removed first, which also adds it to __gamesEnded.
        removeGame (__gameId);
        
        __playing = false;
        
        getFSM ().SendEvent ("game_end");
        
        string player1 = __castedController.getPlayerName (1).ToUpper () + " - " + __castedController.getPlayerScore (1);
        string player2 = __castedController.getPlayerName (2).ToUpper () + " - " + __castedController.getPlayerScore (2);
        bool isP1 = __castedController.getPlayerId (1) == int.Parse (__userId);
        
        string oponentName = __opponentName;
        
        string rematchId = string.Empty;
        
        if (isP1) {
            // NGUI color tags mark the local player's line. When that line comes first, a second
            // tag follows it so the next line gets another color.
            player1 = "[78ce24]" + player1 + "[2d94ce]";
        } else {
            player2 = "[78ce24]" + player2;
        }
        
        // If the server listed a newer game against this opponent, its id is passed to the popup.
        // Otherwise an empty id is passed.
        if (__rematchList.ContainsKey (__opponentId)) {
            rematchId = __rematchList [__opponentId].id;
        }

        popupEndOfGame.setContent (_won, player1 + "\n" + player2, oponentName, rematchId);
        
        // Friendly or friend games show a pending message, or clear the message area. Public games
        // use the public layout.
        if (__castedController.isFriendlyGame () || isFriend (__opponentIdentifier)) {
            if (__messageToShow) {
                popupEndOfGame.setMessage (__castedController.getMessage (), __opponentTexture);
                __messageToShow = false;
            } else {
                popupEndOfGame.cleanMessage ();
            }
        } else {
            popupEndOfGame.publicLayout ();
        }
        
        if (popupLeadboard != null) {
            popupLeadboard.historyHasChanged ();
        }
    }
    
    protected void removeGame (string _id)
    {
        // Does nothing for an unknown id. Otherwise the id is recorded in __gamesEnded before the
        // row is destroyed.
        if (__gamesGO.ContainsKey (_id)) {
            __gamesEnded.Add (_id);
            GameObject go = __gamesGO [_id];
            __gamesGO.Remove (_id);
            DestroyImmediate (go);
        }
    }
    
    protected void getFriendsHistoryValue ()
    {
        string url = "http://www.game-services.example/bubbledozer/services/get_versus_history.php?";
        string id1 = null;
        string id2 = null;
        
        // The two ids go into the query in ascending order, matching the order used when a game is
        // created.
        if (int.Parse (__userId) < int.Parse (__opponentId)) {
            id1 = __userId;
            id2 = __opponentId;
        } else {
            id1 = __opponentId;
            id2 = __userId;
        }
        
        url += "id_user_1=" + id1 + "&id_user_2=" + id2;
        
        HTTPManager.getInstance ().doGet (url, HTTPManager.HTTPReturnType.TEXT, parseFriendsHistoryValue);
    }
    
    protected void parseFriendsHistoryValue (object _obj)
    {
        XmlDocument xDoc = loadXml ((string)_obj);
        
        XmlNode answerNode = xDoc.SelectSingleNode ("/answer");
        XmlAttributeCollection attributes = answerNode.Attributes;
        
        string score1 = attributes.GetNamedItem ("score1").Value;
        string score2 = attributes.GetNamedItem ("score2").Value;
        
        // score1 belongs to the lower id. When the local player has the lower id, score1 is
        // theirs; otherwise it is the opponent's.
        bool inOrder = int.Parse (__userId) < int.Parse (__opponentId);
        
        bool isP1 = __castedController.getPlayerId (1) == int.Parse (__userId);
        
        string player1 = __castedController.getPlayerName (1).ToUpper () + " - ";
        string player2 = __castedController.getPlayerName (2).ToUpper () + " - ";
        // Example: local 16 as P1 against opponent 30. inOrder is true, so player1 gets score1 and
        // player2 gets score2.
        if (isP1) {
            if (inOrder) {
                player1 += score1;
                player2 += score2;
            } else {
                player1 += score2;
                player2 += score1;
            }
        } else {
            if (inOrder) {
                player2 += score1;
                player1 += score2;
            } else {
                player2 += score2;
                player1 += score1;
            }
        }
        
        if (isP1) {
            player1 = "[78ce24]" + player1 + "[2d94ce]";
        } else {
            player2 = "[78ce24]" + player2;
        }
    }
    
    public void endOfRound (bool _won)
    {
        // Works like endOfGame, but the game's row stays on screen and no rematch id is passed.
        __playing = false;
        
        getFSM ().SendEvent ("round_end");
                
        string player1 = __castedController.getPlayerName (1).ToUpper () + " - " + __castedController.getPlayerScore (1);
        string player2 = __castedController.getPlayerName (2).ToUpper () + " - " + __castedController.getPlayerScore (2);
        bool isP1 = __castedController.getPlayerId (1) == int.Parse (__userId);
        
        string oponentName = __opponentName;
        
        if (isP1) {
            player1 = "[78ce24]" + player1 + "[2d94ce]";
        } else {
            player2 = "[78ce24]" + player2;
        }
        popupEndOfRound.setContent (_won, player1 + "\n" + player2, oponentName);
            
        if (__castedController.isFriendlyGame () || isFriend (__opponentIdentifier)) {
            if (__messageToShow) {
                popupEndOfRound.setMessage (__castedController.getMessage (), __opponentTexture);
                __messageToShow = false;
            } else {
                popupEndOfRound.cleanMessage ();
            }
        } else {
            popupEndOfRound.publicLayout ();
        }
    }
    
    public void onDeath ()
    {
        // On death the FSM is just sent "back".
        back ();
    }
    
    protected void clean ()
    {
        // Resets all selection state so that the next selection starts empty.
        __gameId = string.Empty;
        __levelId = string.Empty;
        __opponentId = string.Empty;
        __opponentIdentifier = string.Empty;
        __opponentName = string.Empty;
        __opponentTexture = null;
    }
    
    public void setTopBarScore (int[] _scores, string[] _players)
    {
        string score = string.Empty;
        // Both arrays must have exactly two entries; otherwise the label is cleared. Example:
        // ["ANNA","BOB"], [2,1] gives "ANNA - 2\nBOB - 1".
        if (_scores != null && _scores.Length == 2 && _players != null && _players.Length == 2) {
            score = _players [0].ToUpper () + " - " + _scores [0] + "\n" + _players [1].ToUpper () + " - " + _scores [1];
        }
        
        gameScore.text = score;
    }

    protected void cleanPlayerNameCurrentlyPlaying ()
    {
        playerTurn.text = string.Empty;
    }
    
    protected void processRematch ()
    {
        // Without a game id the new-game flow starts, with a fresh friend cache. With a game id
        // the scores reset to zero and play starts.
        if (__gameId.Equals (string.Empty) || __gameId.Equals ("-1")) {
            updateFriendCache ();
            getFSM ().SendEvent ("new_game");
        } else {
            resetScore ();
            getFSM ().SendEvent ("play");
        }
    }
    
    protected void rematch ()
    {
        getFSM ().SendEvent ("rematch");
    }
    
    protected void resetScore ()
    {
        int[] scores = new int[2];
        string[] players = new string[2];
        
        // Lower id first, so both lines stay aligned with the player order used in initController.
        if (int.Parse (__userId) < int.Parse (__opponentId)) {
            scores [0] = 0;
            players [0] = __userName;
            scores [1] = 0;
            players [1] = __opponentName;
        } else {
            scores [1] = 0;
            players [1] = __userName;
            scores [0] = 0;
            players [0] = __opponentName;
        }
        
        setTopBarScore (scores, players);
    }
    
    protected void updateTopBarScore ()
    {
        int myScore = 0;
        int oScore = 0;
        
        // Uses the scores stored for this opponent, or 0 for both if there is no entry.
        if (__games.ContainsKey (__opponentId)) {
            GameDetails details = __games [__opponentId];
            myScore = details.myScore;
            oScore = details.otherScore;
        }
        
        int[] scores = new int[2];
        string[] players = new string[2];
        
        if (int.Parse (__userId) < int.Parse (__opponentId)) {
            scores [0] = myScore;
            players [0] = __userName;
            scores [1] = oScore;
            players [1] = __opponentName;
        } else {
            scores [1] = myScore;
            players [1] = __userName;
            scores [0] = oScore;
            players [0] = __opponentName;
        }
        
        setTopBarScore (scores, players);
    }
    
    protected void cancelGame (string _id)
    {
        // The server call runs without a callback, and the row is removed locally at once.
        SecurityManager.Abandon (int.Parse (__userId), int.Parse (_id), null);
        
        deleteGameGo (_id);
    }
    
    protected void delGame (string _id)
    {
        // Works like cancelGame, but calls DelGame on the server.
        SecurityManager.DelGame (int.Parse (__userId), int.Parse (_id), null);
        deleteGameGo (_id);
    }
    
    protected void deleteGameGo (string gameId)
    {
        removeGame (gameId);
        
        string id = null;
        
        // Finds the opponent id for this game id so the matching __games entry can also be
        // removed.
        foreach (GameDetails details in __games.Values) {
            if (details.id.Equals (gameId)) {
                id = details.otherId;
            }
        }
        
        __games.Remove (id);
        
        // Lays the table out again after the row is removed.
        gameList.GetComponent<UITable> ().Reposition ();
    }
    
    protected void duck ()
    {
        // Abandons the current game. Once the server answers, the FSM receives "duck".
        SecurityManager.Abandon (int.Parse (__userId), int.Parse (__gameId), parseCancelGame);
    }
    
    protected void parseCancelGame (object _obj)
    {
        getFSM ().SendEvent ("duck");
    }
    
    public void setGameId (string _id)
    {
        __gameId = _id;
        
        bool rematchFound = false;
        
        // Searches the rematch games by game id. A match supplies the level, opponent id,
        // identifier and name.
        IDictionaryEnumerator dico = __rematchList.GetEnumerator ();
        while (dico.MoveNext()) {
            GameDetails details = (GameDetails)dico.Value;
            if (details.id.Equals (_id)) {
                __levelId = details.scene;
                __opponentId = details.otherId;
                __opponentIdentifier = details.otherIdentifier;
                __opponentName = details.otherName;
                rematchFound = true;
            }
        }
        // A found rematch moves into __games for its opponent, replacing the older game. Otherwise
        // the opponent's entry is removed from __games.
        if (rematchFound) {
            GameDetails lastGame = __rematchList [__opponentId];
            __rematchList.Remove (__opponentId);
            __games [__opponentId] = lastGame;
        } else {
            __games.Remove (__opponentId);
        }
    }
    
    public void setPlayerNameCurrentlyPlaying (string _name)
    {
        // The name is shown in upper case inside the localized turn text.
        playerTurn.text = Localization.instance.Get ("multi_player_turn_playing").Replace ("[player]", _name.ToUpper ());
    }
    
    public void sendMessageToOpponent (string _message, System.Action<object> _callback)
    {
        // Without a callback, parseMessage is used, which hides the loading indicator and sends
        // "next".
        if (_callback == null) {
            _callback = parseMessage;
        }
        // An empty message makes no request; the callback runs at once with null.
        if (!_message.Equals (string.Empty)) {
            showLoading ();
            string gameId = __gameId;
            // A game created this session has no __gameId, so the id comes from the controller.
            if (gameId == null || gameId.Equals (string.Empty)) {
                gameId = __castedController.getGameId ().ToString ();
            }
            Dictionary<string, string> param = new Dictionary<string, string> ();
            param.Add ("id_game", gameId);         
            param.Add ("message_to", __opponentId);
            param.Add ("message_text", _message);
            SecurityManager.SendMessage (param, _callback);
        } else {
            _callback (null);
        }
    }
    
    protected void gameClicked (string _info)
    {
        // _info uses the row-parameter format, and the game must still exist in both __gamesGO and
        // __games.
        string[] infos = _info.Split (new char[]{ '_' });
        
        string gameId = infos [0];
        string oponentId = infos [1];
        
        GameObject go = __gamesGO [gameId];
        
        GameDetails gd = __games [oponentId];
        
        // Clicking a canceled game deletes it. Any other game starts loading.
        if (gd.canceled) {
            delGame (gameId);
        } else {
            
            if (!gd.myTurn && int.Parse (gd.nbRounds) > 1) {
                __forceGetRealLastTurn = true;
            }
            
            loadGame (_info);
            
            Hashtable param = new Hashtable ();
            param.Add ("islocal", true);
            param.Add ("x", 0);
            param.Add ("time", 0.3f);
            
            // Slides the clicked row back to local x 0 over 0.3 s.
            iTween.MoveTo (go, param);
        }
    }
    
    protected void gameDeleted (string _info)
    {
        string[] infos = _info.Split (new char[]{ '_' });
        
        string gameId = infos [0];
        string oponentId = infos [1];
        
        GameDetails gd = __games [oponentId];
        
        // Canceled games are deleted on the server. Active games are abandoned.
        if (gd.canceled) {
            delGame (gameId);
        } else {
            cancelGame (gameId);
        }
    }
    
    protected void clickGO (string _info)
    {
        string[] infos = _info.Split (new char[]{ '_' });
        
        string gameId = infos [0];
        string oponentId = infos [1];
        string sceneId = infos [2];

        GameObject go = __gamesGO [gameId];
    }
    
    protected void parseMessage (object _value)
    {
        // Default result of sendMessageToOpponent: the answer is ignored and the FSM moves on.
        hideLoading ();

        next ();
    }
    
    protected void refresh ()
    {
        // Example: last refresh at 100 s. A call at 110 s shows the wait error; a call at 116 s
        // refreshes and moves the mark to 116.
        if (Time.realtimeSinceStartup - __lastRefresh > DT_BETWEEN_REFRESH) {
            __lastRefresh = Time.realtimeSinceStartup;
            getFSM ().SendEvent ("refresh");
        } else {
            ErrorMgr.Show ("error_wait_before_refresh");
        }
    }
    
    protected override void gameFSMNext ()
    {
        // Sends the event to the in-game FSM, not to the menu FSM returned by getFSM.
        gameFSM.SendEvent ("next");
    }
    
    public void errorCreationPartie ()
    {
        ErrorMgr.Show ("error_partieS");
    }
    
    public void autoHelp ()
    {
        // Records a setting under this GameObject's name the first time only.
        if (!SavedInfosManager.getInstance ().hasSetting (gameObject.name)) {
            SavedInfosManager.getInstance ().setPlayerPrefString (gameObject.name, "1");
        }
    }
    
    public void openFriendsInvit ()
    {
        ScoreloopManager.getInstance ().inviteFriends ();   
    }
    
    protected void updateScreenshotScore ()
    {
        string p1 = __castedController.getPlayerName (1);
        // Names longer than 9 characters are cut to 8 plus "...". "ABCDEFGHIJ" becomes
        // "ABCDEFGH...", and a 9-character name stays whole.
        if (p1.Length > 9) {
            p1 = p1.Substring (0, 8) + "...";
        }
        string p2 = __castedController.getPlayerName (2);
        if (p2.Length > 9) {
            p2 = p2.Substring (0, 8) + "...";
        }
        screenshotScore.text = p1 + " - " + __castedController.getPlayerScore (1) + "   " +
            p2 + " - " + __castedController.getPlayerScore (2);
    }
    
    public void shareGame ()
    {        
        // The normal top bar, popup and help button are swapped for the screenshot layout before
        // sharing. The same callback restores the layout on success and on failure.
        updateScreenshotScore ();
        
        screenshotResult.text = Localization.instance.Get ("multi_you_won_the_game");

        NGUITools.SetActive (topScreenshot, true);
        NGUITools.SetActive (screenshotResult.gameObject, true);
        
        NGUITools.SetActive (topStdContainer, false);
        NGUITools.SetActive (endGamePopup, false);
        NGUITools.SetActive (helpButton, false);

        ScoreloopManager.getInstance ().share (string.Empty, MainUICtrl.SHARE_SCREEN_SIZE, endShareGame, endShareGame);
    }
    
    public void endShareGame (string _res)
    {
        // Reverses the layout swap made in shareGame.
        NGUITools.SetActive (topScreenshot, false);
        NGUITools.SetActive (screenshotResult.gameObject, false);
        
        NGUITools.SetActive (topStdContainer, true);
        endGamePopup.SetActive (true);
        NGUITools.SetActive (helpButton, true);
    }
    
    public void shareRound ()
    {
        // Same as shareGame, but with the round text and the end-of-round popup.
        updateScreenshotScore ();
        
        screenshotResult.text = Localization.instance.Get ("multi_you_won_the_round");

        NGUITools.SetActive (topScreenshot, true);
        NGUITools.SetActive (screenshotResult.gameObject, true);
        
        NGUITools.SetActive (topStdContainer, false);
        NGUITools.SetActive (endRoundPopup, false);
        NGUITools.SetActive (helpButton, false);
        
        ScoreloopManager.getInstance ().share (string.Empty, MainUICtrl.SHARE_SCREEN_SIZE, endShareRound, endShareRound);
    }
    
    public void endShareRound (string _res)
    {
        // Reverses the layout swap made in shareRound.
        NGUITools.SetActive (topScreenshot, false);
        NGUITools.SetActive (screenshotResult.gameObject, false);
        
        NGUITools.SetActive (topStdContainer, true);
        endRoundPopup.SetActive (true);
        NGUITools.SetActive (helpButton, true);
    }        

    public void loadNextRound ()
    {
        // Needs __castedController, so it is only valid after a game has loaded.
        __castedController.reloadRound ();
    }
    
    public void addOpponentFriend ()
    {
        // The friend request uses the opponent's display name.
        ScoreloopManager.getInstance ().addFriend (__opponentName, addFriendResult);
    }
    
    protected void addFriendResult (bool _result)
    {
        // The friend cache is refreshed only on success. The popup is told the result either way.
        if (_result) {
            updateFriendCache ();
        }
        popupEndOfGame.addFriendResult (_result);
    }
    
    public void playMenuMusic ()
    {
        // Starts the main menu music track.
        SoundsManager.instance.playMusic (SoundsManager.MUSIC_MAIN, false);    
    }
}
