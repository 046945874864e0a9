using System.Reflection;
using UnityEngine;

/// <summary>Starts the code's own launcher on the player's level, and reads what the game keeps inside.</summary>
static class Play
{
	/// <summary>The launcher scene; with marbles given, they replace the level's own static marbles.</summary>
	public static GameControllerArcade Launcher(params (string name, float x, float z)[] _marbles)
	{
		EngineLoop.Reset();
		Scenes.Launcher();
		if (_marbles.Length > 0)
			Marbles(System.Array.ConvertAll(_marbles, m => (m.name, m.x, m.z, 4f)));
		EngineLoop.RunFrame();
		return Field<GameControllerArcade>(GameObject.Find("/Launcher").GetComponent<Launcher>(), "__gameController");
	}

	/// <summary>Marbles that replace the level's own static marbles, before the game reads them.</summary>
	public static void Marbles(params (string name, float x, float z, float diametre)[] _marbles)
	{
		Transform statics = GameObject.Find("Terrain/StaticBilles").transform;
		while (statics.childCount > 0)
			Object.DestroyImmediate(statics.GetChild(0).gameObject);
		foreach ((string name, float x, float z, float diametre) in _marbles)
			Scenes.Marble(statics, name, new Vector3(x, 0, z), diametre, false);
	}

	/// <summary>A new start of the game on the boot scene, up to the main FSM's boot: a new process
	/// would also start without the engine that the game screens share.</summary>
	public static void Boot()
	{
		EngineLoop.Reset();
		typeof(GameUICtrl).GetField("Engine", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
		Scenes.Register();
		global::Boot.Scene();
		EngineLoop.RunFrame();
		GameObject.Find("Main").SendMessage("boot");
		EngineLoop.RunFrame();
	}

	public static T Field<T>(object _target, string _name)
	{
		for (System.Type type = _target.GetType(); type != null; type = type.BaseType)
		{
			FieldInfo field = type.GetField(_name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
			if (field != null)
				return (T)field.GetValue(_target);
		}
		throw new System.MissingFieldException(_name);
	}

	public static void Fire()
	{
		Input.PressKey(KeyCode.Space);
		EngineLoop.RunFrame();
	}
}
