// Stand-in for the game's Android Java layer (sign-in service, leaderboards, friends, ads, notifications):
// it takes each AndroidJavaClass call, prints it, and answers the way the Java plug-in does, through a
// message to a game object on a later frame. The account comes from the settings PLAYER_IDENTITY
// (none: sign-in is refused), PLAYER_NAME, PLAYER_WEB_SCORES ("classic,arcade") and PLAYER_FRIENDS
// ("name:identifier;...").
using System;
using System.Collections.Generic;
using UnityEngine;

public class JavaSide : MonoBehaviour
{
	const string Sep = "/:@:/";
	static readonly List<(int frame, string target, string method, string arg)> answers = new List<(int, string, string, string)>();
	static int[] webScores;

	void Awake()
	{
		answers.Clear();
		webScores = Array.ConvertAll((Environment.GetEnvironmentVariable("PLAYER_WEB_SCORES") ?? "0,0").Split(','), int.Parse);
		AndroidJavaClass.javaSide = Call;
	}

	static string Identity()
	{
		string identity = Environment.GetEnvironmentVariable("PLAYER_IDENTITY");
		return string.IsNullOrEmpty(identity) ? null : identity;
	}

	static void Answer(string _method, string _arg, int _delay = 1)
	{
		answers.Add((EngineLoop.frameCount + _delay, "ScoreloopManager", _method, _arg));
	}

	static void Call(string _class, string _method, object[] _args)
	{
		Debug.Log("[java] " + _method + "(" + string.Join(", ", _args) + ")");
		string identity = Identity();
		switch (_method)
		{
		case "CheckConnection":
		case "Connect":
			if (identity == null)
			{
				Answer("refusConnectionBack", "no account");
				break;
			}
			Answer("checkConnectionBack", "true");
			string name = Environment.GetEnvironmentVariable("PLAYER_NAME") ?? identity;
			Answer("loginBack", identity + Sep + name + Sep + "http://avatars.local/" + identity + ".png" + Sep + webScores[0] + Sep + webScores[1]);
			// The device's push registration comes back a second later.
			Answer("OnNotifsRegistered", "push-" + identity, 50);
			break;
		case "SubmitClassicScore":
		case "SubmitArcadeScore":
			int mode = _method == "SubmitClassicScore" ? 0 : 1;
			webScores[mode] = Math.Max(webScores[mode], (int)_args[0]);
			Answer(mode == 0 ? "submitClassicScoreBack" : "submitArcadeScoreBack", "ok");
			break;
		case "LoadBuddies":
			List<string> buddies = new List<string>();
			foreach (string friend in (Environment.GetEnvironmentVariable("PLAYER_FRIENDS") ?? "").Split(';', StringSplitOptions.RemoveEmptyEntries))
			{
				string[] parts = friend.Split(':');
				buddies.Add(parts[0] + Sep + "http://avatars.local/" + parts[1] + ".png" + Sep + parts[1]);
			}
			Answer("buddiesBack", string.Join("::@::", buddies));
			break;
		case "AddFriend":
			Answer("successAddFriend", _args[0].ToString());
			break;
		case "open":
			Debug.Log("[ad] interstitial opened");
			break;
		default:
			if (_method.StartsWith("Open"))
				Debug.Log("[native] " + _method.Substring(4) + " screen opened");
			break;
		}
	}

	void Update()
	{
		foreach (var answer in answers.FindAll(a => a.frame <= EngineLoop.frameCount))
		{
			answers.Remove(answer);
			GameObject go = GameObject.Find(answer.target);
			if (go != null)
				go.SendMessage(answer.method, answer.arg);
		}
	}
}
