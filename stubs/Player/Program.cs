// Stand-in for the Unity player: starts the game on its scene, runs the frame loop and takes the
// player's input as typed commands, one a line, from standard input.
using System;
using System.Globalization;
using UnityEngine;

public static class Program
{
	public static void Main(string[] _args)
	{
		Scenes.Register();
		Scenes.Launcher();
		EngineLoop.RunFrame();
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#"))
				continue;
			Console.WriteLine("> " + line);
			if (!Run(line.Split(' ', StringSplitOptions.RemoveEmptyEntries)))
				break;
		}
	}

	/// <summary>Runs one command; false once the player quits.</summary>
	public static bool Run(string[] _words)
	{
		try
		{
			switch (_words[0])
			{
			case "frames":
				EngineLoop.RunFrames(_words.Length > 1 ? int.Parse(_words[1]) : 1);
				break;
			case "key":
				Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), _words[1], true));
				EngineLoop.RunFrame();
				break;
			case "send":
				Find(_words[1]).SendMessage(_words[2], _words.Length > 3 ? Value(string.Join(" ", _words, 3, _words.Length - 3)) : null);
				break;
			case "print":
				Print(Find(_words[1]).transform, "");
				break;
			case "quit":
				return false;
			default:
				Console.WriteLine("unknown command: " + _words[0]);
				break;
			}
		}
		catch (Exception e)
		{
			Console.WriteLine("error: " + e.Message);
		}
		return true;
	}

	static GameObject Find(string _path)
	{
		GameObject go = GameObject.Find(_path);
		if (go == null)
			throw new ArgumentException("no active object " + _path);
		return go;
	}

	static object Value(string _text)
	{
		if (bool.TryParse(_text, out bool b))
			return b;
		if (int.TryParse(_text, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i))
			return i;
		if (float.TryParse(_text, NumberStyles.Float, CultureInfo.InvariantCulture, out float f))
			return f;
		return _text;
	}

	static void Print(Transform _t, string _indent)
	{
		GameObject go = _t.gameObject;
		string line = _indent + go.name + (go.activeSelf ? "" : " (inactive)") + " at " + _t.position;
		UILabel label = go.GetComponent<UILabel>();
		if (label != null)
			line += " text \"" + label.text + "\"";
		Console.WriteLine(line);
		foreach (Transform child in go.GetComponentsInChildren<Transform>(true))
		{
			if (child.parent == _t)
				Print(child, _indent + "  ");
		}
	}
}
