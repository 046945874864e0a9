// Stand-in for what the scene files place and the editor's inspector sets on objects that no code builds
// (buttons, relays, widgets, the resolution switch), for the atlas and font prefabs under Resources/atlas/,
// and for the NGUI button feedback that shows an OnSelect.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;

public static class Parts
{
	/// <summary>add PATH COMPONENT [field=value ...]: a component of a src, NGUI or engine type on the object at
	/// PATH (made, with the missing objects above it, under the UI root). It wakes with its fields set, as in a
	/// loaded scene: those given from the text, then the empty ones wired as the inspector would.</summary>
	public static void Add(string[] _words)
	{
		Type type = TypeOf(_words[2]);
		GameObject go = Place(_words[1], true);
		bool active = go.activeSelf;
		go.SetActive(false);
		Component c = go.AddComponent(type);
		try
		{
			for (int i = 3; i < _words.Length; i++)
			{
				int eq = _words[i].IndexOf('=');
				Set(c, _words[i].Substring(0, eq), _words[i].Substring(eq + 1));
			}
			if (c is Renderer renderer && renderer.material == null)
				renderer.material = new Material(Shader.Find("Diffuse"));
			if (c is ResolutionSwitchController)
				foreach (FieldInfo field in type.GetFields())
					if (field.FieldType == typeof(string) && field.GetValue(c) == null)
						field.SetValue(c, field.Name);
			if (type.Assembly == typeof(GameEngine).Assembly)
			{
				Boot.built.Add(c);
				Loops(type, new List<Type>(), c);
				Boot.Wire(c);
			}
			// A reference given empty stays empty ("None" in the inspector): the object wired there goes.
			for (int i = 3; i < _words.Length; i++)
			{
				if (!_words[i].EndsWith("="))
					continue;
				object wired = Get(c, _words[i].TrimEnd('='));
				GameObject made = wired is Component part ? part.gameObject : wired as GameObject;
				Set(c, _words[i].TrimEnd('='), "");
				if (made != null && made.transform.parent == go.transform)
					UnityEngine.Object.DestroyImmediate(made);
			}
		}
		catch
		{
			Boot.built.Remove(c);
			if (!(c is Transform))
				UnityEngine.Object.DestroyImmediate(c);
			throw;
		}
		finally
		{
			go.SetActive(active);
		}
	}

	/// <summary>The placeholders that the resolution switch loads: under Resources/atlas/, a prefab named after
	/// each of its name fields (SDAtlas, HDAtlas, SDFontNameXXS...), carrying a UIAtlas or a UIFont.</summary>
	public static void Assets()
	{
		EngineLoop.BeginAssets();
		foreach (FieldInfo field in typeof(ResolutionSwitchController).GetFields())
		{
			if (field.FieldType != typeof(string))
				continue;
			GameObject prefab = new GameObject(field.Name);
			prefab.AddComponent(field.Name.Contains("Font") ? typeof(UIFont) : typeof(UIAtlas));
			Resources.Register("atlas/" + field.Name, prefab);
		}
		EngineLoop.EndAssets();
	}

	/// <summary>Two numbers "x,y" (a drag's delta) as a Vector2, else null.</summary>
	public static object Vector(string _text)
	{
		string[] xy = _text.Split(',');
		if (xy.Length == 2 && float.TryParse(xy[0], NumberStyles.Float, CultureInfo.InvariantCulture, out float x)
			&& float.TryParse(xy[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float y))
			return new Vector2(x, y);
		return null;
	}

	static Type TypeOf(string _name)
	{
		foreach (Assembly assembly in new[] { typeof(GameEngine).Assembly, typeof(UIWidget).Assembly, typeof(GameObject).Assembly, typeof(Parts).Assembly })
		{
			Type type = assembly.GetType(_name) ?? assembly.GetType("UnityEngine." + _name);
			if (type != null && typeof(Component).IsAssignableFrom(type))
				return type;
		}
		throw new ArgumentException("no component type " + _name);
	}

	/// <summary>The object at PATH as the player finds it (hidden ones under the UI root); with _make, the
	/// missing ones along the path are made, the first under the UI root.</summary>
	internal static GameObject Place(string _path, bool _make)
	{
		_path = _path.Trim('"');
		GameObject go = GameObject.Find(_path);
		// The hidden screens are found under the UI root, as the inspector shows them.
		if (go == null && Boot.root != null && Boot.root.transform.Find(_path) != null)
			go = Boot.root.transform.Find(_path).gameObject;
		if (go != null)
			return go;
		if (!_make)
			throw new ArgumentException("no object " + _path);
		int slash = _path.LastIndexOf('/');
		Transform parent = slash > 0 ? Place(_path.Substring(0, slash), true).transform : slash < 0 && Boot.root != null ? Boot.root.transform : null;
		return Scenes.Node(_path.Substring(slash + 1), parent, Vector3.zero);
	}

	/// <summary>A public field or property set from its text: a number, bool, word or enum name; numbers with
	/// commas for a vector, colour or RectOffset; an object's PATH for a reference, a Resources name for a
	/// texture; items with commas for an array.</summary>
	static void Set(Component _c, string _name, string _text)
	{
		FieldInfo field = _c.GetType().GetField(_name);
		PropertyInfo property = _c.GetType().GetProperty(_name);
		if (field == null && property == null)
			throw new ArgumentException("no field " + _name + " on " + _c.GetType().Name);
		if (field != null)
			field.SetValue(_c, Parse(field.FieldType, _text));
		else
			property.SetValue(_c, Parse(property.PropertyType, _text));
	}

	static object Get(Component _c, string _name)
	{
		FieldInfo field = _c.GetType().GetField(_name);
		return field != null ? field.GetValue(_c) : _c.GetType().GetProperty(_name).GetValue(_c);
	}

	static object Parse(Type _type, string _text)
	{
		if (_type.IsArray)
		{
			string[] items = _text.Length == 0 ? new string[0] : _text.Split(',');
			Array array = Array.CreateInstance(_type.GetElementType(), items.Length);
			for (int i = 0; i < items.Length; i++)
				array.SetValue(Parse(_type.GetElementType(), items[i]), i);
			return array;
		}
		if (_type == typeof(string))
			return _text;
		if (_text.Length == 0 && !_type.IsValueType)
			return null;
		if (_type.IsEnum)
			return Enum.Parse(_type, _text, true);
		if (_type == typeof(GameObject))
			return Place(_text, false);
		if (typeof(Component).IsAssignableFrom(_type))
			return Place(_text, false).GetComponent(_type) ?? throw new ArgumentException("no " + _type.Name + " on " + _text);
		if (typeof(Texture).IsAssignableFrom(_type))
			return Resources.Load(_text, _type) ?? throw new ArgumentException("no texture " + _text);
		if (_type == typeof(bool) || _type == typeof(int) || _type == typeof(float))
			return Convert.ChangeType(_text, _type, CultureInfo.InvariantCulture);
		float[] n = Array.ConvertAll(_text.Split(','), s => float.Parse(s, CultureInfo.InvariantCulture));
		if (_type == typeof(Vector2))
			return new Vector2(n[0], n[1]);
		if (_type == typeof(Vector3))
			return new Vector3(n[0], n[1], n[2]);
		if (_type == typeof(Vector4))
			return new Vector4(n[0], n[1], n[2], n[3]);
		if (_type == typeof(Color))
			return new Color(n[0], n[1], n[2], n.Length > 3 ? n[3] : 1f);
		if (_type == typeof(RectOffset))
			return new RectOffset((int)n[0], (int)n[1], (int)n[2], (int)n[3]);
		throw new ArgumentException("no text form for " + _type.Name);
	}

	/// <summary>Boot.Wire makes an object for each empty reference, and for a reference back to a type already
	/// being made it would never end (a UILayerStack's new UIStack holds new UILayerStacks): such a reference
	/// must be given.</summary>
	static void Loops(Type _type, List<Type> _path, Component _c)
	{
		if (_path.Contains(_type))
			throw new ArgumentException("wiring " + _path[0].Name + " comes back to " + _type.Name + ": give its references");
		_path.Add(_type);
		foreach (FieldInfo field in _type.GetFields())
		{
			Type type = field.FieldType.IsArray ? field.FieldType.GetElementType() : field.FieldType;
			if (type.Assembly == typeof(GameEngine).Assembly && typeof(Component).IsAssignableFrom(type) && (_c == null || field.GetValue(_c) == null)
				&& (field.FieldType.IsArray || !Boot.built.Exists(b => type.IsInstanceOfType(b))))
				Loops(type, _path, null);
		}
		_path.Remove(_type);
	}
}

/// <summary>Stand-in for the NGUI button feedback (colour, tween) that a scene puts where OnSelect arrives: prints it.</summary>
public class Echo : MonoBehaviour
{
	void OnSelect(bool _selected)
	{
		Debug.Log("[OnSelect " + name + "] " + _selected);
	}
}
