using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>The two-player screen against the game server stand-in, started for each test on a free port. One
/// process plays both sides in turn: each side is a new start of the game with its own identity, as the FSM
/// steps of the README's sessions drive it. Alice (18) plays from the top of the field, Bob (17) from the bottom.</summary>
public class MultiTests : IDisposable
{
	readonly Process server;
	readonly List<string> requests = new List<string>();
	readonly TextWriter console = Console.Out;
	readonly StringWriter log = new StringWriter();
	static GameObject multi;

	public MultiTests()
	{
		TcpListener free = new TcpListener(IPAddress.Loopback, 0);
		free.Start();
		int port = ((IPEndPoint)free.LocalEndpoint).Port;
		free.Stop();
		ManualResetEventSlim ready = new ManualResetEventSlim();
		server = new Process { StartInfo = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "GameServer.dll") + "\" --port " + port) { RedirectStandardOutput = true } };
		server.OutputDataReceived += (_, line) => { lock (requests) requests.Add(line.Data); ready.Set(); };
		server.Start();
		server.BeginOutputReadLine();
		Assert.True(ready.Wait(20000));
		Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + port);
		Console.SetOut(log);
	}

	public void Dispose()
	{
		Console.SetOut(console);
		server.Kill();
		server.WaitForExit();
		Environment.SetEnvironmentVariable("http_proxy", null);
		Environment.SetEnvironmentVariable("PLAYER_IDENTITY", null);
		Environment.SetEnvironmentVariable("PLAYER_NAME", null);
		Environment.SetEnvironmentVariable("PLAYER_FRIENDS", null);
	}

	/// <summary>A new start of the game, signed in as _name (none: no account on the device), on the Multi screen.</summary>
	static void SignIn(string _name, string _friends = null)
	{
		Environment.SetEnvironmentVariable("PLAYER_IDENTITY", _name == null ? null : _name.ToLowerInvariant());
		Environment.SetEnvironmentVariable("PLAYER_NAME", _name);
		Environment.SetEnvironmentVariable("PLAYER_FRIENDS", _friends);
		typeof(UserTextureHolder).GetField("instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
		PlayerPrefs.DeleteAll();
		PlayerPrefs.SetString("Multi", "1");
		Play.Boot();
		EngineLoop.RunFrames(4);
		multi = Screen("Multi");
		multi.SetActive(true);
	}

	static GameObject Screen(string _path)
	{
		return Boot.root.transform.Find(_path).gameObject;
	}

	static List<string> Events(string _path = "Multi")
	{
		return Screen(_path).GetComponent<PlayMakerFSM>().receivedEvents;
	}

	static string Text(string _path)
	{
		return Screen(_path).GetComponent<UILabel>().text;
	}

	static T Field<T>(string _name)
	{
		return Play.Field<T>(multi.GetComponent<MultiUICtrl>(), _name);
	}

	/// <summary>The last request that starts with _start, as the server prints it (its line can come a moment
	/// after the answer).</summary>
	string Request(string _start)
	{
		for (int i = 0; i < 500; i++, Thread.Sleep(10))
			lock (requests)
				if (requests.Exists(r => r != null && r.StartsWith(_start)))
					return requests.FindLast(r => r != null && r.StartsWith(_start));
		return "none: " + _start;
	}

	void NoErrors()
	{
		Assert.DoesNotContain("ERROR", log.ToString());
		Assert.DoesNotContain("Alerte", log.ToString());
	}

	static void OpenList()
	{
		multi.SendMessage("getGameListe");
		EngineLoop.RunFrames(3);
	}

	/// <summary>The level loaded and the game built, up to play; a pending replay is then played.</summary>
	static void LoadAndPlay()
	{
		multi.SendMessage("loadLevel");
		EngineLoop.RunFrame();
		multi.SendMessage("initController");
		EngineLoop.RunFrames(2);
		multi.SendMessage("showCanon");
		EngineLoop.RunFrames(30);
		PlayOn();
	}

	static void PlayOn()
	{
		Events().Clear();
		multi.SendMessage("play");
		if (Events().Contains("play_replay"))
		{
			multi.SendMessage("playReplay");
			EngineLoop.RunFrames(300);
		}
	}

	/// <summary>Fires after _wait frames of the canon's swing and runs the throw to its end.</summary>
	static void Throw(int _wait)
	{
		EngineLoop.RunFrames(_wait);
		Play.Fire();
		EngineLoop.RunFrames(250);
	}

	[Fact]
	public void SignInGetsAServerIdKeepsTheSettingsThereAndWithoutAnIdentityIsRefusedAfterTheSignInPopup()
	{
		SignIn("Bob");
		Assert.True(ScoreloopManager.getInstance().isConnected());
		Assert.Equal("17", ScoreloopManager.getInstance().getPlayerId());
		GameObject config = Screen("PopupConfig");
		config.SetActive(true);
		config.SendMessage("getConfig");
		EngineLoop.RunFrames(2);
		Screen("PopupConfig/checkboxPublic").SendMessage("OnClick");
		Screen("PopupConfig/checkboxMusic").SendMessage("OnClick");
		EngineLoop.RunFrames(2);
		Assert.Equal("0", PlayerPrefs.GetString("music"));
		Assert.False(Play.Field<bool>(SoundsManager.instance, "__musicEnable"));
		Assert.StartsWith("GET set_user_public id=17 accept_challenges=0", Request("GET set_user_public"));

		SignIn("Alice");
		Assert.Equal("18", ScoreloopManager.getInstance().getPlayerId());
		multi.SendMessage("getGameVersion");
		EngineLoop.RunFrames(2);
		OpenList();
		Assert.Equal(new[] { "next", "new_game" }, Events());
		// Bob keeps his profile private, so the one public player left is Panda.
		multi.SendMessage("getOpponentPublic");
		EngineLoop.RunFrames(2);
		Assert.Equal("Panda", Field<string>("__opponentName"));

		SignIn(null);
		Assert.False(ScoreloopManager.getInstance().isConnected());
		OpenList();
		Assert.Equal(new[] { "open_gree", "quit" }, Events());
		NoErrors();
	}

	[Fact]
	public void TheFirstThrowCreatesTheGameThatTheOpponentsListShowsAsHisTurn()
	{
		SignIn("Bob");
		SignIn("Alice");
		OpenList();
		multi.SendMessage("getOpponentPublic");
		EngineLoop.RunFrames(2);
		multi.SendMessage("setLevelId", "3");
		LoadAndPlay();
		Throw(55);
		Assert.StartsWith("POST new_game player1=17 player2=18 namePlayer1=Bob namePlayer2=Alice playing=17 scene=3 isFaceToFace=1 isFriendGame=0", Request("POST new_game"));
		Assert.Equal(1, Field<GameControllerMulti>("__castedController").getGameId());
		Assert.Equal("back", Events()[Events().Count - 1]);
		// A first throw that dies creates the game with the round lost.
		multi.SendMessage("destroyLevel");
		EngineLoop.RunFrame();
		multi.SendMessage("getOpponentPublic");
		EngineLoop.RunFrames(2);
		multi.SendMessage("setLevelId", "3");
		LoadAndPlay();
		Throw(0);
		Assert.StartsWith("POST end_round_new_game id_game=0 player1=16 player2=18", Request("POST end_round_new_game"));
		Assert.Contains("round_end", Events());

		SignIn("Bob");
		OpenList();
		Transform row = Screen("Multi/games/gameList").transform.GetChild(0);
		Assert.Equal("Alice", row.Find("User").GetComponent<UILabel>().text);
		Assert.Equal("0 - 0, your turn", row.Find("Score").GetComponent<UILabel>().text);
		Assert.Equal("alice", row.Find("Photo").GetComponent<UITexture>().mainTexture.name);
		Assert.NotNull(row.Find("Play"));
		EngineLoop.RunFrames(750);
		multi.SendMessage("refresh");
		Assert.Equal("refresh", Events()[Events().Count - 1]);
		NoErrors();
	}
}
