using UnityEngine;
using System.Xml;

public class ScoreloopManager : MonoBehaviour
{
	protected static ScoreloopManager instance;
		
	protected bool __isConnected;
	protected int __playerId = -1;
	protected string __playerName = "unkown";

	protected string __playerImageUrl = string.Empty;
	protected string __playerIdentifier = string.Empty;
	protected string __playerScoreClassic = string.Empty;
	protected string __playerScoreArcade = string.Empty;

	protected System.Action<bool> __loginCb;
	protected System.Action<string> __loadFriendsCb;
	protected System.Action<bool> __addFriendCb;
	protected System.Action<string> __onNotifCb;
	protected System.Action<bool> __sendScoreClassicCb;
	protected System.Action<bool> __sendScoreArcadeCb;

	protected string __playerRegId = string.Empty;

	protected GameObject loading;
	public struct User{
		public string identifier;
		public string nickname;
		public string imgUrl;
	}

	protected bool __connecting = false;
	
	
	void Start() 
	{
		instance = this;
		__isConnected = false;
		__connecting = false;
	}
	
	static public ScoreloopManager getInstance()
	{
		return instance;
	}
	
	public bool isConnected()
	{
		return (__playerId != -1);
	}

	public void registerNotifications(System.Action<string> _onMessage)
	{
		__onNotifCb = _onMessage;
	}

	public void checkConnection(System.Action<bool> _cb)
	{
		__loginCb = _cb;

#if	UNITY_ANDROID		
		
		AndroidJavaClass jc = new AndroidJavaClass("com.obvozo.bubbledozerlite.BubbleDozerFreeProxyActivity");
		jc.CallStatic("CheckConnection");
		
#endif
	}

	public void checkConnectionBack(object _state)
	{
		__connecting = ((string)_state).Equals("true");
	}

	void loginBack(string _infos)
	{
		Debug.Log("LOGIN : " + _infos);
		__connecting = false;
		string[] tabInfos = _infos.Split(new string[]{"/:@:/"}, System.StringSplitOptions.None); 
		string identifier = tabInfos[0];
		string nickname = tabInfos[1];
		string imgFacebook = tabInfos[2];
		string scoreClassic = tabInfos[3];
		string scoreArcade = tabInfos[4];
		

		__playerIdentifier = identifier;
		__playerName = nickname;
		__playerImageUrl = imgFacebook;
		
		__playerScoreClassic = scoreClassic;
		__playerScoreArcade = scoreArcade;

		int isAndroid = (Application.platform == RuntimePlatform.Android) ? 1 : 0;

		SecurityManager.NewUser(identifier, WWW.EscapeURL(nickname), isAndroid, __playerRegId, WWW.EscapeURL(imgFacebook), savedAccount);
	}

	public void connect(System.Action<bool> _cb)
	{
		__loginCb = _cb; 

		if(!__connecting)
		{
			__connecting = true; 
			
#if	UNITY_ANDROID			
			
			AndroidJavaClass jc = new AndroidJavaClass("com.obvozo.bubbledozerlite.BubbleDozerFreeProxyActivity");
			jc.CallStatic("Connect");
			
#endif
		}
	}

	protected void savedAccount(object _result)
	{
		XmlDocument xml = new XmlDocument();
		Debug.Log((string)_result);
		xml.LoadXml((string)_result);
		XmlNode root = xml.DocumentElement;
		XmlAttributeCollection rootAts = root.Attributes;
		
		int success = int.Parse(rootAts.GetNamedItem("result").InnerText);
		
		__playerId = int.Parse(rootAts.GetNamedItem("id").InnerText);
		
		Debug.Log("ACCOUNT OK");
		
		if(success == 0)
		{
			Debug.Log("Classic : " + __playerScoreClassic);
			Debug.Log("Arcade : " + __playerScoreArcade);

			int scoreArcadeWeb =  int.Parse(__playerScoreArcade);
			int scoreClassicWeb =  int.Parse(__playerScoreClassic);
			SavedInfosManager.getInstance().synchroLoginGREE(scoreArcadeWeb, scoreClassicWeb, endLogin);
		}
		else
		{
			__loginCb.Invoke(false);
		}
	}

	protected void endLogin()
	{
		__loginCb.Invoke(true);
	}

	
	public void sendClassicScore(int _score, System.Action<bool> _cb)
	{
		__sendScoreClassicCb = _cb;

		#if UNITY_ANDROID
		AndroidJavaClass jc = new AndroidJavaClass("com.obvozo.bubbledozerlite.BubbleDozerFreeProxyActivity");
		jc.CallStatic("SubmitClassicScore", _score);
		#endif
	}
	
	public void sendArcadeScore(int _score, System.Action<bool> _cb)
	{
		__sendScoreArcadeCb = _cb;

		#if UNITY_ANDROID
		AndroidJavaClass jc = new AndroidJavaClass("com.obvozo.bubbledozerlite.BubbleDozerFreeProxyActivity");
		jc.CallStatic("SubmitArcadeScore", _score);
		#endif
	}
	
	public void openDashboard()
	{
		#if	UNITY_ANDROID
		AndroidJavaClass jc = new AndroidJavaClass("com.obvozo.bubbledozerlite.BubbleDozerFreeProxyActivity");
		jc.CallStatic("OpenDashboard");
		#endif

		showLoading();
	}
	
	public void disconnect()
	{
	}

	public void getFriendList(System.Action<string> _loadFriendsCb)
	{
		__loadFriendsCb = _loadFriendsCb;
		#if UNITY_ANDROID
		AndroidJavaClass jc = new AndroidJavaClass("com.obvozo.bubbledozerlite.BubbleDozerFreeProxyActivity");
		jc.CallStatic("LoadBuddies");
		#endif
	}
	
	public void getUser(string _idUser, System.Action<string> _userCb, bool _limitedInfo = false)
	{
	}

	public string getPlayerId()
	{
		return __playerId.ToString();
	}
	
	public string getPlayerName()
	{
		return __playerName;
	}
	
	public void openClassicRankings()
	{
		#if	UNITY_ANDROID
		AndroidJavaClass jc = new AndroidJavaClass("com.obvozo.bubbledozerlite.BubbleDozerFreeProxyActivity");
		jc.CallStatic("OpenClassicLeaderboard");
		#endif
	}

	public void openArcadeRankings()
	{
		#if	UNITY_ANDROID
		AndroidJavaClass jc = new AndroidJavaClass("com.obvozo.bubbledozerlite.BubbleDozerFreeProxyActivity");
		jc.CallStatic("OpenArcadeLeaderboard");
		#endif
	}

	public void openProfile()
	{
		#if	UNITY_ANDROID
		AndroidJavaClass jc = new AndroidJavaClass("com.obvozo.bubbledozerlite.BubbleDozerFreeProxyActivity");
		jc.CallStatic("OpenProfile");
		#endif
	}

	public void openRankingList()
	{
		openClassicRankings();
	}

	public void inviteFriends()
	{
		#if	UNITY_ANDROID
		AndroidJavaClass jc = new AndroidJavaClass("com.obvozo.bubbledozerlite.BubbleDozerFreeProxyActivity");
		jc.CallStatic("OpenInvite");
		#endif
	}


	public void share(string _defaultMsg, int _captureSize, System.Action<string> _cbOK = null, System.Action<string> _cbKO = null)
	{
		if(_cbOK != null)
			_cbOK (string.Empty);
	}
	

	public void addFriend(string _id, System.Action<bool> _cb)
	{
		__addFriendCb = _cb;		
		#if UNITY_ANDROID
		AndroidJavaClass jc = new AndroidJavaClass("com.obvozo.bubbledozerlite.BubbleDozerFreeProxyActivity");
		jc.CallStatic("AddFriend", _id);
		#endif
	}

	void ok(bool _ok)
	{
		Debug.Log("LOG OK : " + __playerId);
	}

	void buddiesBack(string _buddies)
	{
		Debug.Log("BUDDIES : " + _buddies);
		__loadFriendsCb.Invoke(_buddies);
	}

	void refusConnectionBack(string _infos)
	{
		Debug.Log("REFUS DE CONNEXION : " + _infos);
		if(__loginCb != null)
			__loginCb.Invoke(false);

		__connecting = false;
	}

	void successAddFriend(string _infos)
	{
		__addFriendCb.Invoke(true);
	}

	void failedAddFriend(string _infos)
	{
		__addFriendCb.Invoke(false);
	}

	void OnNotifsRegistered(string _regId)
	{
		Debug.Log("OnNotifsRegistered : " + _regId);
		__playerRegId = _regId;

		if(__playerId != -1)
		{
			Debug.Log (">>>>>>>>>>>>>> Register ID : " + _regId + " / " + Time.time);
			int isAndroid = (Application.platform == RuntimePlatform.Android) ? 1 : 0;
			SecurityManager.SetPushSettings(__playerId, isAndroid, _regId, pushSettingsSaved);
		}
	}

	void OnNotifMessage(string _infos)
	{
		Debug.Log("OnNotifsMessage : " + _infos);
		__onNotifCb.Invoke(_infos);
	}

	void OnNotifError(string _infos)
	{
		Debug.Log("OnNotifError : " + _infos);
	}


	protected void pushSettingsSaved(object _result)
	{
		XmlDocument xml = new XmlDocument();
		xml.LoadXml((string)_result);
		XmlNode root = xml.DocumentElement;
		XmlAttributeCollection rootAts = root.Attributes;
		
		int success = int.Parse(rootAts.GetNamedItem("result").InnerText);
		
		if(success == 0)
		{
			Debug.Log("PUSH SETTINGS SAVED ON SERVER");
		}
		else
		{
			Debug.Log("ERROR : PUSH SETTINGS");
		}
		
	}

	void submitArcadeScoreBack(string _infos)
	{
		bool isSuccess = _infos.Equals("ok");
		if(__sendScoreArcadeCb != null)
			__sendScoreArcadeCb.Invoke(isSuccess);
	}

	void submitClassicScoreBack(string _infos)
	{
		bool isSuccess = _infos.Equals("ok");
		if(__sendScoreClassicCb != null)
			__sendScoreClassicCb.Invoke(isSuccess);
	}

	public void showLoading()
	{
		if(!loading.activeInHierarchy)
		{
			NGUITools.SetActive(loading, true);
			loading.SendMessage("OnActivate", true);
		}
	}

	
	public void hideLoading()
	{
		if(loading.activeInHierarchy)
			loading.SendMessage("OnActivate", false);
	}


	public void setLoading(GameObject _loading)
	{
		loading = _loading;
	}

}
