// Stand-in for the Unity player's scene files: builds, as the editor would have saved them, the
// generic level that every level name loads and the test scene of the code's own launcher.
using UnityEngine;

public static class Scenes
{
	// The enclosed field: x from -FieldHalfWidth to FieldHalfWidth, z from 0 to FieldDepth.
	public const float FieldHalfWidth = 16f;
	public const float FieldDepth = 60f;

	/// <summary>Every level name the code loads gets the same generic enclosed field.</summary>
	public static void Register()
	{
		Application.levelLoader = Level;
	}

	/// <summary>What outlives the levels: the game camera and the patterns that the engine clones, kept well
	/// away from the field (the engine reads the patterns once, when it is built).</summary>
	public static void Shared()
	{
		GameObject camera = Node("GameCamera", null, new Vector3(0, 10, FieldDepth / 2));
		camera.transform.eulerAngles = new Vector3(90, 0, 0);
		camera.AddComponent<Camera>().orthographicSize = FieldDepth / 2;

		Marble(Node("PatternBilles", null, new Vector3(0, 0, -1000)).transform, "DefaultBille", Vector3.zero, 4, true);
		GameObject bonus = Node("Bonus_1", Node("PatternBonus", null, new Vector3(0, 0, -2000)).transform, Vector3.zero);
		bonus.layer = LayerMask.NameToLayer("bonus");
		SphereCollider bonusCollider = bonus.AddComponent<SphereCollider>();
		bonusCollider.radius = 2.1805f;
		bonusCollider.isTrigger = true;
		bonus.AddComponent<BonusTrigger>();
		Node("bille", bonus.transform, Vector3.zero).AddComponent<MeshRenderer>().materials = Materials(1);
		GameObject bord = Node("DefaultBord", Node("PatternBord", null, new Vector3(0, 0, -3000)).transform, Vector3.zero);
		Node("bille", bord.transform, Vector3.zero).AddComponent<MeshRenderer>().materials = Materials(1);
	}

	/// <summary>The generic level: what the code looks up by name in a level scene, all under Terrain.</summary>
	public static void Level(string _name)
	{
		Transform terrain = Node("Terrain", null, Vector3.zero).transform;
		Node("P1", terrain, Vector3.zero);
		Node("P2", terrain, Vector3.zero);
		GameObject zoom = Node("ZoomObject", terrain, new Vector3(0, -1, FieldDepth / 2));
		zoom.transform.localScale = new Vector3(FieldHalfWidth * 2, 1, FieldDepth);
		zoom.AddComponent<MeshRenderer>();
		Transform touchZone = Node("TouchZone", terrain, Vector3.zero).transform;
		Node("Pt1", touchZone, new Vector3(0, 0, 6));
		Node("Pt2", touchZone, new Vector3(0, 0, FieldDepth - 6)).transform.eulerAngles = new Vector3(0, 180, 0);

		Transform canons = Node("Canons", terrain, Vector3.zero).transform;
		Canon(canons, "P1", new Vector3(0, 0, 1), 0);
		Canon(canons, "P2", new Vector3(0, 0, FieldDepth - 1), 180);

		// Walls on layer Bords, and the pit along the bottom edge: -transform.right points into the field.
		Transform bords = Node("Bords", terrain, Vector3.zero).transform;
		Wall(bords, "Left", new Vector3(-FieldHalfWidth - 1, 0, FieldDepth / 2), new Vector3(2, 10, FieldDepth + 4), "Bords");
		Wall(bords, "Right", new Vector3(FieldHalfWidth + 1, 0, FieldDepth / 2), new Vector3(2, 10, FieldDepth + 4), "Bords");
		Wall(bords, "Top", new Vector3(0, 0, FieldDepth + 1), new Vector3(FieldHalfWidth * 2 + 4, 10, 2), "Bords");
		GameObject death = Wall(terrain, "DeathTrigger", new Vector3(0, 0, -1), new Vector3(2, 10, FieldHalfWidth * 2), "DeathTrigger");
		death.transform.eulerAngles = new Vector3(0, 90, 0);
		death.GetComponent<BoxCollider>().isTrigger = true;
		death.AddComponent<DeathTrigger>();

		// Marbles placed in the scene, named as GameEngine.loadStaticBilles reads them.
		Transform statics = Node("StaticBilles", terrain, Vector3.zero).transform;
		Marble(statics, "Bille_classic3_1_1", new Vector3(-8, 0, 40), 4, false);
		Marble(statics, "Bille_classic3_2_1", new Vector3(0, 0, 42), 4, false);
		Marble(statics, "Bille_classic3_3_1", new Vector3(8, 0, 40), 4, false);
		Marble(statics, "Bille_classic3_4_2", new Vector3(-4, 0, 50), 4, false);
		Marble(statics, "Bille_classic5_5_5", new Vector3(4, 0, 50), 4, false);
		if (_name.StartsWith("multi_level_"))
			MultiPrefabs.Halves(terrain);
	}

	/// <summary>The code's own test launcher on the generic level, with the sound manager that every shot uses.</summary>
	public static void Launcher()
	{
		Shared();
		Level("launcher");
		Sounds();
		new GameObject("Launcher").AddComponent<Launcher>();
	}

	public static SoundsManager Sounds()
	{
		SoundsManager sounds = new GameObject("SoundsManager").AddComponent<SoundsManager>();
		foreach (System.Reflection.FieldInfo field in typeof(SoundsManager).GetFields())
		{
			if (field.FieldType == typeof(AudioClip))
				field.SetValue(sounds, new AudioClip { name = field.Name });
		}
		return sounds;
	}

	static void Canon(Transform _parent, string _name, Vector3 _position, float _heading)
	{
		Transform ptCanon = Node("PtCanon", Node(_name, _parent, _position).transform, Vector3.zero).transform;
		ptCanon.eulerAngles = new Vector3(0, _heading, 0);
		Transform canon = Node("Canon", ptCanon, Vector3.zero).transform;
		Node("ExtremiteCanon", canon, new Vector3(0, 0, 3));
		Node("Meche", Node("Cylinder", canon, Vector3.zero).transform, new Vector3(0, 1, -1)).AddComponent<ParticleSystem>();
	}

	static GameObject Wall(Transform _parent, string _name, Vector3 _position, Vector3 _size, string _layer)
	{
		GameObject wall = Node(_name, _parent, _position);
		wall.layer = LayerMask.NameToLayer(_layer);
		wall.transform.localScale = _size;
		wall.AddComponent<BoxCollider>();
		return wall;
	}

	/// <summary>A marble as the marble prefab holds it: a sphere, and a "bille" child with its body, rim and number materials.</summary>
	public static GameObject Marble(Transform _parent, string _name, Vector3 _position, float _diametre, bool _moving)
	{
		GameObject marble = Node(_name, _parent, _position);
		marble.transform.localScale = new Vector3(_diametre, Bille.DEFAULT_SCALE, _diametre);
		marble.AddComponent<SphereCollider>().radius = 0.5f;
		if (_moving)
		{
			marble.AddComponent<Rigidbody>();
			marble.AddComponent<CollisionTrigger>();
		}
		Node("bille", marble.transform, Vector3.zero).AddComponent<MeshRenderer>().materials = Materials(3);
		return marble;
	}

	static Material[] Materials(int _count)
	{
		Material[] materials = new Material[_count];
		for (int i = 0; i < _count; i++)
			materials[i] = new Material(Shader.Find("Diffuse"));
		return materials;
	}

	internal static GameObject Node(string _name, Transform _parent, Vector3 _localPosition)
	{
		return Node(_name, _parent, _localPosition, Vector3.one);
	}

	internal static GameObject Node(string _name, Transform _parent, Vector3 _localPosition, Vector3 _scale)
	{
		GameObject go = new GameObject(_name);
		go.transform.parent = _parent;
		go.transform.localPosition = _localPosition;
		go.transform.localScale = _scale;
		return go;
	}
}
