// Stand-in for the level scenes' set pieces: builds one on the level as a scene would hold it, an object
// with its script, its collider (a trigger where the script waits for OnTriggerEnter), a body where the
// engine pushes it, and its fields wired as the inspector would (its own clips, textures, prefabs, a paired door).
using UnityEngine;

public static class SetPieces
{
	/// <summary>Places the set piece NAME at (x, 0, z), a root object named after it; a PortalDoor takes its
	/// paired door's x and z next, placed as NAME + "2".</summary>
	public static GameObject Place(string _name, params float[] _at)
	{
		Vector3 position = new Vector3(_at[0], 0, _at[1]);
		GameObject go;
		switch (_name)
		{
		case "Pong":
			go = Piece("Pong", null, position, new Vector3(8, 4, 2), "pong");
			go.AddComponent<BoxCollider>();
			Mover(go.AddComponent<Pong>(), position.z);
			return go;
		case "PacManEnemy":
			go = Piece("PacManEnemy", null, position, new Vector3(4, 4, 4), "pacman");
			go.AddComponent<SphereCollider>();
			PacManEnemy pacman = go.AddComponent<PacManEnemy>();
			pacman.eyes = Piece("eyes", go.transform, Vector3.zero, Vector3.one * 0.5f, "pacman_eyes");
			pacman.minZeyes = -0.2f;
			pacman.maxZeyes = 0.2f;
			Mover(pacman, position.z);
			return go;
		case "Pacmanbonus":
			go = Piece("Pacmanbonus", null, position, Vector3.one * 2, "pacman_bonus");
			go.AddComponent<SphereCollider>();
			go.AddComponent<Pacmanbonus>().soundsDestroy = Clip("pacman_bonus");
			return go;
		case "SonicCoins":
			go = Piece("SonicCoins", null, position, Vector3.one * 2, "sonic_coin");
			Trigger(go.AddComponent<SphereCollider>());
			go.AddComponent<SonicCoins>().soundsDestroy = Clip("sonic_coin");
			return go;
		case "SpaceInvaders":
			go = Piece("SpaceInvaders", null, position, new Vector3(4, 4, 3), "invader");
			go.renderer.materials = new Material[] { go.renderer.material, Look("invader_hit") };
			go.AddComponent<BoxCollider>();
			go.AddComponent<SpaceInvaders>().soundsDestroy = Clip("invader_hit");
			return go;
		case "MarioBlock":
			go = Piece("MarioBlock", null, position, Vector3.one * 4, "mario_block");
			// Turned to face the canon: the coins pop out of its far side, along its local -z.
			go.transform.eulerAngles = new Vector3(0, 180, 0);
			go.AddComponent<BoxCollider>();
			MarioBlock block = go.AddComponent<MarioBlock>();
			block.coins = Piece("coins", go.transform, Vector3.zero, Vector3.one, "mario_coins");
			block.sfx = Clip("mario_coins");
			return go;
		case "StreetFighterCar":
			return Car(position);
		case "PokeballPika":
			go = Piece("PokeballPika", null, position, Vector3.one * 3, "pokeball");
			go.AddComponent<SphereCollider>();
			PokeballPika pokeball = go.AddComponent<PokeballPika>();
			pokeball.pikaScream = Clip("pika_scream");
			// The thunder prefab takes itself away, as the game's own helpers do it.
			EngineLoop.BeginAssets();
			GameObject thunder = Piece("thunder", null, Vector3.zero, Vector3.one * 4, "thunder");
			thunder.AddComponent<StandardActions>();
			AutoSendMessage end = thunder.AddComponent<AutoSendMessage>();
			end.delay = 0.5f;
			end.message = "destroy";
			end.target = thunder;
			EngineLoop.EndAssets();
			pokeball.thunderEffect = thunder;
			return go;
		case "SpinSlotMachine":
			go = Piece("SpinSlotMachine", null, position, Vector3.one, null);
			Trigger(go.AddComponent<BoxCollider>()).size = new Vector3(9, 4, 4);
			SpinSlotMachine slot = go.AddComponent<SpinSlotMachine>();
			slot.rouleaux = new GameObject[3];
			for (int i = 0; i < 3; i++)
				slot.rouleaux[i] = Piece("rouleau_" + (i + 1), go.transform, new Vector3(3 * i - 3, 0, 0), new Vector3(2.5f, 1, 3.5f), "slot_reel");
			return go;
		case "PortalDoor":
			if (_at.Length < 4)
				throw new System.ArgumentException("a PortalDoor needs its paired door's X2 Z2");
			PortalDoor door = Door(_name, position), other = Door(_name + "2", new Vector3(_at[2], 0, _at[3]));
			door.otherDoor = other;
			other.otherDoor = door;
			return door.gameObject;
		case "ChronoTriggersDoor":
			go = Piece("ChronoTriggersDoor", null, position, Vector3.one * 4, "chrono_door");
			Trigger(go.AddComponent<SphereCollider>());
			go.AddComponent<ChronoTriggersDoor>().effect = Clip("chrono_door");
			return go;
		case "BustAMoveExplosion":
			return Bubbles(position);
		case "Jeton":
		case "Roulette":
			// The bodies that the engine pushes when the marble hits them, known by their names.
			go = Piece(_name, null, position, Vector3.one * (_name == "Jeton" ? 3 : 6), _name.ToLower());
			go.AddComponent<SphereCollider>();
			go.AddComponent<Rigidbody>();
			return go;
		default:
			throw new System.ArgumentException("no set piece " + _name);
		}
	}

	static void Mover(Pong _pong, float _z)
	{
		_pong.minZ = _z - 3;
		_pong.maxZ = _z + 3;
		_pong.speed = 5;
	}

	/// <summary>The bonus stage car: body, frame and two water jets under an unscaled root, so that the debris
	/// land around it in local units.</summary>
	static GameObject Car(Vector3 _position)
	{
		GameObject go = Piece("StreetFighterCar", null, _position, Vector3.one, null);
		Vector3 size = new Vector3(12, 4, 5);
		go.AddComponent<BoxCollider>().size = size;
		StreetFighterCar car = go.AddComponent<StreetFighterCar>();
		car.carrosserie = Piece("carrosserie", go.transform, Vector3.zero, size, "car");
		car.structure = Piece("structure", go.transform, Vector3.zero, size, "car_structure");
		car.water = Piece("water", go.transform, new Vector3(-4, 0, 0), Vector3.one * 2, "water");
		car.water2 = Piece("water2", go.transform, new Vector3(4, 0, 0), Vector3.one * 2, "water");
		car.hitSound = Clip("car_hit");
		car.etats = Textures("car_", 5);
		car.dead = Texture("car_dead");
		car.debrits = Textures("debris_", 3);
		car.wheel = Texture("wheel");
		EngineLoop.BeginAssets();
		car.debrit = Piece("debrit", null, Vector3.zero, Vector3.one, null);
		car.debrit.AddComponent<MeshRenderer>();
		car.debrit.AddComponent<StreetFighterDebrit>();
		EngineLoop.EndAssets();
		return go;
	}

	static PortalDoor Door(string _name, Vector3 _position)
	{
		GameObject go = Piece(_name, null, _position, Vector3.one * 4, "portal");
		Trigger(go.AddComponent<SphereCollider>());
		return go.AddComponent<PortalDoor>();
	}

	/// <summary>A row of five bubbles, each with its neighbours on either side and its explosion flip-book,
	/// off until the bubble pops, that takes the bubble away at the end of its loop.</summary>
	static GameObject Bubbles(Vector3 _position)
	{
		GameObject go = Piece("BustAMoveExplosion", null, _position, Vector3.one, null);
		BustAMoveExplosion[] bubbles = new BustAMoveExplosion[5];
		for (int i = 0; i < bubbles.Length; i++)
		{
			GameObject bubble = Piece("bubble_" + (i + 1), go.transform, new Vector3(2.2f * (i - 2), 0, 0), Vector3.one * 2, "bubble");
			bubble.AddComponent<SphereCollider>();
			bubble.AddComponent<StandardActions>();
			AnimatedTexture explosion = bubble.AddComponent<AnimatedTexture>();
			explosion.frames = Textures("explosion_", 4);
			explosion.onEnd = "destroy";
			explosion.enabled = false;
			bubbles[i] = bubble.AddComponent<BustAMoveExplosion>();
			bubbles[i].explosion = Clip("bubble_explosion");
		}
		for (int i = 0; i < bubbles.Length; i++)
		{
			System.Collections.Generic.List<GameObject> near = new System.Collections.Generic.List<GameObject>();
			if (i > 0)
				near.Add(bubbles[i - 1].gameObject);
			if (i < bubbles.Length - 1)
				near.Add(bubbles[i + 1].gameObject);
			bubbles[i].neighbors = near.ToArray();
		}
		return go;
	}

	/// <summary>A trigger, on the layer that the engine's overlap tests leave out, so that it does not stop a marble.</summary>
	static T Trigger<T>(T _collider) where T : Collider
	{
		_collider.isTrigger = true;
		_collider.gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");
		return _collider;
	}

	static GameObject Piece(string _name, Transform _parent, Vector3 _localPosition, Vector3 _scale, string _texture)
	{
		GameObject go = Scenes.Node(_name, _parent, _localPosition, _scale);
		if (_texture != null)
			go.AddComponent<MeshRenderer>().material = Look(_texture);
		return go;
	}

	static Material Look(string _texture)
	{
		Material material = new Material(Shader.Find("Diffuse"));
		material.mainTexture = Texture(_texture);
		return material;
	}

	static Texture2D Texture(string _name)
	{
		Texture2D texture = new Texture2D(1, 1);
		texture.name = _name;
		return texture;
	}

	static Texture2D[] Textures(string _prefix, int _count)
	{
		Texture2D[] textures = new Texture2D[_count];
		for (int i = 0; i < _count; i++)
			textures[i] = Texture(_prefix + (i + 1));
		return textures;
	}

	static AudioClip Clip(string _name)
	{
		return new AudioClip(_name, 1f);
	}
}
