/*
 * Drives the arcade screen through the same messages its PlayMaker FSM would send, then checks
 * labels, notices, stored prefs and FSM events against scores traced by hand. Every test starts
 * with Open, which wipes PlayerPrefs, reboots the game and leaves level 1 in play. The helpers
 * then read the screen that Open stored in the static arcade field. Burst removes marbles straight
 * through the engine, so the scoring rules can be checked without aiming, while FireAt aims the
 * swinging canon for tests that need a real throw.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class ArcadeTests
{
	/// <summary>
	/// Set by Open and shared by every helper, so a helper called before Open has no screen to
	/// read.
	/// </summary>
	static GameObject arcade;

	static ArcadeGameUICtrl Screen()
	{
		return arcade.GetComponent<ArcadeGameUICtrl>();
	}

	static GameControllerArcade Controller()
	{
		// Reads the screen's private controller field by name, so renaming that field breaks these
		// tests at run time rather than at compile time.
		return Play.Field<GameControllerArcade>(Screen(), "__castedController");
	}

	static List<string> Events()
	{
		// This is the FSM's live list, not a copy: clearing it in a test makes later Contains
		// checks see only the events sent after the clear.
		return arcade.GetComponent<PlayMakerFSM>().receivedEvents;
	}

	static string Text(string _path)
	{
		return arcade.transform.Find(_path).GetComponent<UILabel>().text;
	}

	static Color Colour(string _path)
	{
		return arcade.transform.Find(_path).GetComponent<UISprite>().color;
	}

	/// <summary>The texts of the notices on screen.</summary>
	static List<string> Notices()
	{
		List<string> texts = new List<string>();
		// Notices are spawned as copies under the screen, and Unity adds "(Clone)" to a copied
		// object's name; that suffix is how they are told apart from the screen's fixed children.
		foreach (Transform child in arcade.transform)
			if (child.name.EndsWith("(Clone)"))
				texts.Add(child.GetComponentInChildren<UILabel>().text);
		return texts;
	}

	/// <summary>What the arcade screen's FSM does from Home to level 1 in play (help already seen);
	/// marbles given replace the level's own before the controller reads them.</summary>
	static void Open(params (string name, float x, float z, float diametre)[] _marbles)
	{
		PlayerPrefs.DeleteAll();
		PlayerPrefs.SetString("Arcade", "1");
		Play.Boot();
		arcade = Boot.root.transform.Find("Arcade").gameObject;
		arcade.SetActive(true);
		arcade.SendMessage("loadManager");
		// Two frames let the level manager load before any marbles are swapped in; initController
		// must come after the swap, or the controller reads the level's own marbles.
		EngineLoop.RunFrames(2);
		if (_marbles.Length > 0)
			Play.Marbles(_marbles);
		arcade.SendMessage("initController");
		arcade.SendMessage("resetBubbles");
		arcade.SendMessage("showCanon");
		EngineLoop.RunFrames(30);
		arcade.SendMessage("play");
	}

	/// <summary>Taps when the swinging canon points at the angle, as a player would.</summary>
	static void FireAt(float _angle)
	{
		// No frame cap: the angle must lie within the canon's swing, which reaches about ±75°, or
		// this loop never ends.
		while (Mathf.Abs(GameEngine.GetInstance().getCanonRot() - _angle) > 1.5f)
			EngineLoop.RunFrame();
		Play.Fire();
	}

	static void Burst(string _marble)
	{
		GameEngine.GetInstance().decrBille(GameEngine.GetInstance().getBilles()[_marble]);
	}

	[Fact]
	public void ThreeMarblesInAThrowEarnABombAndTheLevelEndsOnceTheNoticesAreGoneThenLevelTwoLoads()
	{
		Open();
		Assert.Equal("Level 1 / 10", Text("titleLabel"));
		Assert.Equal("0/3", Text("progressionValueLabelIn"));
		// Three marbles in one throw: +1 for the first and +6 for each further one (see the
		// notices below), so 1 + 6 + 6 = 13.
		Burst("Bille_classic3_1_1");
		Burst("Bille_classic3_2_1");
		Burst("Bille_classic3_3_1");
		Assert.Equal("SCORE 13", Text("scoreScreen"));
		Assert.Equal("3/3", Text("progressionValueLabelIn"));
		Assert.Equal("x1", Text("nbBombes"));
		Assert.Equal(new[] { "+1", "Combo!\n+6", "Combo!\n+6", "Bulldozer!", "+1 bomb" }, Notices().ToArray());

		// The level's timer ends it after 0.55 s, but the notices hold the end back until they are gone.
		EngineLoop.RunFrames(30);
		// At 30 frames the notices are still on screen, so the level must not have ended yet.
		Assert.DoesNotContain("next_level", Events());
		EngineLoop.RunFrames(25);
		Assert.Empty(Notices());
		Assert.Contains("next_level", Events());
		Assert.Equal("Level 1 complete!", Text("levelcomplete"));
		Assert.Equal("Level 2 / 10", Text("titleLabel"));

		// These messages are the FSM's steps between levels; the score of 13 and the one bomb
		// carry over, while the progress resets to 0/3.
		arcade.SendMessage("destroyLevel");
		EngineLoop.RunFrame();
		arcade.SendMessage("loadNextLevel");
		EngineLoop.RunFrames(2);
		arcade.SendMessage("initController");
		arcade.SendMessage("resetBubbles");
		Assert.Equal("arcade_level_2", Play.Field<string>(Screen(), "__currentLevelName"));
		Assert.Equal("0/3", Text("progressionValueLabelIn"));
		Assert.Equal("Level 2", Text("progressionLevelLabel"));
		Assert.Equal("SCORE 13", Text("scoreScreen"));
		Assert.Equal("x1", Text("nbBombes"));
		Assert.Equal(5, GameEngine.GetInstance().getBilles().Count);
	}

	[Fact]
	public void EachLostLifeTakesAHeartTheLastBlinksAndTheFourthEndsTheRunWithOneDeathAndTheScoreStored()
	{
		// Replaces the level's marbles with two of given position and diameter; the one at z 46 is
		// far enough up for the 11° shot to bounce off it without reaching the pit.
		Open(("Bille_classic5_1_9", -6, 16, 8), ("Bille_classic5_3_9", 8, 46, 6));
		// Three points are the score that the fourth lost life must store as the new best.
		Controller().addScorePoints(3);
		GameObject canon = GameObject.Find("Terrain/Canons/P1");
		// Three lives are lost in this loop, and the fourth throw below ends the run; lives go 2,
		// 1, 0, so the last heart blinks only when life is 2.
		for (int life = 0; life < 3; life++)
		{
			if (life == 1)
			{
				// A shot that bounces down off a marble far up the field stops short of the pit.
				FireAt(11);
				EngineLoop.RunFrames(200);
				Assert.DoesNotContain("loose_life", Events());
				Assert.Equal(2, Controller().getNbVies());
			}
			FireAt(-27);
			// Bounded wait, so a throw that never reaches the pit fails the Contains check instead
			// of hanging.
			for (int i = 0; i < 60 && !Events().Contains("loose_life"); i++)
				EngineLoop.RunFrame();
			Assert.Contains("loose_life", Events());
			Assert.False(canon.activeSelf);
			// Cleared so the next throw's check cannot pass on this throw's event.
			Events().Clear();
			arcade.SendMessage("blinkCanon");
			arcade.SendMessage("removeHeart");
			EngineLoop.RunFrames(25);
			Assert.Equal(Vector3.zero, arcade.transform.Find("lifes_" + (life + 1)).localScale);
			Assert.Equal(life == 2, arcade.transform.Find("lastLife").gameObject.activeSelf);
			arcade.SendMessage("stopBlinkCanon");
			Assert.True(canon.activeSelf);
			Assert.Equal(2 - life, Controller().getNbVies());
		}

		FireAt(-27);
		for (int i = 0; i < 60 && !Events().Contains("death"); i++)
			EngineLoop.RunFrame();
		// Events other than "next" are filtered out, so "death" must be the single remaining
		// event, sent once.
		Assert.Equal(new[] { "death" }, Events().FindAll(e => e != "next").ToArray());
		Assert.Equal("SCORE 3", Text("scoreFinPartie"));
		Assert.Equal(1f, arcade.transform.Find("newHighScoreFinPartie").GetComponent<UILabel>().alpha);
		Assert.Equal(3, PlayerPrefs.GetInt("ModeArcade"));
		// The stored score goes with a key built from that score and the mode tag, so both prefs
		// must agree.
		Assert.Equal(SecurityManager.GetEncryptedScore(3, "ARC"), PlayerPrefs.GetString("ModeArcadeKey"));
		EngineLoop.RunFrames(30);
		Assert.False(arcade.transform.Find("lastLife").gameObject.activeSelf);
	}

	[Fact]
	public void EachBonusGotScoresOneTheThirdSevenMoreWithItsNoticeAndABonusMissedScoresNothing()
	{
		Open();
		Burst("Bille_classic3_1_1");
		Burst("Bille_classic3_2_1");
		Assert.Equal("SCORE 7", Text("scoreScreen"));
		string[] names = { "Bonus_1_0", "Bonus_1_1", "Bonus_2_2" };
		// Waits until all three named bonuses exist, at most 250 frames.
		for (int i = 0; i < 250 && System.Array.Exists(names, n => GameObject.Find("/" + n) == null); i++)
			EngineLoop.RunFrame();
		// Sending OnTriggerEnter directly collects a bonus without a shot touching it. Score 7 + 1
		// = 8, and the slots fill from bonus_3 down.
		GameObject.Find("/Bonus_1_0").SendMessage("OnTriggerEnter", (object)null);
		Assert.Equal("SCORE 8", Text("scoreScreen"));
		Assert.Equal(EnvConstants.YELLOW_COLOR, Colour("bonus_3"));
		Assert.Equal(EnvConstants.BLUE_COLOR, Colour("bonus_2"));
		Assert.Contains("Bonus!\n+1", Notices());
		GameObject.Find("/Bonus_1_1").SendMessage("OnTriggerEnter", (object)null);
		GameObject.Find("/Bonus_2_2").SendMessage("OnTriggerEnter", (object)null);
		// 8 + 1 + 1 + 7 for all three bonuses gives 17.
		Assert.Equal("SCORE 17", Text("scoreScreen"));
		Assert.Equal(EnvConstants.YELLOW_COLOR, Colour("bonus_1"));
		EngineLoop.RunFrames(70);
		Assert.Contains("All bonuses!\n+7", Notices());

		// A bonus added and left untouched must expire, count as missed and score nothing.
		Controller().addBonus("Bonus_late", 0);
		EngineLoop.RunFrames(200 + 400);
		Assert.Null(GameObject.Find("/Bonus_late"));
		Assert.Equal(1, Play.Field<int>(Controller(), "__bonusMissed"));
		Assert.Equal(17, Controller().getScore());
	}

	[Fact]
	public void ABombEarnedAndChosenBlastsTheMarblesAroundWhereItStopsNearestFirst()
	{
		Open(("Bille_classic3_1_2", 7, 49, 4), ("Bille_classic3_2_2", -11, 49, 4), ("Bille_classic3_3_2", -12, 20, 4));
		GameEngine engine = GameEngine.GetInstance();
		// With no bomb earned, asking for one keeps the classic marble; the other names select
		// their own types.
		Screen().setBubble("bombe");
		Assert.Equal(TypeBille.CLASSIQUE_3, engine.getBilleType());
		Screen().setBubble("3_ret");
		Assert.Equal(TypeBille.RETARDEMENT, engine.getBilleType());
		Screen().setBubble("7");
		Assert.Equal(TypeBille.CLASSIQUE_7, engine.getBilleType());

		// The bulldozer grants one bomb, so choosing "bombe" now works and its slot lights up.
		Screen().onBubbledozer();
		Assert.Equal("x1", Text("nbBombes"));
		Screen().setBubble("bombe");
		Assert.Equal(TypeBille.BOMBE, engine.getBilleType());
		Assert.Equal(EnvConstants.YELLOW_COLOR, Colour("bubbles_5"));
		Assert.Equal(Color.white, Colour("bubbles_1"));

		FireAt(0);
		GameObject border = null;
		for (int i = 0; i < 200 && border == null; i++)
		{
			EngineLoop.RunFrame();
			// The blast's border object appears where the bomb stops; finding it marks the moment
			// of the blast.
			border = System.Array.Find(Object.FindObjectsOfType<Transform>(), t => t.name.StartsWith("Bord_"))?.gameObject;
		}
		Assert.NotNull(border);
		Assert.Contains("Boom!", Notices());
		Assert.Equal("x0", Text("nbBombes"));
		Assert.Equal(TypeBille.CLASSIQUE_3, engine.getBilleType());
		Dictionary<string, Bille> marbles = engine.getBilles();
		// The blast spreads outward: after 20 frames only the nearest marble has dropped, and
		// after 30 the second has too while the third is only starting.
		EngineLoop.RunFrames(20);
		Assert.Equal(1, marbles["Bille_classic3_1_2"].getNumber());
		Assert.Equal(2, marbles["Bille_classic3_2_2"].getNumber());
		EngineLoop.RunFrames(10);
		Assert.Equal(1, marbles["Bille_classic3_2_2"].getNumber());
		Assert.Equal(2, marbles["Bille_classic3_3_2"].getNumber());
		Assert.True(border.transform.localScale.x > 20);
	}

	[Fact]
	public void EscapePausesAndResumesAndTheRunsEndAddsTenAPerLifeLeftStoresTheScoreAndSendsNoDeath()
	{
		Open();
		Controller().addScorePoints(4);
		Input.PressKey(KeyCode.Escape);
		EngineLoop.RunFrame();
		Assert.Equal("pause", Events()[Events().Count - 1]);
		Assert.Equal("4", Text("scorePause"));
		Input.PressKey(KeyCode.Escape);
		EngineLoop.RunFrame();
		Assert.Equal("resume", Events()[Events().Count - 1]);

		Screen().onArcadeComplete();
		Assert.Equal("end_game", Events()[Events().Count - 1]);
		Assert.Equal("All levels complete!", Text("levelcomplete"));
		arcade.SendMessage("animateBonusLife");
		Assert.Contains("Life bonus\n+10", Notices());
		// Waits out the life-bonus animation for all three lives: 4 + 3 × 10 = 34.
		EngineLoop.RunFrames(2 * 40 + 50 + 2);
		Assert.Equal("SCORE 34", Text("scoreScreen"));
		Assert.Equal(Vector3.zero, arcade.transform.Find("lifes_1").localScale);
		Assert.Equal("next", Events()[Events().Count - 1]);
		Assert.DoesNotContain("death", Events());
		Assert.Equal("SCORE 34", Text("scoreFinPartie"));
		Assert.Equal(34, PlayerPrefs.GetInt("ModeArcade"));

		// The state is forced here because Escape maps to restart only in the end-of-run popup
		// state.
		arcade.GetComponent<PlayMakerFSM>().ActiveStateName = "Popup Fin Ouvert";
		Input.PressKey(KeyCode.Escape);
		EngineLoop.RunFrame();
		Assert.Equal("restart", Events()[Events().Count - 1]);
	}
}
