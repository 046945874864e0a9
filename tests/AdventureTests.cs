/*
 * Tests the adventure mode in three groups. First, the end and star rules of each level objective,
 * on single levels parsed from XML. Second, how AdventureModeManager stores stars and opens levels
 * and worlds through PlayerPrefs. Third, the map and game screens, driven frame by frame through
 * EngineLoop. The screen tests share the static map and game fields, which OpenMap sets, so
 * OpenMap must run before Button, StartLevel, Text or Sprite. Stars and unlocks are kept in
 * PlayerPrefs, so each screen or manager test clears them first.
 */
using System.Linq;
using System.Xml;
using UnityEngine;
using Xunit;

public class AdventureTests
{
	/// <summary>
	/// Set by OpenMap and read by the UI helpers; they keep the objects of whichever test booted
	/// last, so a test that uses them must call OpenMap itself.
	/// </summary>
	static GameObject map, game;

	/// <summary>One level of the given type, star_2 and star_3, with six bubbles, parsed by World as the map parses its definition.</summary>
	static Level Parse(string _type, string _param, int _star2, int _star3)
	{
		XmlDocument doc = new XmlDocument();
		// _type and _param go into attributes without escaping, so they must not hold an
		// apostrophe. objectifParam2 is fixed at 3, and the target survival test below finds its
		// level lost at 3 shots and not at 2.
		doc.LoadXml("<world id='0' name='w'><level id='0' scene='s' objectifType='" + _type + "' objectifParam='" + _param
			+ "' objectifParam2='3' star_2='" + _star2 + "' star_3='" + _star3 + "'>" + string.Concat(Enumerable.Range(0, 6).Select(i => "<bubble id='" + i + "' type='classic3'/>")) + "</level></world>");
		// Level 0 of this one-world document is the only level, and it gets the six classic3
		// bubbles.
		return new World(doc.DocumentElement).getLevel(0);
	}

	static void OpenMap()
	{
		Play.Boot();
		map = Boot.root.transform.Find("Adventure").gameObject;
		game = Boot.root.transform.Find("Adventure game").gameObject;
		map.SetActive(true);
		// One frame runs after activation, before any test reads the map's buttons.
		EngineLoop.RunFrame();
	}

	static Transform Button(int _level, string _child = "")
	{
		// Only world 0 is reached. _child starts with a slash, as in "/Bubble"; the default empty
		// string gives the level button itself.
		return map.transform.Find("worldContainer/0/Levels/" + _level + _child);
	}

	/// <summary>What the game screen's FSM does from the map's play event to a level in play.</summary>
	static void StartLevel(params string[] _marbles)
	{
		// Each string becomes one "marble" command split at spaces: "BilleStatic_classicLot_3 8
		// 16" runs with the arguments marble, BilleStatic_classicLot_3, 8 and 16.
		foreach (string marble in _marbles)
			Program.Run(("marble " + marble).Split(' '));
		game.SetActive(true);
		foreach (string step in new[] { "loadLevel", "initController", "updateBubbles", "showCanon" })
			game.SendMessage(step);
		// Thirty frames run between the setup messages and the two play messages.
		EngineLoop.RunFrames(30);
		game.SendMessage("play");
		game.SendMessage("play");
	}

	static void Fire(int _wait, int _frames)
	{
		// _wait frames pass before the shot and _frames after it, so the shot's outcome has been
		// reached when the test asserts.
		EngineLoop.RunFrames(_wait);
		Play.Fire();
		EngineLoop.RunFrames(_frames);
	}

	static string Text(string _label)
	{
		return game.transform.Find(_label).GetComponent<UILabel>().text;
	}

	static string Sprite(string _path)
	{
		return game.transform.Find(_path).GetComponent<UISprite>().spriteName;
	}

	static System.Collections.Generic.List<string> Events(GameObject _screen)
	{
		// Events arrive in order, which lets a test read the most recent one as the list's last
		// element.
		return _screen.GetComponent<PlayMakerFSM>().receivedEvents;
	}

	[Fact]
	public void ScoreLevelsCompleteOnTheirScoreLeaveTheEndToTheCallerAndRateTheShotsUsed()
	{
		Level level = Parse("score", "3", 4, 2);
		// Score goal 3: a score of 2 is not enough and a score of 3 completes. isCompleted takes
		// the score first and the shots second.
		Assert.False(level.isCompleted(2, 5, 0));
		Assert.True(level.isCompleted(3, 5, 0));
		// Reaching the score does not finish the level by itself; finishOnBilleDestroyed leaves
		// the end to the code that reacts to a destroyed marble.
		Assert.False(level.isLost(0, 9, 0) || level.isFinished(3, 5, 0));
		Assert.True(level.finishOnBilleDestroyed());
		// getNbStars takes the shots first. With star_3 = 2 and star_2 = 4: 2 shots give 3 stars,
		// 3 to 4 give 2, 5 to 6 give 1, and 7 gives -1, one shot past the six bubbles Parse
		// supplies.
		Assert.Equal(new[] { 3, 2, 2, 1, 1, -1 }, new[] { 2, 3, 4, 5, 6, 7 }.Select(n => level.getNbStars(n, 0)));
	}

	[Fact]
	public void SurvivalLevelsCompleteAfterTheirShotsAndRateTheScore()
	{
		Level level = Parse("survie", "8", 1, 4);
		// Survival goal 8: 7 shots fall short and 8 complete, whatever the score.
		Assert.False(level.isCompleted(0, 7, 0));
		Assert.True(level.isCompleted(0, 8, 0));
		Assert.False(level.isLost(0, 20, 0) || level.isFinished(0, 8, 0) || level.finishOnBilleDestroyed());
		// Here stars come from the score, the second argument. With star_3 = 4 and star_2 = 1:
		// scores 5 and 4 give 3, a score of 1 gives 2, and a score of 0 gives 1.
		Assert.Equal(new[] { 3, 3, 2, 1 }, new[] { 5, 4, 1, 0 }.Select(s => level.getNbStars(6, s)));
	}

	[Fact]
	public void TargetLevelsCompleteOnceTheirMarbleIsBurstOrGone()
	{
		// The scene is reset before the target is made; the level is tied to the object whose name
		// is its objectifParam.
		EngineLoop.Reset();
		GameObject target = new GameObject("BilleStatic_classicLot_3");
		Level level = Parse("bille", "BilleStatic_classicLot_3", 4, 2);
		level.setCurrent();
		Assert.False(level.isFinished(0, 1, 0));
		// A marble tagged "destroyed" counts as burst.
		target.tag = "destroyed";
		Assert.True(level.isCompleted(0, 1, 0) && level.isFinished(0, 1, 0));
		Assert.False(level.isLost(0, 99, 0));
		Assert.Equal(1, level.getNbStars(6, 0));
		// A target removed from the scene also counts once setCurrent runs again, even after 0
		// shots.
		Object.DestroyImmediate(target);
		level.setCurrent();
		Assert.True(level.isCompleted(0, 0, 0));
	}

	[Fact]
	public void AllTargetsLevelsCompleteWhenEveryNamedMarbleIsBurstOrGone()
	{
		EngineLoop.Reset();
		GameObject first = new GameObject("BilleStatic1_classicLot_1"), second = new GameObject("BilleStatic2_classicLot_1");
		// Three names separated by semicolons, but only two objects exist. The third is never
		// created and counts as gone from the start.
		Level level = Parse("billes", "BilleStatic1_classicLot_1;BilleStatic2_classicLot_1;BilleStatic3_classicLot_1", 4, 2);
		level.setCurrent();
		first.tag = "destroyed";
		// One burst target out of the two present is not enough.
		Assert.False(level.isFinished(0, 1, 0));
		Object.DestroyImmediate(second);
		Assert.True(level.isCompleted(0, 2, 0) && level.isFinished(0, 2, 0));
		Assert.False(level.isLost(0, 99, 0));
		// With star_3 = 2 and star_2 = 4, 3 shots give 2 stars.
		Assert.Equal(2, level.getNbStars(3, 0));
	}

	[Fact]
	public void BoardLevelsCompleteWhenEnoughMarblesStayOnTheBoard()
	{
		// Parse yields the LevelNbBille subclass for nb_billes. Completion reads the third
		// argument: 4 marbles on the board fall short of 5, and 5 complete.
		LevelNbBille level = (LevelNbBille)Parse("nb_billes", "5", 4, 2);
		Assert.False(level.isCompleted(0, 9, 4));
		Assert.True(level.isCompleted(0, 9, 5));
		Assert.False(level.isLost(0, 9, 0) || level.isFinished(0, 9, 5) || level.finishOnBilleDestroyed());
		Assert.Equal(5, level.getNbBilles());
		Assert.Equal(3, level.getNbStars(2, 0));
	}

	[Fact]
	public void TargetSurvivalLevelsAreLostAtTheirLastShotUnlessTheTargetIsGone()
	{
		EngineLoop.Reset();
		GameObject target = new GameObject("BilleStatic_classicLot_3");
		Level level = Parse("bille_survie", "BilleStatic_classicLot_3", 4, 2);
		level.setCurrent();
		// The level is lost at 3 shots and not at 2 while the target stands.
		Assert.False(level.isLost(0, 2, 0) || level.isFinished(0, 2, 0));
		Assert.True(level.isLost(0, 3, 0) && level.isFinished(0, 3, 0));
		target.tag = "destroyed";
		// Once the target is burst, one shot completes the level.
		Assert.True(level.isCompleted(0, 1, 0) && level.isFinished(0, 1, 0));
		Assert.Equal(-1, level.getNbStars(7, 0));
	}

	[Fact]
	public void StarsAreStoredOnlyWhenBetterAndOpenTheNextLevelThenTheBonusAndTheNextWorld()
	{
		// The manager reads and writes progress in PlayerPrefs, so leftovers from other tests
		// would change what opens.
		PlayerPrefs.DeleteAll();
		// The string begins by closing the name attribute, so both worlds share the same three
		// levels.
		string world = "'>" + "<level id='0' scene='a' objectifType='score' objectifParam='1'/><level id='1' scene='b' objectifType='score' objectifParam='1'/>"
			+ "<level id='2' scene='c' objectifType='score' objectifParam='1'/></world>";
		string xml = "<adventureMode><world id='0' name='a" + world + "<world id='1' name='b" + world + "</adventureMode>";
		AdventureModeManager manager = new AdventureModeManager(xml);
		// Constructing the manager writes the keys: World_0 = 1, World_0_Level_0 = 0,
		// World_0_Level_1 = -1, World_1 = 0, World_1_Level_0 = -1.
		Assert.Equal(new[] { 1, 0, -1, 0, -1 }, new[] { "World_0", "World_0_Level_0", "World_0_Level_1", "World_1", "World_1_Level_0" }.Select(k => PlayerPrefs.GetInt(k)));

		// setLevelNbStars returns true only for a better result. 0 over the stored 0 fails and 2
		// succeeds, then 1 fails and 3 succeeds; the stored 2 survives the worse 1.
		Assert.False(manager.setLevelNbStars(0, 0, 0));
		Assert.False(manager.isLevelUnlocked(0, 1));
		Assert.True(manager.setLevelNbStars(0, 0, 2));
		Assert.True(manager.isLevelUnlocked(0, 1));
		Assert.False(manager.setLevelNbStars(0, 0, 1));
		Assert.Equal(2, manager.getLevelNbStars(0, 0));
		Assert.True(manager.setLevelNbStars(0, 0, 3));
		// Three stars on level 0 alone do not open level 2, the bonus.
		Assert.False(manager.isLevelUnlocked(0, 2));

		// The level before the bonus leads to the next world; the bonus opens once every other level has 3 stars.
		Assert.True(manager.setLevelNbStars(0, 1, 3));
		Assert.True(manager.isLevelUnlocked(0, 2) && manager.isWorldUnlocked(1) && manager.isLevelUnlocked(1, 0));
		// The level after world 0's bonus belongs to world 1.
		Assert.Equal(1, manager.getNextLevel(manager.getLevel(0, 2)).getWorld().getId());

		// A new start keeps the progress; a world with no saved key opens from the stars of the level before the bonus.
		PlayerPrefs.DeleteAll();
		PlayerPrefs.SetInt("World_0", 1);
		PlayerPrefs.SetInt("World_0_Level_1", 1);
		manager = new AdventureModeManager(xml);
		// World 1 and its first level open from the saved key of world 0's level 1, which holds 1;
		// world 1's level 1 stays locked.
		Assert.True(manager.isWorldUnlocked(1) && manager.isLevelUnlocked(1, 0) && !manager.isLevelUnlocked(1, 1));
		Assert.Equal(1, manager.getLevelNbStars(0, 1));
	}

	[Fact]
	public void TheMapShowsLocksAndStarsAndEveryOpenLevelStaysOpenAfterRefreshes()
	{
		PlayerPrefs.DeleteAll();
		OpenMap();
		// The label shows the one-based number of level 0.
		Assert.Equal("1", Button(0, "/ID").GetComponent<UILabel>().text);
		Assert.Equal(EnvConstants.GREEN_COLOR, Button(0, "/Bubble").GetComponent<UISprite>().color);
		Assert.Equal("target", Button(1, "/Bubble").GetComponent<UISprite>().spriteName);
		Assert.NotNull(Button(1, "/Locker"));
		// This label reads "0/45" while no stars are stored.
		Assert.Equal("0/45", map.transform.Find("worldContainer/2/Levels/15/Stars Needed").GetComponent<UILabel>().text);
		Button(1).gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		// Clicking the locked level 1 sends the map's FSM no event.
		Assert.Empty(Events(map));

		AdventureUICtrl view = map.GetComponent<AdventureUICtrl>();
		// Stars are stored through the view's own __manager field, so the map's buttons read the
		// same data.
		Play.Field<AdventureModeManager>(view, "__manager").setLevelNbStars(0, 0, 2);
		PlayerPrefs.SetInt("World_0_Level_15", 0);
		// updateStars is called once while the map is active and once while it is inactive. After
		// it is active again and one frame runs, the map shows the new state.
		view.updateStars("0", "0");
		map.SetActive(false);
		view.updateStars("0", "0");
		map.SetActive(true);
		EngineLoop.RunFrame();
		// With 2 stars stored, star_1 has zero scale and star_3 has scale 60 x 57.
		Assert.Equal(new Vector3(0, 0, 0), Button(0, "/star_1").localScale);
		Assert.Equal(new Vector3(60, 57, 0), Button(0, "/star_3").localScale);
		Assert.Equal(EnvConstants.BLUE_COLOR, Button(0, "/Bubble").GetComponent<UISprite>().color);
		Assert.Null(Button(1, "/Locker"));
		Assert.Equal(EnvConstants.BLUE_COLOR, Button(15, "/Bubble").GetComponent<UISprite>().color);
		foreach (int level in new[] { 0, 15, 1 })
			Button(level).gameObject.SendMessage("OnClick");
		// Each open level, the now-unlocked 1 included, sends one play event per click.
		Assert.Equal(new[] { "play", "play", "play" }, Events(map));
		// The goal label shows level 1, the last level clicked.
		Assert.Equal("Burst 1 bubble", Text("goal"));
	}

	[Fact]
	public void ALevelPlayedToItsStarsStoresThemShowsThemAndHighlightsTheNextLevelAndAWorseReplayKeepsThem()
	{
		PlayerPrefs.DeleteAll();
		OpenMap();
		Button(0).gameObject.SendMessage("OnClick");
		StartLevel("BilleStatic_classicLot_3 8 16");
		Assert.Equal(new[] { "Target bubble", "Burst the target bubble", "Shots: 0" }, new[] { Text("goal"), Text("pauseGoal"), Text("progress1") });
		Assert.Equal("ingame_bubble_3_big", Sprite("currentBubbleContainer/Bubble"));
		// One shot after 60 frames ends level 0 with "Perfect!" and 3 stars saved. The map's
		// star_3 is already updated.
		Fire(60, 300);
		Assert.Contains("level_end", Events(game));
		Assert.Equal("Shots: 1", Text("progress1"));
		Assert.Equal("Perfect!", Text("endPopupTitle"));
		Assert.Equal(3, PlayerPrefs.GetInt("World_0_Level_0"));
		Assert.Equal(new Vector3(60, 57, 0), Button(0, "/star_3").localScale);
		game.SendMessage("updateEndPopup");
		game.SendMessage("showStars");
		// Sixty frames after the end popup messages, the next-level button is shown with its
		// TweenScale running.
		EngineLoop.RunFrames(60);
		Assert.True(game.transform.Find("nextLevelButton").gameObject.activeSelf);
		Assert.True(game.transform.Find("nextLevelButton").GetComponent<TweenScale>().enabled);

		// Replayed from the map in two shots, the last bursting the target against two marbles at once.
		game.SendMessage("destroyLevel");
		EngineLoop.RunFrame();
		Button(0).gameObject.SendMessage("OnClick");
		StartLevel("BilleStatic_classicLot_3 8 16");
		System.IO.TextWriter output = System.Console.Out;
		System.IO.StringWriter log = new System.IO.StringWriter();
		// Console output is captured for the two shots so the test can check that no line
		// mentioning ERROR was written; it is restored before the asserts.
		System.Console.SetOut(log);
		Fire(0, 320);
		Fire(0, 300);
		System.Console.SetOut(output);
		Assert.DoesNotContain("ERROR", log.ToString());
		Assert.Equal("Great job!", Text("endPopupTitle"));
		// The two-shot replay scores "Great job!", yet the stored 3 stars remain.
		Assert.Equal(3, PlayerPrefs.GetInt("World_0_Level_0"));
		// loadNextLevel moves to level 1, whose goal is "Burst 1 bubble".
		game.SendMessage("loadNextLevel");
		Assert.Equal("Burst 1 bubble", Text("goal"));
	}

	[Fact]
	public void ALostLevelKeepsItsStarsAndHighlightsRestart()
	{
		PlayerPrefs.DeleteAll();
		OpenMap();
		Button(0).gameObject.SendMessage("OnClick");
		// With "0 16" as the marble arguments, one shot loses the level: the FSM gets death, the
		// first end star is dimmed to alpha 0.3, and 0 stars stay saved.
		StartLevel("BilleStatic_classicLot_3 0 16");
		Fire(0, 150);
		Assert.Contains("death", Events(game));
		Assert.Equal("Level failed", Text("endPopupTitle"));
		Assert.Equal(0.3f, game.transform.Find("endPopupStars_1").GetComponent<UISprite>().alpha);
		Assert.Equal(0, PlayerPrefs.GetInt("World_0_Level_0"));
		game.SendMessage("updateEndPopup");
		game.SendMessage("showStars");
		EngineLoop.RunFrames(60);
		// After a loss, the next-level button stays hidden and the restart button tweens instead.
		Assert.False(game.transform.Find("nextLevelButton").gameObject.activeSelf);
		Assert.True(game.transform.Find("restartLevelButton").GetComponent<TweenScale>().enabled);
		game.SendMessage("restart");
		// restart is the most recent event the game's FSM received.
		Assert.Equal("restart", Events(game)[Events(game).Count - 1]);
	}

	[Fact]
	public void TheNextBubbleMovesUpAfterEachShotAndTheLastOneIsAnnounced()
	{
		PlayerPrefs.DeleteAll();
		OpenMap();
		// A two-bubble survival level passed straight to newGame, so the current and next bubbles
		// are known: classic5, then a bomb.
		AdventureModeManager manager = new AdventureModeManager("<adventureMode><world id='0' name='w'><level id='0' scene='s' objectifType='survie' objectifParam='5'>"
			+ "<bubble id='0' type='classic5'/><bubble id='1' type='bomb'/></level></world></adventureMode>");
		game.GetComponent<AdventureGameUICtrl>().newGame("0", "0", manager);
		StartLevel();
		Assert.Equal("Survive 5 shots", Text("goal"));
		Assert.Equal(new[] { "ingame_bubble_5_big", "ingame_bubble_bombe_big" }, new[] { Sprite("currentBubbleContainer/Bubble"), Sprite("nextBubbleContainer/Bubble") });
		Assert.False(game.transform.Find("lastBubble").gameObject.activeSelf);
		Play.Fire();
		// Frames run until lastBubble appears, for at most 300 frames.
		for (int i = 0; i < 300 && !game.transform.Find("lastBubble").gameObject.activeSelf; i++)
			EngineLoop.RunFrame();
		Assert.Equal("ingame_bubble_bombe_big", Sprite("currentBubbleContainer/Bubble"));
		// After one shot the bomb becomes the current bubble, and the next slot is hidden at alpha
		// 0.
		Assert.Equal(0f, game.transform.Find("nextBubbleContainer/Bubble").GetComponent<UISprite>().alpha);
		Assert.True(game.transform.Find("lastBubble").gameObject.activeSelf);
		Assert.Equal(new[] { "Score: 1", "Shots: 1" }, new[] { Text("progress1"), Text("progress2") });
	}
}
