/*
 * Runs the settings popup. Music and sound are saved locally as "1" or "0" and pushed to
 * SoundsManager. Notifications and the public flag are sent to a server under the player id and
 * confirmed by an XML reply. Each server call shows the loading widget; its callback parses an
 * /answer element, hides loading and redraws the checkboxes from the fields, so the fields, not
 * the checkboxes, hold the state. ENABLE_SOUNDS and ENABLE_MUSIC are static and shared by every
 * instance.
 */
using UnityEngine;
using System.Xml;

public class PopupConfigUICtrl : UIController
{
	public static bool ENABLE_SOUNDS;
	public static bool ENABLE_MUSIC = false;
	protected bool ispublic = true;
	protected bool useNotifs = true;
	
	protected bool configLoaded;
	
	public UICheckbox checkboxMusic;
	public UICheckbox checkboxSounds;
	public UICheckbox checkboxNotifs;
	public UICheckbox checkboxPublic;
	
	public GameObject loading;

    public void close() {
        getFSM().SendEvent("close");
		hideLoading();
    }

    public override void onEscape() {
        close();
    }

    private void Awake()
    {
		SavedInfosManager infos = SavedInfosManager.getInstance();
		// An unset setting or "1" means enabled; any other saved value disables it.
		ENABLE_MUSIC = !infos.hasSetting( "music") || infos.getPlayerPrefString( "music").Equals( "1");
		ENABLE_SOUNDS = !infos.hasSetting( "sounds") || infos.getPlayerPrefString( "sounds").Equals( "1");
		SoundsManager.instance.update();
		
		updateDisplay();
    }
	
	
	
	/// <summary>
	/// Fetches once per instance while connected; every server callback sets configLoaded, so later
	/// calls skip. int.Parse throws if the player id is not numeric.
	/// </summary>
	protected void getConfig()
	{
		bool isConnected = ScoreloopManager.getInstance().isConnected();
		
		if( !configLoaded && isConnected)
		{
			showLoading();
			SecurityManager.GetUserConfig( int.Parse( ScoreloopManager.getInstance().getPlayerId()), parseConfig);
		}
	}
	
	protected void parseConfig( object _config)
	{
		configLoaded = true;
		
		// A null or empty reply keeps the current values but still hides loading and redraws.
		string strConfig = (string)_config;
		if( strConfig != null && !strConfig.Equals( string.Empty))
		{
			try
			{
				XmlDocument xml = new XmlDocument();
				xml.LoadXml( strConfig);
				
				XmlNode answer = xml.SelectSingleNode( "/answer");
				XmlAttributeCollection attrs = answer.Attributes;
				
				// Expects an answer element such as accept_notifs="1" accept_challenges="0"; a
				// missing attribute throws and is caught, and a field set before the throw stays
				// set.
				useNotifs = attrs.GetNamedItem( "accept_notifs").Value.Equals( "1");
				ispublic = attrs.GetNamedItem( "accept_challenges").Value.Equals( "1");
			}
			catch
			{
				ErrorMgr.Show("error_xml");
			}
		}
		
		hideLoading();
		updateDisplay();
	}
	
	public void showLoading()
	{
		NGUITools.SetActive( loading, true);
		loading.SendMessage( "OnActivate", true);
	}
	
	public void hideLoading()
	{
		if( loading.activeInHierarchy)
		{
			loading.SendMessage( "OnActivate", false);
		}
	}
	
	/// <summary>
	/// When offline, the dashboard opens only if the connect callback reports success.
	/// </summary>
	protected void openAccount()
	{
		bool isConnected = ScoreloopManager.getInstance().isConnected();
		if( isConnected)
		{
			ScoreloopManager.getInstance().openDashboard();
		}
		else
		{
			ScoreloopManager.getInstance().connect( parseOpenAccount);
		}
	}
	
	protected void parseOpenAccount( bool _result)
	{
		if( _result)
		{
			ScoreloopManager.getInstance().openDashboard();
		}
	}
	
	protected void updateDisplay()
	{
		checkboxSounds.isChecked = ENABLE_SOUNDS;
		checkboxMusic.isChecked = ENABLE_MUSIC;
		checkboxNotifs.isChecked = useNotifs;
		checkboxPublic.isChecked = ispublic;
	}
	
	public void switchSounds()
	{
		ENABLE_SOUNDS = checkboxSounds.isChecked;
		
		if( ENABLE_SOUNDS)
		{
			SavedInfosManager.getInstance().setPlayerPrefString( "sounds", "1");
		}
		else
		{
			SavedInfosManager.getInstance().setPlayerPrefString( "sounds", "0");
		}
		
		SoundsManager.instance.update();
	}
	
	public void switchMusic()
	{
		ENABLE_MUSIC = checkboxMusic.isChecked;
		
		if( ENABLE_MUSIC)
		{
			SavedInfosManager.getInstance().setPlayerPrefString( "music", "1");
		}
		else
		{
			SavedInfosManager.getInstance().setPlayerPrefString( "music", "0");
		}
		
		SoundsManager.instance.update();
		
	}
	
	public void switchNotifs()
	{
		bool isConnected = ScoreloopManager.getInstance().isConnected();
		
		// Acts only when the checkbox disagrees with the field; offline, the field is forced to
		// false and redrawn, so the option cannot be turned on without a connection.
		if( checkboxNotifs.isChecked != useNotifs)
		{
			if( isConnected)
			{
				// The field changes before the reply; parseSwitchNotif flips it back unless the
				// server answers result "0".
				useNotifs = checkboxNotifs.isChecked;
				
				int parm = 0;
				if( useNotifs)
					parm = 1;
				
				showLoading();
				SecurityManager.SetNotifsActive( int.Parse(ScoreloopManager.getInstance().getPlayerId()), parm, parseSwitchNotif);
			}
			else
			{
				useNotifs = false;
				updateDisplay();
			}
		}
	}
	
	public void parseSwitchNotif( object _value)
	{
		configLoaded = true;
		
		string strConfig = (string)_value;
		if( strConfig != null && !strConfig.Equals( string.Empty))
		{
			try
			{
				XmlDocument xml = new XmlDocument();
				xml.LoadXml( strConfig);
				
				XmlNode answer = xml.SelectSingleNode( "/answer");
				XmlAttributeCollection attrs = answer.Attributes;
				
				// "0" confirms the change; any other value reverts it, e.g. turning notifications
				// on and getting result="1" sets the field back to false.
				if( !attrs.GetNamedItem( "result").Value.Equals( "0"))
				{
					useNotifs = !useNotifs;
				}
			}
			catch
			{
				ErrorMgr.Show("error_xml");
			}
		}
		
		hideLoading();
		updateDisplay();
	}
	
	public void switchPublic()
	{
		bool isConnected = ScoreloopManager.getInstance().isConnected();
		
		if( checkboxPublic.isChecked != ispublic)
		{
			if( isConnected)
			{
				ispublic = checkboxPublic.isChecked;
				
				int parm = 0;
				if( ispublic)
					parm = 1;
				
				showLoading();
				SecurityManager.SetUserPublic( int.Parse(ScoreloopManager.getInstance().getPlayerId()), parm, parseSwitchPublic);
			}
			else
			{
				ispublic = false;
				updateDisplay();
			}
		}
	}
	
	public void parseSwitchPublic( object _value)
	{
		configLoaded = true;
		
		string strConfig = (string)_value;
		if( strConfig != null && !strConfig.Equals( string.Empty))
		{
			try
			{
				XmlDocument xml = new XmlDocument();
				xml.LoadXml( strConfig);
				
				XmlNode answer = xml.SelectSingleNode( "/answer");
				XmlAttributeCollection attrs = answer.Attributes;
				
				// Same confirm-or-revert rule as for notifications.
				if( !attrs.GetNamedItem( "result").Value.Equals( "0"))
				{
					ispublic = !ispublic;
				}
			}
			catch
			{
				ErrorMgr.Show("error_xml");
			}
		}
		
		hideLoading();
		updateDisplay();
	}
	
	public bool isSoundsEffectEnable()
	{
		return false;
	}
	
	public bool isMusicEnable()
	{
		return false;
	}
	
	public bool notificationEnabled()
	{
		return false;
	}
	
	public bool isPublic()
	{
		return false;
	}
}
