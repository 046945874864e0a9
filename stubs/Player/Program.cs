// Stand-in for the Unity player: starts the game on its scene, runs the frame loop and takes the
// player's input as typed commands, one a line, from standard input.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Registers the level loader, builds either the boot scene or, given the argument launcher, the
/// launcher scene, and runs one frame before reading standard input a line at a time. Blank lines
/// and lines starting with # are skipped, and each other line is echoed and split on whitespace
/// that lies outside double quotes. Run dispatches on the first word and reports any exception as
/// an error line. It returns false only on quit, which ends the loop, as does the end of input.
/// </summary>
public static class Program
{
	public static void Main(string[] _args)
	{
		Scenes.Register();
		if (_args.Length > 0 && _args[0] == "launcher")
			Scenes.Launcher();
		else
			Boot.Scene();
		EngineLoop.RunFrame();
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#"))
				continue;
			Console.WriteLine("> " + line);
			if (!Run(System.Text.RegularExpressions.Regex.Split(line, "\\s+(?=(?:[^\"]*\"[^\"]*\")*[^\"]*$)")))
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
			case "active":
				Find(_words[1]).SetActive(bool.Parse(_words[2]));
				break;
			case "state":
				Find(_words[1]).GetComponent<PlayMakerFSM>().ActiveStateName = string.Join(" ", _words, 2, _words.Length - 2);
				break;
			case "prefs":
				for (int i = 1; i < _words.Length; i++)
					Console.WriteLine(_words[i] + " = " + (!PlayerPrefs.HasKey(_words[i]) ? "(none)" : PlayerPrefs.GetString(_words[i]) != "" ? PlayerPrefs.GetString(_words[i]) : PlayerPrefs.GetInt(_words[i]).ToString()));
				break;
			case "get":
				Console.WriteLine(_words[2] + " = " + Text(Get(Find(_words[1]), _words[2])));
				break;
			case "place":
				SetPieces.Place(_words[1], Array.ConvertAll(_words[2..], w => float.Parse(w, CultureInfo.InvariantCulture)));
				break;
			case "add": Parts.Add(_words); break;
			case "marble": AdventurePrefabs.Marble(_words); break;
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
		return Parts.Place(_path, false);
	}

	static object Value(string _text)
	{
		if (_text.Length > 1 && _text.StartsWith("\"") && _text.EndsWith("\""))
			return _text.Substring(1, _text.Length - 2);
		if (bool.TryParse(_text, out bool b))
			return b;
		if (int.TryParse(_text, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i))
			return i;
		if (float.TryParse(_text, NumberStyles.Float, CultureInfo.InvariantCulture, out float f))
			return f;
		return Parts.Vector(_text) ?? _text;
	}

	/// <summary>A member path read as the inspector's debug view shows it: a component type, then fields or properties at any visibility.</summary>
	static object Get(GameObject _go, string _path)
	{
		string[] names = _path.Split('.');
		object value = Array.Find(_go.GetComponents<Component>(), c => c.GetType().Name == names[0]);
		for (int i = 1; i < names.Length; i++)
		{
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy;
			FieldInfo field = null;
			for (Type type = value.GetType(); field == null && type != null; type = type.BaseType)
				field = type.GetField(names[i], flags);
			value = field != null ? field.GetValue(value) : value.GetType().GetProperty(names[i], flags).GetValue(value);
		}
		return value;
	}

	static string Text(object _value)
	{
		if (_value is IEnumerable items && !(_value is string))
		{
			List<string> texts = new List<string>();
			foreach (object item in items)
				texts.Add(Text(item));
			return "[" + string.Join(", ", texts) + "]";
		}
		return _value == null ? "null" : _value.ToString();
	}

	static void Print(Transform _t, string _indent)
	{
		GameObject go = _t.gameObject;
		string line = _indent + go.name + (go.activeSelf ? "" : " (inactive)") + " at " + _t.position + " scale " + _t.localScale;
		UILabel label = go.GetComponent<UILabel>();
		if (label != null)
			line += " text \"" + label.text + "\"";
		UIWidget widget = go.GetComponent<UIWidget>();
		if (widget != null && widget.alpha < 1)
			line += " alpha " + widget.alpha;
		if (widget is UITexture && widget.mainTexture != null)
			line += " texture " + widget.mainTexture.name;
		Renderer renderer = go.GetComponent<Renderer>();
		if (renderer != null)
			foreach (Material material in renderer.materials)
				line += " [" + (material.mainTexture != null ? material.mainTexture.name : "") + " " + material.color + "]";
		Console.WriteLine(line);
		for (int i = 0; i < _t.childCount; i++)
			Print(_t.GetChild(i), _indent + "  ");
	}
}
