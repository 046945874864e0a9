// Stand-in for the adventure prefabs (map world panel and level button; the score notices come from ArcadePrefabs), the adventure screens' inspector values, and the player's marble command.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public static class AdventurePrefabs
{
	static readonly List<(string name, Vector3 position)> marbles = new List<(string, Vector3)>();

	/// <summary>Registers the prefabs that the adventure screens load from Resources, then sets on the
	/// adventure screens of the boot scene what the editor holds for them.</summary>
	public static void Register(GameObject _root)
	{
		EngineLoop.BeginAssets();
		Resources.Register("adventure_world", World());
		Resources.Register("adventure_level", Level());
		EngineLoop.EndAssets();

		AdventureUICtrl map = _root.transform.Find("Adventure").GetComponent<AdventureUICtrl>();
		map.worldContainer.AddComponent<UITable>().columns = 0;
		map.worldContainer.AddComponent<UICenterOnChild>();
		AdventureGameUICtrl game = _root.transform.Find("Adventure game").GetComponent<AdventureGameUICtrl>();
		Scenes.Node("Bubble", game.currentBubbleContainer.transform, Vector3.zero, new Vector3(60, 60, 1)).AddComponent<UISprite>();
		Scenes.Node("Bubble", game.nextBubbleContainer.transform, Vector3.zero, new Vector3(40, 40, 1)).AddComponent<UISprite>();
		foreach (GameObject button in new[] { game.nextLevelButton, game.restartLevelButton })
		{
			TweenScale pulse = button.AddComponent<TweenScale>();
			pulse.to = Vector3.one * 1.1f;
			pulse.duration = 0.5f;
			pulse.style = UITweener.Style.PingPong;
			pulse.enabled = false;
		}
		game.lastBubble.timeFade = 0.25f;
		game.lastBubble.nbBlink = 3;
		game.lastBubble.gameObject.SetActive(false);
	}

	/// <summary>A world panel: its title, and the table that holds its level buttons.</summary>
	static GameObject World()
	{
		GameObject world = new GameObject("adventure_world");
		Scenes.Node("Name", Scenes.Node("Title", world.transform, Vector3.zero).transform, Vector3.zero, new Vector3(200, 40, 1)).AddComponent<UILabel>();
		UITable levels = Scenes.Node("Levels", world.transform, new Vector3(-200, -60, 0)).AddComponent<UITable>();
		levels.columns = 4;
		levels.padding = new Vector2(5, 5);
		return world;
	}

	/// <summary>A level button: the bubble with its number, the padlock, the stars needed and three stars.</summary>
	static GameObject Level()
	{
		GameObject level = new GameObject("adventure_level");
		level.AddComponent<UIDragPanelContents>();
		level.AddComponent<BoxCollider>().size = new Vector3(80, 80, 0);
		Scenes.Node("Bubble", level.transform, Vector3.zero, new Vector3(80, 80, 1)).AddComponent<UISprite>().spriteName = "bubble_adventure";
		Scenes.Node("ID", level.transform, Vector3.zero, new Vector3(30, 30, 1)).AddComponent<UILabel>();
		Scenes.Node("Locker", level.transform, new Vector3(20, -20, 0), new Vector3(30, 30, 1)).AddComponent<UISprite>().spriteName = "locker";
		Scenes.Node("Stars Needed", level.transform, new Vector3(0, -25, 0), new Vector3(40, 20, 1)).AddComponent<UILabel>();
		for (int i = 1; i <= 3; i++)
			Scenes.Node("star_" + i, level.transform, new Vector3(30 * (i - 2), 40, 0), new Vector3(60, 57, 1)).AddComponent<UISprite>().spriteName = "star";
		return level;
	}

	/// <summary>The marble command: `marble NAME X Z` puts a marble so named at (X, Z) among the static marbles
	/// of the next level scene that is built.</summary>
	public static void Marble(string[] _words)
	{
		if (marbles.Count == 0)
		{
			Action<string> build = Application.levelLoader;
			Application.levelLoader = _name =>
			{
				Application.levelLoader = build;
				build(_name);
				Transform statics = GameObject.Find("Terrain/StaticBilles").transform;
				foreach ((string name, Vector3 position) in marbles)
					Scenes.Marble(statics, name, position, 4, false);
				marbles.Clear();
			};
		}
		marbles.Add((_words[1], new Vector3(float.Parse(_words[2], CultureInfo.InvariantCulture), 0, float.Parse(_words[3], CultureInfo.InvariantCulture))));
	}
}
