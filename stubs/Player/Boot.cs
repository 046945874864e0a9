// Stand-in for the Unity player's boot scene file: the UI root with one object per screen controller and
// manager, each field filled as the editor's inspector would have filled it.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public static class Boot
{
	/// <summary>The screens and popups, hidden until the FSM (typed by hand) shows them.</summary>
	static readonly (string name, Type type)[] Screens =
	{
		("Home", typeof(HomeUICtrl)), ("Classic", typeof(ClassicGameUICtrl)), ("Arcade", typeof(ArcadeGameUICtrl)),
		("Adventure", typeof(AdventureUICtrl)), ("Adventure game", typeof(AdventureGameUICtrl)), ("Multi", typeof(MultiUICtrl)),
		("PopupConfig", typeof(PopupConfigUICtrl)), ("PopupEndOfGame", typeof(PopupEndOfGameUICtrl)),
		("PopupEndOfRound", typeof(PopupEndOfRoundUICtrl)), ("PopupEndOfTurn", typeof(PopupEndOfTurnUICtrl)),
		("PopupFinClassic", typeof(PopupFinClassicUICtrl)), ("PopupHelp", typeof(PopupHelpUICtrl)),
		("PopupMultiLeadboard", typeof(PopupMultiLeadboardUICtrl)), ("PopupNote", typeof(PopupNoteUICtrl)),
		("PopupPauseClassic", typeof(PopupPauseClassicUICtrl)), ("PopupShowMessage", typeof(PopupShowMessageUICtrl)),
		("PopupStandard", typeof(PopupStandardUICtrl)), ("PopupUpdate", typeof(PopupUpdateUICtrl)),
	};

	/// <summary>Inspector references from one screen to another object of the scene, by field name.</summary>
	static readonly Dictionary<string, string> Links = new Dictionary<string, string>
	{
		{ "notePopup", "PopupNote" }, { "pausePopup", "PopupPauseClassic" }, { "helpPopup", "PopupHelp" },
		{ "endPopup", "PopupFinClassic" }, { "popupconfig", "PopupConfig" }, { "endRoundPopup", "PopupEndOfRound" },
		{ "endGamePopup", "PopupEndOfGame" }, { "multiplayer", "Multi" },
	};

	public static GameObject root;
	internal static readonly List<Component> built = new List<Component>();

	public static void Scene()
	{
		built.Clear();
		Scenes.Shared();
		Parts.Assets();
		root = new GameObject("UI Root");
		root.transform.position = new Vector3(0, 1000, 0);
		Add("Main", typeof(MainUICtrl), true);
		Add("SoundsManager", typeof(SoundsManager), true);
		Add("ScoreloopManager", typeof(ScoreloopManager), true);
		Add("Error_mgr", typeof(ErrorMgr), true);
		root.AddComponent<JavaSide>();
		foreach ((string name, Type type) in Screens)
			Add(name, type, false);
		foreach (Component c in built.ToArray())
			Wire(c);
		ArcadePrefabs.Build();
		AdventurePrefabs.Register(root);
		MultiPrefabs.Build();
	}

	static void Add(string _name, Type _type, bool _active)
	{
		GameObject go = new GameObject(_name);
		go.transform.parent = root.transform;
		go.SetActive(_active);
		built.Add(go.AddComponent(_type));
	}

	/// <summary>Fills each empty public field of a project component: an existing scene object where the
	/// inspector would point at one, else a child object of the field's type (three for an array).</summary>
	public static void Wire(Component _c)
	{
		for (Type type = _c.GetType(); type.Assembly == typeof(GameEngine).Assembly; type = type.BaseType)
		{
			foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
			{
				if (field.GetValue(_c) != null)
					continue;
				if (field.FieldType == typeof(AudioClip))
					field.SetValue(_c, new AudioClip(field.Name, 1f));
				else if (field.FieldType.IsArray && IsSceneType(field.FieldType.GetElementType()))
				{
					Array items = Array.CreateInstance(field.FieldType.GetElementType(), 3);
					for (int i = 0; i < 3; i++)
						items.SetValue(Make(_c, field.Name + "_" + (i + 1), field.FieldType.GetElementType()), i);
					field.SetValue(_c, items);
				}
				else if (IsSceneType(field.FieldType))
					field.SetValue(_c, Linked(field) ?? Make(_c, field.Name, field.FieldType));
			}
		}
	}

	static bool IsSceneType(Type _type)
	{
		return _type == typeof(GameObject) || typeof(Component).IsAssignableFrom(_type);
	}

	static object Linked(FieldInfo _field)
	{
		Component screen = null;
		if (Links.TryGetValue(_field.Name, out string name))
			screen = built.Find(c => c.name == name);
		else if (_field.FieldType.Assembly == typeof(GameEngine).Assembly)
			screen = built.Find(c => _field.FieldType.IsInstanceOfType(c));
		if (screen == null)
			return null;
		if (_field.FieldType == typeof(GameObject))
			return screen.gameObject;
		return screen.GetComponent(_field.FieldType);
	}

	static object Make(Component _owner, string _name, Type _type)
	{
		GameObject go = Scenes.Node(_name, _owner.transform, Vector3.zero);
		if (_type == typeof(GameObject))
			return go;
		Component c = go.AddComponent(_type);
		if (_type.Assembly == typeof(GameEngine).Assembly)
			Wire(c);
		return c;
	}
}
