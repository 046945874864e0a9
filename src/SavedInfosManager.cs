/*
 * Keeps the best local score for two game modes in PlayerPrefs, each with an MD5 digest from
 * SecurityManager and a flag that marks it as not yet uploaded, and sends scores to the remote
 * leaderboard through ScoreloopManager. A new record writes the score, its digest and a flag of 1,
 * then flushes. A successful upload callback sets the flag back to 0. At login, synchroLoginGREE
 * reconciles both modes and then runs its callback. The constructor sets the static instance, so
 * getInstance returns null until an object has been built.
 */
using UnityEngine;

public class SavedInfosManager
{
	public SavedInfosManager()
	{
		instance = this;
	}

	
	protected static SavedInfosManager instance = null;
	
	static public SavedInfosManager getInstance()
	{
		return instance;
	}
	
	/// <summary>
	/// Only a strictly higher score counts, so a score equal to the stored one returns false and
	/// writes nothing. With nothing stored the default is 0; for example, a stored 120 and a new
	/// 150 store 150 and return true.
	/// </summary>
	public bool saveClassicScore(int _score)
	{
		bool isRecord = false;
		if(_score > PlayerPrefs.GetInt("ModeClassic", 0))
		{
			PlayerPrefs.SetInt("ModeClassic", _score);
			PlayerPrefs.SetString("ModeClassicKey", SecurityManager.GetEncryptedScore(_score, "CLA"));
			PlayerPrefs.SetInt("WebSaveNeededClassic", 1); //Need to save to web server
			isRecord = true;
			// Flushes the new score, digest and flag to disk together.
			saveToFile();
		}
		
		return isRecord;
	}

	public int getClassicHighscore()
	{
		return PlayerPrefs.GetInt("ModeClassic", 0);
	}
	
	public bool saveArcadeScore(int _score)
	{
		bool isRecord = false;
		if(_score > PlayerPrefs.GetInt("ModeArcade", 0))
		{
			PlayerPrefs.SetInt("ModeArcade", _score);
			PlayerPrefs.SetString("ModeArcadeKey", SecurityManager.GetEncryptedScore(_score, "ARC"));
			PlayerPrefs.SetInt("WebSaveNeededArcade", 1);  //Need to save to web server
			isRecord = true;
			saveToFile();
		}
		
		return isRecord;
	}

	public int getArcadeHighscore()
	{
		return PlayerPrefs.GetInt("ModeArcade", 0);
	}

	
	
	protected void saveToFile()
	{
		PlayerPrefs.Save();
	}
	
	/// <summary>
	/// With _checkKey set, the digest is recomputed for _score and compared with the stored one. On
	/// a mismatch the stored score is reset to 0 with a digest that matches 0, and nothing is sent.
	/// Otherwise the flag stays at 1 until classicScoreSaved reports success.
	/// </summary>
	public void saveClassicToWeb(int _score, bool _checkKey = false)
	{
		if(_checkKey && !SecurityManager.GetEncryptedScore(_score, "CLA").Equals(PlayerPrefs.GetString("ModeClassicKey")))
		{
			Debug.Log("CHEATER = LOOSER");
			PlayerPrefs.SetInt("ModeClassic", 0);
			PlayerPrefs.SetString("ModeClassicKey", SecurityManager.GetEncryptedScore(0, "CLA"));			
		}
		else
		{
			ScoreloopManager.getInstance().sendClassicScore(_score, classicScoreSaved);
		}
	}
	
	protected void classicScoreSaved(bool _success)
	{
		if(_success)
		{
			PlayerPrefs.SetInt("WebSaveNeededClassic", 0);
		}
	}
	
	/// <summary>
	/// Same flow as saveClassicToWeb, using the "ARC" tag and the arcade keys.
	/// </summary>
	public void saveArcadeToWeb(int _score, bool _checkKey = false)
	{
		if(_checkKey && !SecurityManager.GetEncryptedScore(_score, "ARC").Equals(PlayerPrefs.GetString("ModeArcadeKey")))
		{
			Debug.Log("CHEATER = LOOSER");
			PlayerPrefs.SetInt("ModeArcade", 0);
			PlayerPrefs.SetString("ModeArcadeKey", SecurityManager.GetEncryptedScore(0, "ARC"));			
		}
		else
		{
			ScoreloopManager.getInstance().sendArcadeScore(_score, arcadeScoreSaved);
		}
	}
	
	protected void arcadeScoreSaved(bool _success)
	{
		if(_success)
		{
			PlayerPrefs.SetInt("WebSaveNeededArcade", 0);
		}
	}
	
	
	/// <summary>
	/// Uploads run before local adoption, so a flagged local 500 against a remote 300 is uploaded
	/// after its digest check. A local 200 against a remote 300 instead stores 300 with a new
	/// digest and clears the flag. PlayerPrefs reads without a default return 0 for a missing key.
	/// </summary>
	public void synchroLoginGREE(long _scoreArcadeWeb, long _scoreClassicWeb, System.Action _cb)
	{
		Debug.Log("SYNCHRO GREE");
		if(PlayerPrefs.GetInt("WebSaveNeededClassic") == 1 && PlayerPrefs.GetInt("ModeClassic") > _scoreClassicWeb)
		{
			Debug.Log("SAVE CLASSIC TO WEB");
			
			saveClassicToWeb(PlayerPrefs.GetInt("ModeClassic"), true);
		}
		
		if(PlayerPrefs.GetInt("WebSaveNeededArcade") == 1 && PlayerPrefs.GetInt("ModeArcade") > _scoreArcadeWeb)
		{
			Debug.Log("SAVE ARCADE TO WEB");
			saveArcadeToWeb(PlayerPrefs.GetInt("ModeArcade"), true);
		}
		
		
		//Update only if the GREE one is bigger
		if(PlayerPrefs.GetInt("ModeArcade") < _scoreArcadeWeb)
		{
			Debug.Log("SAVE ARCADE TO LOCAL");
			PlayerPrefs.SetInt("ModeArcade", (int)_scoreArcadeWeb);
			PlayerPrefs.SetString("ModeArcadeKey", SecurityManager.GetEncryptedScore((int)_scoreArcadeWeb, "ARC"));
			PlayerPrefs.SetInt("WebSaveNeededArcade", 0);		
			
			saveToFile ();
		}
		
		if(PlayerPrefs.GetInt("ModeClassic") < _scoreClassicWeb)
		{
			Debug.Log("SAVE CLASSIC TO LOCAL");
			PlayerPrefs.SetInt("ModeClassic", (int)_scoreClassicWeb);
			PlayerPrefs.SetString("ModeClassicKey", SecurityManager.GetEncryptedScore((int)_scoreClassicWeb, "CLA"));
			PlayerPrefs.SetInt("WebSaveNeededClassic", 0);		
			
			saveToFile ();
		}

		// Runs straight away, without waiting for the upload results that arrive later through the
		// saved callbacks.
		_cb ();
	}

	
	public string getPlayerPrefString(string _key)
	{
		return PlayerPrefs.GetString(_key);
	}
	
	/// <summary>
	/// Every write is flushed at once, unlike the score resets in the upload methods.
	/// </summary>
	public void setPlayerPrefString(string _key, string _value)
	{
		PlayerPrefs.SetString(_key, _value);
		saveToFile ();
	}
	
	public bool hasSetting(string _key)
	{
		return PlayerPrefs.HasKey(_key);
	}
}
