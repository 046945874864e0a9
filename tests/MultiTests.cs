using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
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
		// Alice's device writes decimals with a comma.
		CultureInfo.CurrentCulture = new CultureInfo(_name == "Alice" ? "fr-FR" : "");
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

	static void OpenRow(string _row)
	{
		OpenList();
		multi.SendMessage("gameClicked", _row);
		LoadAndPlay();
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

	/// <summary>Alice starts a game against her friend Bob on level 3, throws and leaves him a message.</summary>
	static void AliceStarts()
	{
		SignIn("Bob");
		SignIn("Alice", "Bob:bob");
		OpenList();
		multi.SendMessage("getFriendsList");
		EngineLoop.RunFrames(2);
		Screen("Multi/friends/friendsList/Bob").SendMessage("OnClick");
		EngineLoop.RunFrames(2);
		multi.SendMessage("setLevelId", "3");
		LoadAndPlay();
		Throw(55);
		Screen("PopupEndOfTurn").SetActive(true);
		Screen("PopupEndOfTurn/messageInput").SendMessage("OnInput", "your turn");
		Screen("PopupEndOfTurn").SendMessage("sendMessage");
		EngineLoop.RunFrames(2);
	}

	/// <summary>Bob opens the game, sees Alice's throw replayed, and throws.</summary>
	static void BobAnswers()
	{
		SignIn("Bob");
		OpenRow("1_18_3_alice");
		Throw(0);
	}

	/// <summary>Alice sees Bob's throw, throws into her pit (round to Bob), then starts the next round. The
	/// popups are shown as the FSM shows them, at the event, before their content is set.</summary>
	static void AliceLosesARound()
	{
		SignIn("Alice", "Bob:bob");
		Screen("PopupEndOfRound").SetActive(true);
		OpenRow("1_17_3_bob");
		Throw(10);
		Screen("PopupEndOfRound/messageInput").SendMessage("OnInput", "well played");
		Screen("PopupEndOfRound").SendMessage("sendMessage");
		EngineLoop.RunFrames(2);
		Assert.False(Field<GameObject>("loading").activeSelf);
		PlayOn();
		Throw(55);
	}

	/// <summary>Bob sees Alice's fatal throw replayed (his round), then the next round's first throw, and throws.</summary>
	static void BobWinsTheRound()
	{
		SignIn("Bob");
		Screen("PopupEndOfRound").SetActive(true);
		OpenRow("1_18_3_alice");
		multi.SendMessage("loadNextRound");
		PlayOn();
		Throw(0);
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
		config.SendMessage("openAccount");
		Assert.True(Screen("Main/loading").activeSelf);
		GameObject.Find("ScoreloopManager").SendMessage("hideLoading");
		EngineLoop.RunFrames(60);
		Assert.False(Screen("Main/loading").activeSelf);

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
		// A name with a space (the identity follows it), then an account without a picture.
		SignIn("Ann Lee");
		Assert.Equal("19", ScoreloopManager.getInstance().getPlayerId());
		GameObject.Find("ScoreloopManager").SendMessage("loginBack", "carl/:@:/Carl/:@:/" + "/:@:/0/:@:/0");
		EngineLoop.RunFrames(2);
		Assert.Equal("20", ScoreloopManager.getInstance().getPlayerId());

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
		// A new game has no game XML to rebuild from (its alert line is left out of the log).
		Console.SetOut(TextWriter.Null);
		Field<GameControllerMulti>("__castedController").alerteGenerale();
		Console.SetOut(log);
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
		// Alice gives the game up meanwhile: Bob's list is older, the game he opens is deleted.
		SecurityManager.Abandon(18, 1, null);
		multi.SendMessage("gameClicked", "1_18_3_alice");
		multi.SendMessage("loadLevel");
		EngineLoop.RunFrame();
		multi.SendMessage("initController");
		EngineLoop.RunFrames(2);
		Assert.StartsWith("GET del_game id_user=17 id_game=1 [game deleted]", Request("GET del_game"));
		Assert.Equal("back", Events()[Events().Count - 1]);
		Assert.False(Field<GameObject>("loading").activeSelf);
		OpenList();
		Assert.Equal(0, Screen("Multi/games/gameList").transform.childCount);
		NoErrors();
	}

	[Fact]
	public void EachSideReplaysTheOthersThrowThenPlaysAndTheTurnPasses()
	{
		AliceStarts();
		Assert.Equal("turn_end", Events()[Events().Count - 1]);
		Assert.StartsWith("POST send_message id_game=1 message_to=17 message_text=your turn", Request("POST send_message"));

		SignIn("Bob");
		OpenList();
		Assert.Equal("0 - 0, your turn", Screen("Multi/games/gameList").transform.GetChild(0).Find("Score").GetComponent<UILabel>().text);
		multi.SendMessage("gameClicked", "1_18_3_alice");
		LoadAndPlay();
		// Alice's canon turned to her angle, her throw gave the board that she saved, the message shows.
		Assert.Equal(new[] { "play_replay", "back", "show_message" }, Events());
		Assert.Equal(44.8f, GameObject.Find("Terrain/Canons/P2/PtCanon/Canon").transform.localEulerAngles.y, 1);
		Assert.Equal(11.2f, GameObject.Find("/Bille_1").transform.position.x, 1);
		Assert.Equal("your turn", Text("PopupShowMessage/messageLabel"));
		Assert.Equal("BOB - 0\nALICE - 0", Text("Multi/gameScore"));
		Assert.Equal("BOB's turn", Text("Multi/playerTurn"));
		Throw(0);
		Assert.StartsWith("POST set_game_state id_game=1 sender_name=Bob", Request("POST set_game_state"));
		Assert.EndsWith("playing=18 -> <answer result=\"0\"/>", Request("POST set_game_state"));
		Assert.Equal("turn_end", Events()[Events().Count - 1]);
		// Both canons slide out together; the game's FSM goes on once.
		List<string> game = Screen("Multi/gameFSM").GetComponent<PlayMakerFSM>().receivedEvents;
		game.Clear();
		multi.SendMessage("hideCanon");
		EngineLoop.RunFrames(40);
		Assert.Equal(new[] { "next" }, game);

		SignIn("Alice", "Bob:bob");
		OpenList();
		Transform row = Screen("Multi/games/gameList").transform.GetChild(0);
		Assert.Equal("0 - 0, your turn", row.Find("Score").GetComponent<UILabel>().text);
		NoErrors();
	}

	[Fact]
	public void ADeathLosesTheRoundWhichTheOtherWinsOnReplayThenTheLoserStartsTheNext()
	{
		AliceStarts();
		BobAnswers();
		AliceLosesARound();
		Assert.StartsWith("POST end_round id_game=1 player1=17 player2=18", Request("POST end_round "));
		Assert.Contains("score1=1 score2=0 my_user=18 sender_name=Alice playing=18", Request("POST end_round "));
		Assert.Equal("Round lost!", Text("PopupEndOfRound/title"));
		Assert.Equal("BOB - 1\n[78ce24]ALICE - 0", Text("PopupEndOfRound/score"));
		Assert.StartsWith("POST new_round id_game=1 playing=17 sender_name=Alice", Request("POST new_round"));

		SignIn("Bob");
		Screen("PopupEndOfRound").SetActive(true);
		OpenList();
		Assert.Equal("0 - 0, your turn", Screen("Multi/games/gameList").transform.GetChild(0).Find("Score").GetComponent<UILabel>().text);
		multi.SendMessage("gameClicked", "1_18_3_alice");
		LoadAndPlay();
		Assert.StartsWith("POST del_round id_user=17 id_game=1", Request("POST del_round"));
		Assert.Equal("Round won!", Text("PopupEndOfRound/title"));
		Assert.Equal("[78ce24]BOB - 1[2d94ce]\nALICE - 0", Text("PopupEndOfRound/score"));
		Assert.Equal("well played", Text("PopupEndOfRound/messageLabel"));
		// The won round hides the message input; a round lost later shows it again.
		Screen("PopupEndOfRound").SendMessage("updateContent");
		Screen("PopupEndOfRound").GetComponent<PopupEndOfRoundUICtrl>().setContent(false, "", "Alice");
		Screen("PopupEndOfRound").SendMessage("updateContent");
		Assert.True(Screen("PopupEndOfRound/messageInput").activeSelf);
		multi.SendMessage("loadNextRound");
		PlayOn();
		Assert.Equal(new[] { "play_replay", "back" }, Events());
		Assert.Equal("BOB - 1\nALICE - 0", Text("Multi/gameScore"));
		NoErrors();
	}

	[Fact]
	public void TheFirstToThreeWinsThePopupsEndItTheHistoryCountsItAndTheRematchIsDuckedAndDeleted()
	{
		AliceStarts();
		BobAnswers();
		AliceLosesARound();
		BobWinsTheRound();

		SignIn("Alice", "Bob:bob");
		Screen("PopupEndOfGame").SetActive(true);
		OpenRow("1_17_3_bob");
		Throw(0);
		PlayOn();
		Throw(0);
		Assert.Contains("score1=3 score2=0 my_user=18 sender_name=Alice playing=-1", Request("POST end_round_new_round"));
		Assert.Equal("game_end", Events()[Events().Count - 1]);
		Assert.Equal("You lost!", Text("PopupEndOfGame/title"));
		Assert.Equal("BOB - 3\n[78ce24]ALICE - 0", Text("PopupEndOfGame/score"));
		Assert.Equal("Rematch", Text("PopupEndOfGame/rematchButtonLabel"));
		Screen("PopupEndOfGame/rematchsendMessage").SendMessage("OnClick");
		multi.SendMessage("processRematch");
		Assert.Equal("new_game", Events()[Events().Count - 1]);
		multi.SendMessage("destroyLevel");
		EngineLoop.RunFrame();
		multi.SendMessage("setLevelId", "3");
		LoadAndPlay();
		Throw(55);
		Assert.StartsWith("POST new_game player1=17 player2=18", Request("POST new_game"));
		OpenList();
		Assert.Equal(1, Screen("Multi/games/gameList").transform.childCount);

		SignIn("Bob");
		Screen("PopupEndOfGame").SetActive(true);
		Screen("PopupEndOfRound").SetActive(true);
		OpenList();
		Assert.Equal(1, Screen("Multi/games/gameList").transform.childCount);
		Assert.Equal("0 - 1, your turn", Screen("Multi/games/gameList").transform.GetChild(0).Find("Score").GetComponent<UILabel>().text);
		multi.SendMessage("gameClicked", "1_18_3_alice");
		LoadAndPlay();
		Assert.Equal("Round won!", Text("PopupEndOfRound/title"));
		multi.SendMessage("loadNextRound");
		PlayOn();
		Assert.Contains("winner=\"1\"", Request("GET del_game id_user=17"));
		Assert.Equal("You won!", Text("PopupEndOfGame/title"));
		Assert.Equal("[78ce24]BOB - 3[2d94ce]\nALICE - 0", Text("PopupEndOfGame/score"));
		Assert.Equal("Alice wants a rematch!", Text("PopupEndOfGame/rematchProposition"));
		Screen("PopupEndOfGame").SendMessage("addOpponentFriend");
		EngineLoop.RunFrames(2);
		Assert.Equal("Friend added!", Text("PopupEndOfGame/addFriendLabel"));
		Screen("PopupEndOfGame/quitsendMessage").SendMessage("OnClick");
		multi.SendMessage("duck");
		EngineLoop.RunFrame();
		Assert.StartsWith("GET abandon id_user=17 id_game=2", Request("GET abandon"));
		GameObject history = Screen("PopupMultiLeadboard");
		history.SetActive(true);
		for (int i = 0; i < 2; i++)
		{
			history.SendMessage("historyHasChanged");
			history.SendMessage("getHistory");
			EngineLoop.RunFrames(2);
		}
		Assert.Equal(1, Screen("PopupMultiLeadboard/table").transform.childCount);
		Assert.Equal("1", Text("PopupMultiLeadboard/table/18/Victory"));
		Assert.Equal("0", Text("PopupMultiLeadboard/table/18/Defeat"));

		SignIn("Alice", "Bob:bob");
		OpenList();
		Transform row = Screen("Multi/games/gameList").transform.GetChild(0);
		Assert.Equal("Bob gave up", row.Find("Score").GetComponent<UILabel>().text);
		multi.SendMessage("gameClicked", "2_17_3_bob");
		EngineLoop.RunFrame();
		Assert.StartsWith("GET del_game id_user=18 id_game=2 [game deleted]", Request("GET del_game id_user=18"));
		Assert.Equal(0, Screen("Multi/games/gameList").transform.childCount);
		NoErrors();
	}
}
