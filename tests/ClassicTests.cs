/*
 * Checks the classic mode's round flow, with its best score and pause popup, and the stick
 * anchor's edge maths.
 */
using UnityEngine;
using Xunit;

public class ClassicTests
{
	/// <summary>
	/// Set by the first test; OpenRound and the label helpers all read it.
	/// </summary>
	static GameObject classic;

	static string Text(string _label)
	{
		return classic.transform.Find(_label).GetComponent<UILabel>().text;
	}

	static float Alpha(string _label)
	{
		return classic.transform.Find(_label).GetComponent<UILabel>().alpha;
	}

	/// <summary>What the classic screen's FSM does from Home to a round in play.</summary>
	static void OpenRound()
	{
		classic.SendMessage("initGame");
		EngineLoop.RunFrames(3);
		classic.SendMessage("initController");
		classic.SendMessage("showCanon");
		EngineLoop.RunFrames(30);
		classic.SendMessage("play");
	}

	/// <summary>Fires until a marble dies in the pit, as the FSM's death event tells.</summary>
	static void PlayToDeath()
	{
		PlayMakerFSM fsm = classic.GetComponent<PlayMakerFSM>();
		// At most 30 throws of 250 frames each, so a round that never ends fails the assert
		// instead of hanging.
		for (int i = 0; i < 30 && !fsm.receivedEvents.Contains("death"); i++)
		{
			Play.Fire();
			EngineLoop.RunFrames(250);
		}
		Assert.Contains("death", fsm.receivedEvents);
	}

	[Fact]
	public void ARoundScoresEachBurstAndStoresANewBestThenALowerRoundShowsTheBest()
	{
		PlayerPrefs.DeleteAll();
		Play.Boot();
		classic = Boot.root.transform.Find("Classic").gameObject;
		classic.SetActive(true);
		OpenRound();
		// Fresh prefs make help the third Main event, so play is sent again after it.
		Assert.Equal("show_help", GameObject.Find("Main").GetComponent<PlayMakerFSM>().receivedEvents[2]);
		classic.SendMessage("play");
		Assert.Equal("SCORE 0", Text("scoreScreen"));
		PlayToDeath();
		int score = PlayerPrefs.GetInt("ModeClassic");
		Assert.True(score > 0);
		Assert.Equal("SCORE " + score, Text("scoreFinPartie"));
		Assert.Equal("SCORE " + score, Text("scoreScreen"));
		Assert.Equal(1f, Alpha("newHighScoreFinPartie"));
		// A new best also flags the score for saving online.
		Assert.Equal(1, PlayerPrefs.GetInt("WebSaveNeededClassic"));

		classic.SendMessage("restart");
		classic.SendMessage("destroyLevel");
		EngineLoop.RunFrame();
		OpenRound();
		Assert.Equal("SCORE 0", Text("scoreScreen"));
		// Paused, the popup shows the score of the round; the best stays as it was.
		PlayerPrefs.SetInt("ModeClassic", 1000);
		Play.Fire();
		EngineLoop.RunFrames(250);
		classic.SendMessage("openPause");
		// The pause label holds the bare number, and the screen label adds the "SCORE " prefix.
		Assert.Equal(Text("scoreScreen"), "SCORE " + Text("scorePause"));
		classic.SendMessage("resume");
		classic.SendMessage("play");
		// Cleared so PlayToDeath waits for this round's death, not the first one's.
		classic.GetComponent<PlayMakerFSM>().receivedEvents.Clear();
		PlayToDeath();
		Assert.Equal("HIGHSCORE 1000", Text("highScoreFinPartie"));
		Assert.Equal(0f, Alpha("newHighScoreFinPartie"));
	}

	[Fact]
	public void AStickOnTheRightLandsOnItsTargetsRightEdge()
	{
		EngineLoop.Reset();
		GameObject target = new GameObject("target");
		target.AddComponent<UILabel>();
		target.transform.localPosition = new Vector3(10, 0, 0);
		target.transform.localScale = new Vector3(100, 20, 1);
		UIUniversalStick stick = new GameObject("stick").AddComponent<UIUniversalStick>();
		stick.target = target.transform;
		stick.side = UIAnchor.Side.Right;
		stick.padding = new Vector2(5, 0);
		stick.reposition();
		// Target centre 10 and width 100 put its right edge at 60, and the 5 of padding gives 65.
		Assert.Equal(65f, stick.transform.localPosition.x, 3);
	}
}
