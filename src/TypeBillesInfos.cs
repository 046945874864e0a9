/*
 * Builds static per-type tables (template object, texture and bords texture names, CHIFFRE, Bille
 * and bords colours, NB_COUPS count) and loads the textures of four Resources folders into
 * name-keyed dictionaries. Init must run before any getter, as every table starts null. The
 * getters index directly, so an unknown type or name throws KeyNotFoundException.
 * GetTypeFromString turns strings into types, and GetNbPoints turns an initial number into a
 * score.
 */
using UnityEngine;
using System.Collections.Generic;

public class TypeBillesInfos
{
	protected static Dictionary<TypeBille, GameObject> PATTERN_BILLES;
	protected static Dictionary<TypeBille, string> TEXTURE_BILLES;
	protected static Dictionary<TypeBille, string> TEXTURE_BORDS;
	protected static Dictionary<TypeBille, Color> CHIFFRE_COLOR;
	protected static Dictionary<TypeBille, Color> BILLE_COLOR;
	protected static Dictionary<TypeBille, Color> BORDS_COLOR;
	protected static Dictionary<TypeBille, int> NB_COUPS;
	
	protected static Dictionary<string, Texture2D> TEXTURES_BILLES;
	protected static Dictionary<string, Texture2D> TEXTURES_BORDS;
	protected static Dictionary<string, Texture2D> TEXTURES_CHIFFRES;
	protected static Dictionary<string, Texture2D> TEXTURES_BOMBES;
	
	protected static GameObject PATTERN_BONUS;
	protected static GameObject PATTERN_BORDS_ONLY;
	
	public static void Init()
	{
		PATTERN_BILLES = new Dictionary<TypeBille, GameObject>();
		// GameObject.Find returns only active objects, so the template paths must be active when
		// Init runs; otherwise the entry is null and later use of it throws. All seven types look
		// up the same template path.
		PATTERN_BILLES.Add(TypeBille.CLASSIQUE_3, GameObject.Find("PatternBilles/DefaultBille"));
		PATTERN_BILLES.Add(TypeBille.CLASSIQUE_5, GameObject.Find("PatternBilles/DefaultBille"));
		PATTERN_BILLES.Add(TypeBille.CLASSIQUE_7, GameObject.Find("PatternBilles/DefaultBille"));
		PATTERN_BILLES.Add(TypeBille.CLASSIQUE_LOT, GameObject.Find("PatternBilles/DefaultBille"));
		PATTERN_BILLES.Add(TypeBille.BOMBE, GameObject.Find("PatternBilles/DefaultBille"));
		PATTERN_BILLES.Add(TypeBille.RETARDEMENT, GameObject.Find("PatternBilles/DefaultBille"));
		PATTERN_BILLES.Add(TypeBille.DESTRUCTRICE, GameObject.Find("PatternBilles/DefaultBille"));
		
		TEXTURE_BILLES = new Dictionary<TypeBille, string>();
		TEXTURE_BILLES.Add(TypeBille.CLASSIQUE_3, "bille_blanche");
		TEXTURE_BILLES.Add(TypeBille.CLASSIQUE_5, "bille_blanche");
		TEXTURE_BILLES.Add(TypeBille.CLASSIQUE_7, "bille_blanche");
		TEXTURE_BILLES.Add(TypeBille.CLASSIQUE_LOT, "bille_blanche");
		TEXTURE_BILLES.Add(TypeBille.BOMBE, "bille_blanche");
		TEXTURE_BILLES.Add(TypeBille.RETARDEMENT, "bille_blanche");
		TEXTURE_BILLES.Add(TypeBille.DESTRUCTRICE, "bille_blanche");
		
		TEXTURE_BORDS = new Dictionary<TypeBille, string>();
		TEXTURE_BORDS.Add(TypeBille.CLASSIQUE_3, "bille_bords");
		TEXTURE_BORDS.Add(TypeBille.CLASSIQUE_5, "bille_bords");
		TEXTURE_BORDS.Add(TypeBille.CLASSIQUE_7, "bille_bords");
		TEXTURE_BORDS.Add(TypeBille.CLASSIQUE_LOT, "bille_bords");
		// BOMBE and RETARDEMENT get a different bords texture name from the other types.
		TEXTURE_BORDS.Add(TypeBille.BOMBE, "bille_bords_pleins");
		TEXTURE_BORDS.Add(TypeBille.RETARDEMENT, "bille_bords_pleins");
		TEXTURE_BORDS.Add(TypeBille.DESTRUCTRICE, "bille_bords");
		
		CHIFFRE_COLOR = new Dictionary<TypeBille, Color>();
		CHIFFRE_COLOR.Add(TypeBille.CLASSIQUE_3, Color.white);
		CHIFFRE_COLOR.Add(TypeBille.CLASSIQUE_5, Color.white);
		CHIFFRE_COLOR.Add(TypeBille.CLASSIQUE_7, Color.white);
		CHIFFRE_COLOR.Add(TypeBille.CLASSIQUE_LOT, Color.white);
		CHIFFRE_COLOR.Add(TypeBille.BOMBE, Color.white);
		// Only RETARDEMENT has a tinted CHIFFRE colour, the same colour its Bille and
		// CLASSIQUE_3's Bille use.
		CHIFFRE_COLOR.Add(TypeBille.RETARDEMENT, new Color(120f / 255, 206f / 255, 37f / 255));
		CHIFFRE_COLOR.Add(TypeBille.DESTRUCTRICE, Color.white);
		
		BILLE_COLOR = new Dictionary<TypeBille, Color>();
		BILLE_COLOR.Add(TypeBille.CLASSIQUE_3, new Color(120f / 255, 206f / 255, 37f / 255));
		BILLE_COLOR.Add(TypeBille.CLASSIQUE_5, new Color(245f / 255, 129 / 255f, 28 / 255f));
		BILLE_COLOR.Add(TypeBille.CLASSIQUE_7, new Color(241f / 255, 56f / 255, 28f / 255));
		BILLE_COLOR.Add(TypeBille.CLASSIQUE_LOT, new Color(61f / 255, 62 / 255f, 46 / 255f));
		BILLE_COLOR.Add(TypeBille.BOMBE, new Color(60f / 255, 60f / 255, 57f / 255));
		BILLE_COLOR.Add(TypeBille.RETARDEMENT, new Color(120f / 255, 206f / 255, 37f / 255));
		BILLE_COLOR.Add(TypeBille.DESTRUCTRICE, Color.white);
		
		BORDS_COLOR = new Dictionary<TypeBille, Color>();
		BORDS_COLOR.Add(TypeBille.CLASSIQUE_3, Color.white);
		BORDS_COLOR.Add(TypeBille.CLASSIQUE_5, Color.white);
		BORDS_COLOR.Add(TypeBille.CLASSIQUE_7, Color.white);
		BORDS_COLOR.Add(TypeBille.CLASSIQUE_LOT, Color.white);
		BORDS_COLOR.Add(TypeBille.BOMBE, Color.white);
		BORDS_COLOR.Add(TypeBille.RETARDEMENT, Color.white);
		BORDS_COLOR.Add(TypeBille.DESTRUCTRICE, Color.white);
		
		// GetNbPoints does not read these counts; it scores from the initial number passed to it.
		NB_COUPS = new Dictionary<TypeBille, int>();
		NB_COUPS.Add(TypeBille.CLASSIQUE_3, 3);
		NB_COUPS.Add(TypeBille.CLASSIQUE_5, 5);
		NB_COUPS.Add(TypeBille.CLASSIQUE_7, 7);
		NB_COUPS.Add(TypeBille.CLASSIQUE_LOT, 10);
		NB_COUPS.Add(TypeBille.BOMBE, 1);
		NB_COUPS.Add(TypeBille.RETARDEMENT, 3);
		NB_COUPS.Add(TypeBille.DESTRUCTRICE, 1);
		
		// LOAD THE TEXTURES
		TEXTURES_BILLES = new Dictionary<string, Texture2D>();
		// Each asset found is cast to Texture2D, so a non-texture asset in the folder throws
		// InvalidCastException, and two assets with the same name make Add throw
		// ArgumentException. Folder names are relative to any Resources folder.
		foreach(Object o in Resources.LoadAll("billes"))
		{
			TEXTURES_BILLES.Add(o.name, (Texture2D)o);
		}
		
		TEXTURES_BORDS = new Dictionary<string, Texture2D>();
		foreach(Object o in Resources.LoadAll("bords"))
		{
			TEXTURES_BORDS.Add(o.name, (Texture2D)o);
		}
		
		TEXTURES_CHIFFRES = new Dictionary<string, Texture2D>();
		foreach(Object o in Resources.LoadAll("chiffres"))
		{
			TEXTURES_CHIFFRES.Add(o.name, (Texture2D)o);
		}
		
		TEXTURES_BOMBES = new Dictionary<string, Texture2D>();
		foreach(Object o in Resources.LoadAll("bombe"))
		{
			TEXTURES_BOMBES.Add(o.name, (Texture2D)o);
		}
		
		// The bonus and bords-only templates are fetched the same way and are null if their paths
		// are not found.
		PATTERN_BONUS = GameObject.Find("PatternBonus/Bonus_1");
		PATTERN_BORDS_ONLY = GameObject.Find("PatternBord/DefaultBord");
		
		// Frees loaded assets that nothing references any more; the textures stay loaded because
		// the dictionaries hold them.
		Resources.UnloadUnusedAssets();
	}
	
	public static GameObject GetBillePattern(TypeBille _typeBille)
	{
		return PATTERN_BILLES[_typeBille];
	}
	
	public static string GetBilleTexture(TypeBille _typeBille)
	{
		return TEXTURE_BILLES[_typeBille];
	}
	
	public static string GetBordTexture(TypeBille _typeBille)
	{
		return TEXTURE_BORDS[_typeBille];
	}
	
	public static Color GetChiffreColor(TypeBille _typeBille)
	{
		return CHIFFRE_COLOR[_typeBille];
	}
	
	public static void SetBillesRotation(float _rotation)
	{
		// Several entries hold the same object, which is then set repeatedly to the same value.
		// eulerAngles is world rotation, so each template faces _rotation degrees about Y with no
		// tilt, whatever its parent.
		foreach(GameObject v in PATTERN_BILLES.Values)
		{
			v.transform.eulerAngles = new Vector3(0, _rotation, 0);
		}
	}
	
	public static int GetNbCoups(TypeBille _typeBille)
	{
		return NB_COUPS[_typeBille];
	}
	
	public static bool IsClassicBille(TypeBille _typeBille)
	{
		// RETARDEMENT counts as classic here, while BOMBE and DESTRUCTRICE do not.
		return _typeBille == TypeBille.CLASSIQUE_3 || _typeBille == TypeBille.CLASSIQUE_5 || _typeBille == TypeBille.CLASSIQUE_7 || _typeBille == TypeBille.CLASSIQUE_LOT || _typeBille == TypeBille.RETARDEMENT;
	}
	
	public static Color GetBilleColor(TypeBille _typeBille)
	{
		return BILLE_COLOR[_typeBille];
	}
	
	public static Color GetBordsColor(TypeBille _typeBille)
	{
		return BORDS_COLOR[_typeBille];
	}
	
	public static Texture2D GetTexture(string _name)
	{
		// The name must match an asset loaded from the billes folder, such as one returned by
		// GetBilleTexture; GetBords and GetChiffre work the same way on their own folders.
		return TEXTURES_BILLES[_name];
	}
	
	public static Texture2D GetBords(string _name)
	{
		return TEXTURES_BORDS[_name];
	}
	
	public static Texture2D GetChiffre(string _name)
	{
		return TEXTURES_CHIFFRES[_name];
	}
	
	public static Texture2D GetBombe()
	{
		// The bombe folder must contain an asset with this exact name.
		return TEXTURES_BOMBES["bombe_texture"];
	}
	
	public static TypeBille GetTypeFromString(string _type)
	{
		// Unknown strings, and null, fall through every case and give CLASSIQUE_3.
		TypeBille res = TypeBille.CLASSIQUE_3;
		
		switch(_type)
		{
			case "classic3" : res = TypeBille.CLASSIQUE_3; break;
			case "classic5" : res = TypeBille.CLASSIQUE_5; break;
			case "classic7" : res = TypeBille.CLASSIQUE_7; break;
			case "classicLot" : res = TypeBille.CLASSIQUE_LOT; break;
			case "bomb" : res = TypeBille.BOMBE; break;
			case "retard" : res = TypeBille.RETARDEMENT; break;
			case "destruct" : res = TypeBille.DESTRUCTRICE; break;
		}
		
		return res;
	}
	
	public static GameObject GetBonusPattern()
	{
		return PATTERN_BONUS;
	}
	
	public static GameObject GetBordPattern()
	{
		return PATTERN_BORDS_ONLY;
	}
	
	/// <summary>
	/// Scores classic types from their initial number: up to 3 they score that number, and above 3
	/// they score 3 plus 2 per extra number. RETARDEMENT always scores 1, and BOMBE and
	/// DESTRUCTRICE score 0.
	/// </summary>
	public static int GetNbPoints(TypeBille _typeBille, int _initialNumber)
	{
		int res = 0;
		
		if(IsClassicBille(_typeBille))
		{
			if(_typeBille == TypeBille.RETARDEMENT)
			{
				res = 1;
			}
			else
			{
				if(_initialNumber <= 3)
				{
					res = _initialNumber;
				}
				else
				{
					// For example, initial 5 gives 3 + 2*2 = 7, initial 7 gives 11 and initial 10
					// gives 17.
					res = 3 + (_initialNumber - 3) * 2;
				}
			}
		}
		else
		{
			res = 0;
		}
		
		return res;
	}
}
