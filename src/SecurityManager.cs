/*
 * Builds signed requests to a remote game service. Each method joins some of its arguments with
 * the three key constants in its own fixed order and hashes the result with Md5Sum. It then passes
 * the values plus the hash as "k" to HTTPManager, either in a GET URL or as POST fields, and the
 * reply goes to _cb as text. Methods that take a dictionary add "t" (a timestamp) and "k" to the
 * caller's own dictionary, and they read fixed keys from it. GetEncryptedScore uses the same hash
 * to make the local score digests that SavedInfosManager stores and compares.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Security.Cryptography;
using System;

public class SecurityManager
{
	public const string KeyUtraSecure1 = "KEY_PART_1_PLACEHOLDER";
	public const string KeyUtraSecure2 = "KEY_PART_2_PLACEHOLDER";
	public const string KeyUtraSecure3 = "KEY_PART_3_PLACEHOLDER";


	static public void SetUserPublic(int _idUser, int _isPublic, System.Action<object> _cb)
	{		
		// Ints are concatenated through their ToString form. For example, user 7 and public 1 hash
		// "7" + key1 + "1" + key2 + key3, and the receiver must rebuild this same order to match.
		string checksum = Md5Sum(_idUser+KeyUtraSecure1+_isPublic+KeyUtraSecure2+KeyUtraSecure3);
		string url = "http://www.gameservice.example/bubbledozer/services/set_user_public.php?id="+_idUser+"&accept_challenges="+_isPublic+"&k="+checksum;

		HTTPManager.getInstance().doGet(url, HTTPManager.HTTPReturnType.TEXT, _cb);
	}
	
	static public void SetNotifsActive(int _idUser, int _isActive, System.Action<object> _cb)
	{		
		string checksum = Md5Sum(_idUser+KeyUtraSecure1+_isActive+KeyUtraSecure2+KeyUtraSecure3);
		string url = "http://www.gameservice.example/bubbledozer/services/set_notifs_active.php?id="+_idUser+"&accept_notifs="+_isActive+"&k="+checksum;
		
		HTTPManager.getInstance().doGet(url, HTTPManager.HTTPReturnType.TEXT, _cb);
	}

	static public void SetPushSettings(int _idUser, int _isAndroid, string _pushId, System.Action<object> _cb)
	{	
		// The escaping happens before hashing, so the checksum covers the exact text placed in the
		// URL.
		_pushId = WWW.EscapeURL(_pushId);
		string checksum = Md5Sum(_idUser+KeyUtraSecure1+_isAndroid+KeyUtraSecure2+_pushId+KeyUtraSecure3);
		string url = "http://www.gameservice.example/bubbledozer/services/set_push_settings.php?id="+_idUser+"&is_android="+_isAndroid+"&push_id="+_pushId+"&k="+checksum;
		
		HTTPManager.getInstance().doGet(url, HTTPManager.HTTPReturnType.TEXT, _cb);
	}

	static public void NewUser(string _identifier, string _nickname, int _isAndroid, string _pushId, string _imgUrl, System.Action<object> _cb)
	{
		// Each value goes into the URL escaped (the caller escapes the nickname), and the checksum covers it as sent.
		_identifier = WWW.EscapeURL(_identifier);
		_pushId = WWW.EscapeURL(_pushId);
		// The image URL is not part of the checksum and is appended after k.
		string checksum = Md5Sum(_identifier+KeyUtraSecure1+_isAndroid+_nickname+KeyUtraSecure2+_pushId+KeyUtraSecure3);
		string url = "http://www.gameservice.example/bubbledozer/services/new_user.php?identifier=" + _identifier + "&nickname=" + _nickname + "&is_android=" + _isAndroid + "&push_id=" + _pushId + "&k=" + checksum +"&imgUrl=" + WWW.EscapeURL (_imgUrl);

		HTTPManager.getInstance().doGet(url, HTTPManager.HTTPReturnType.TEXT, _cb);
	}

	static public void GetUserConfig(int _idUser, System.Action<object> _cb)
	{	
		// The key comes first here, unlike SetUserPublic. GetRandomUser and GetGameList hash the
		// same string for a given user id.
		string checksum = Md5Sum(KeyUtraSecure1+_idUser+KeyUtraSecure2+KeyUtraSecure3);
		string url = "http://www.gameservice.example/bubbledozer/services/get_user_config.php?id="+_idUser+"&k="+checksum;

		HTTPManager.getInstance().doGet(url, HTTPManager.HTTPReturnType.TEXT, _cb);
	}

	static public void GetRandomUser(int _idUser, System.Action<object> _cb)
	{
		// Same checksum as GetUserConfig, but the id and hash travel as POST fields rather than in
		// the URL.
		string checksum = Md5Sum(KeyUtraSecure1+_idUser+KeyUtraSecure2+KeyUtraSecure3);
		
		Dictionary<string, string> args = new Dictionary<string, string>();
		args.Add("id", _idUser.ToString());
		args.Add("k", checksum);
		
		HTTPManager.getInstance().doPost("http://www.gameservice.example/bubbledozer/services/get_random_user.php", args,  HTTPManager.HTTPReturnType.TEXT, _cb);
	}

	static public void Abandon(int _idUser, int _idGame, System.Action<object> _cb)
	{			
		string checksum = Md5Sum(KeyUtraSecure1+_idUser+KeyUtraSecure2+_idGame+KeyUtraSecure3);

		string url = "http://www.gameservice.example/bubbledozer/services/abandon.php?id_user="+_idUser+"&id_game="+_idGame+"&k="+checksum;
		
		HTTPManager.getInstance().doGet(url, HTTPManager.HTTPReturnType.TEXT, _cb);
	}

	static public void GetGameState(int _idUser, int _idGame, int _lastRound, System.Action<object> _cb)
	{
		// _lastRound is hashed after the third key, although it sits before k in the URL.
		string checksum = Md5Sum(KeyUtraSecure1+_idUser+KeyUtraSecure2+_idGame+KeyUtraSecure3+_lastRound);

		
		string url = "http://www.gameservice.example/bubbledozer/services/get_game_state.php?id_user="+_idUser+"&id_game="+_idGame+"&last_round="+ _lastRound+"&k="+checksum;
		
		HTTPManager.getInstance().doGet(url, HTTPManager.HTTPReturnType.TEXT, _cb);
	}

	static public void GetGameList(int _idUser, System.Action<object> _cb)
	{		
		string checksum = Md5Sum(KeyUtraSecure1+_idUser+KeyUtraSecure2+KeyUtraSecure3);
		string url = "http://www.gameservice.example/bubbledozer/services/get_game_list.php?id="+_idUser+"&k="+checksum;

		HTTPManager.getInstance().doGet(url, HTTPManager.HTTPReturnType.TEXT, _cb);
	}

	static public void DelRound(int _idUser, int _idGame, System.Action<object> _cb)
	{	
		Dictionary<string, string> args = new Dictionary<string, string>();
		// "t" is added first so the checksum can read it back from args, which makes each call's
		// hash depend on the clock.
		args.Add("t", GetT());
		
		string checksum = Md5Sum(args["t"]+KeyUtraSecure1+_idGame+KeyUtraSecure2+_idUser+KeyUtraSecure3);
		
		args.Add("id_user", _idUser.ToString());
		args.Add("id_game", _idGame.ToString());
		args.Add("k", checksum);
		
		HTTPManager.getInstance().doPost("http://www.gameservice.example/bubbledozer/services/del_round.php", args,  HTTPManager.HTTPReturnType.TEXT, _cb);
	}

	static public void DelGame(int _idUser, int _idGame, System.Action<object> _cb)
	{
		// The game id is hashed before the user id, the reverse of their order in the URL.
		string checksum = Md5Sum(KeyUtraSecure1 + _idGame + _idUser + KeyUtraSecure2 + KeyUtraSecure3);
		string url = "http://www.gameservice.example/bubbledozer/services/del_game.php?id_user="+_idUser+"&id_game="+_idGame+"&k="+checksum;
		HTTPManager.getInstance().doGet(url, HTTPManager.HTTPReturnType.TEXT, _cb);
	}

	/// <summary>
	/// _params must already hold playing, id_game, xml and sender_name, or a KeyNotFoundException
	/// is thrown. It must not already hold "t" or "k", because Dictionary.Add throws on a duplicate
	/// key. This means the same dictionary cannot be passed to a second call.
	/// </summary>
	static public void SetGameState(Dictionary<string, string> _params, System.Action<object> _cb)
	{
		_params.Add("t", GetT());

		string checksum = Md5Sum(_params["t"]+_params["playing"]+KeyUtraSecure1+_params["id_game"] + KeyUtraSecure2+ _params["xml"]+KeyUtraSecure3+_params["sender_name"]);
		_params.Add("k", checksum);
		
		HTTPManager.getInstance().doPost("http://www.gameservice.example/bubbledozer/services/set_game_state.php", _params,  HTTPManager.HTTPReturnType.TEXT, _cb);
	}

	static public void NewRound(Dictionary<string, string> _params, System.Action<object> _cb)
	{
		_params.Add("t", GetT());
		
		// Uses the same fields as SetGameState but in a different order, with sender_name first
		// and playing last.
		string checksum = Md5Sum(_params["t"]+_params["sender_name"]+KeyUtraSecure1+_params["id_game"]+KeyUtraSecure2+_params["xml"]+KeyUtraSecure3+_params["playing"]);
		_params.Add("k", checksum);
		
		HTTPManager.getInstance().doPost("http://www.gameservice.example/bubbledozer/services/new_round.php", _params,  HTTPManager.HTTPReturnType.TEXT, _cb);
	}

	static public void NewGame(Dictionary<string, string> _params, System.Action<object> _cb)
	{
		_params.Add("t", GetT());
		
		// Requires player1, isFriendGame, player2, isFaceToFace, namePlayer1, namePlayer2, xml,
		// playing and scene in _params.
		string checksum = Md5Sum(_params["t"]+_params["player1"]+_params["isFriendGame"]+_params["player2"]+KeyUtraSecure1+
		                         _params["isFaceToFace"]+_params["namePlayer1"]+_params["namePlayer2"]+KeyUtraSecure2+_params["xml"]+KeyUtraSecure3+_params["playing"]+_params["scene"]);
		_params.Add("k", checksum);
		
		HTTPManager.getInstance().doPost("http://www.gameservice.example/bubbledozer/services/new_game.php", _params,  HTTPManager.HTTPReturnType.TEXT, _cb);
	}

	static public void EndRoundNewRound(Dictionary<string, string> _params, System.Action<object> _cb)
	{
		_params.Add("t", GetT());
		
		// Requires score1, score2, player1, player2, my_user, sender_name, xml and playing. Note
		// that score2 is hashed before score1.
		string checksum = Md5Sum(_params["t"]+_params["score2"]+_params["player1"]+_params["player2"]+KeyUtraSecure1+
		                         _params["my_user"] + _params["sender_name"]+KeyUtraSecure2+_params["xml"]+KeyUtraSecure3+_params["score1"]+_params["playing"]);
		_params.Add("k", checksum);
		
		HTTPManager.getInstance().doPost("http://www.gameservice.example/bubbledozer/services/end_round_new_round.php", _params,  HTTPManager.HTTPReturnType.TEXT, _cb);
	}

	static public void EndRoundNewGame(Dictionary<string, string> _params, System.Action<object> _cb)
	{
		_params.Add("t", GetT());
		
		// Combines the fields of EndRoundNewRound and NewGame, except sender_name, and adds
		// isFaceToFace, names, isFriendGame and scene.
		string checksum = Md5Sum(_params["t"]+_params["score2"]+_params["player1"]+_params["player2"] + KeyUtraSecure1 +
		                         _params["isFaceToFace"] +_params["namePlayer1"]+_params["namePlayer2"] + _params["my_user"] +_params["isFriendGame"]+ KeyUtraSecure2 +
		                         _params["xml"]+KeyUtraSecure3+_params["score1"]+_params["playing"]+_params["scene"]);
		_params.Add("k", checksum);
		
		HTTPManager.getInstance().doPost("http://www.gameservice.example/bubbledozer/services/end_round_new_game.php", _params,  HTTPManager.HTTPReturnType.TEXT, _cb);
	}

	static public void EndRound(Dictionary<string, string> _params, System.Action<object> _cb)
	{
		_params.Add("t", GetT());
		
		// The same fields as EndRoundNewRound plus id_game, which is hashed right after key1.
		string checksum = Md5Sum(_params["t"]+_params["score2"]+_params["player1"]+_params["player2"]+KeyUtraSecure1+
		                         _params["id_game"]+ _params["my_user"] + _params["sender_name"]+KeyUtraSecure2+_params["xml"]+KeyUtraSecure3+_params["score1"]+_params["playing"]);
		_params.Add("k", checksum);
		
		HTTPManager.getInstance().doPost("http://www.gameservice.example/bubbledozer/services/end_round.php", _params,  HTTPManager.HTTPReturnType.TEXT, _cb);
	}

	static public void SendMessage(Dictionary<string, string> _params, System.Action<object> _cb)
	{		
		_params.Add("t", GetT());
		
		// Requires message_to, id_game and message_text. message_text is hashed as given, with no
		// escaping here.
		string checksum = Md5Sum(_params["t"]+_params["message_to"]+KeyUtraSecure1+_params["id_game"]+KeyUtraSecure2+_params["message_text"]+KeyUtraSecure3);
		_params.Add("k", checksum);
		
		HTTPManager.getInstance().doPost("http://www.gameservice.example/bubbledozer/services/send_message.php", _params,  HTTPManager.HTTPReturnType.TEXT, _cb);
	}

	
	/// <summary>
	/// Uses local time in the current culture's format, so the text varies with device settings.
	/// The receiver gets exactly this string, and it is hashed into k.
	/// </summary>
	static protected string GetT()
	{
		return System.DateTime.Now.ToString();
	}
	
	
	/// <summary>
	/// Deterministic, so a given score and mode always give the same digest. For example, 150 with
	/// "CLA" hashes key1 + "150" + key2 + "CLA" + key3, and the mode tag keeps the digests of the
	/// two modes apart.
	/// </summary>
	static public string GetEncryptedScore(int _score, string _mode)
	{
		return Md5Sum(KeyUtraSecure1+_score+KeyUtraSecure2+_mode+KeyUtraSecure3);
	}
	
	
	static protected string Md5Sum(string strToEncrypt)
	{
		System.Text.UTF8Encoding ue = new System.Text.UTF8Encoding();
		// The string is UTF-8 encoded, and MD5 turns it into 16 bytes.
		byte[] bytes = ue.GetBytes(strToEncrypt);
		
		MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
		byte[] hashBytes = md5.ComputeHash(bytes);
		
		// Convert the hash bytes to a string (base 16)
		string hashString = "";
		
		for (int i = 0; i < hashBytes.Length; i++)
		{
			// Convert.ToString(b, 16) gives lowercase hex with no leading zero, so 0x0A becomes
			// "a" and is padded to "0a". Sixteen bytes therefore give 32 characters.
			hashString += Convert.ToString(hashBytes[i], 16).PadLeft(2, '0');
		}
		
		return hashString.PadLeft(32, '0');
	}
	
	

}
