/*
 * Binds a VirtualBille's logical state to a Unity scene object. Two constructors clone the type's
 * pattern prefab and one adopts a GameObject it is given. Each then finds the root object's child
 * "bille", whose renderer holds the materials. The resize, moveTo and setNumber overrides call the
 * base first, then push the new diameter, position or number to the transform and renderer.
 * Material slot 0 holds the body, slot 1 the border and slot 2 the digit or bomb overlay, each in
 * a size variant chosen from the diameter.
 */
using UnityEngine;
public class Bille : VirtualBille
{
	/// <summary>
	/// Used as the fixed Y scale in resize and, in MovingBille, as the default diameter.
	/// </summary>
	public static float DEFAULT_SCALE = 4f;
	
	protected GameObject __gameObject;
	
	protected GameObject __textureObject;
	
	public Bille( string _name, TypeBille _typeBille) : base( _name, _typeBille)
	{
		__gameObject = (GameObject)GameObject.Instantiate( TypeBillesInfos.GetBillePattern( _typeBille));
		__gameObject.name = _name;
		// The path lookup searches a root object by _name, so it depends on the rename on the line
		// above.
		__textureObject = GameObject.Find( "/" + _name + "/bille");
	}
	
	public Bille( string _name, float _diametre, float _x, float _z, int _number, int _initialNumber, TypeBille _typeBille) : base( _name, _typeBille)
	{
		__gameObject = (GameObject)GameObject.Instantiate( TypeBillesInfos.GetBillePattern( _typeBille));
		__gameObject.name = _name;
		__textureObject = GameObject.Find( "/" + _name + "/bille");
		
		this.__x = _x;
		this.__z = _z;
		// Only X and Z come from the arguments; Y keeps the prefab's height.
		__gameObject.transform.position = new Vector3( __x, __gameObject.transform.position.y, __z);
		__number = _number;
		__initialNumber = _initialNumber;
		
		// resize runs last because it reads __typeBille and __number to pick the textures and the
		// digit.
		resize( _diametre);
	}
	
	public Bille( GameObject _go, string _name, float _diametre, float _x, float _z, int _number, int _initialNumber, TypeBille _typeBille) : base( _name, _typeBille)
	{
		__gameObject = _go;
		// The adopted object must already sit at the root under _name for this lookup to find its
		// child.
		__textureObject = GameObject.Find( "/" + _name + "/bille");
		
		this.__x = _x;
		this.__z = _z;
		__gameObject.transform.position = new Vector3( __x, __gameObject.transform.position.y, __z);
		__number = _number;
		__initialNumber = _initialNumber;
		
		resize( _diametre);
	}
	
	public override void resize( float _diametre)
	{
		base.resize( _diametre);
		
		// The diameter drives X and Z while Y stays at DEFAULT_SCALE, e.g. a diameter of 8 gives a
		// scale of (8, 4, 8).
		__gameObject.transform.localScale = new Vector3( __diametre, DEFAULT_SCALE, __diametre);
		updateTexture();
		updateChiffreDisplay();
	}
	
	public override void moveTo( float _x, float _z)
	{
		base.moveTo( _x, _z);
		__gameObject.transform.position = new Vector3( __x, __gameObject.transform.position.y, __z);
	}
	
	public override void setNumber( int _value)
	{
		base.setNumber( _value);
		updateChiffreDisplay();
	}
	
	protected void updateChiffreDisplay()
	{
		// Classic types draw their number in slot 2, bombs draw the bomb texture in opaque white,
		// and other types hide slot 2 with a fully transparent colour; a classic ball whose number
		// is 0 or less leaves slot 2 as it was.
		if( TypeBillesInfos.IsClassicBille( __typeBille))
		{
			if( __number > 0)
			{
				string chiffre = "chiffre_" + __number;
				// Bands: below 5 gives _64, below 10 gives _128, up to and including 20 gives
				// _256, above gives _512; e.g. number 3 at diameter 12 gives "chiffre_3_256".
				if( __diametre < 5f)
				{
					chiffre += "_64";
				}
				else if( __diametre < 10f)
				{
					chiffre += "_128";
				}
				else if( __diametre <= 20f)
				{
					chiffre += "_256";
				}
				else if( __diametre > 20f)
				{
					chiffre += "_512";
				}
				
				// The whole array is read, edited and assigned back; the renderer must have at
				// least three material slots.
				Material[] myMaterials = __textureObject.renderer.materials;
				myMaterials[2].mainTexture = TypeBillesInfos.GetChiffre( chiffre);
				myMaterials[2].color = TypeBillesInfos.GetChiffreColor( __typeBille);
				__textureObject.renderer.materials = myMaterials;
			}
		}
		else if( __typeBille == TypeBille.BOMBE)
		{
			Material[] myMaterials = __textureObject.renderer.materials;
			myMaterials[2].mainTexture = TypeBillesInfos.GetBombe();
			myMaterials[2].color = new Color( 1f, 1f, 1f, 1f);
			__textureObject.renderer.materials = myMaterials;
		}
		else
		{
			Material[] myMaterials = __textureObject.renderer.materials;
			myMaterials[2].color = Color.clear;
			__textureObject.renderer.materials = myMaterials;
		}
	}
	
	protected void updateTexture()
	{
		string billeTexure = TypeBillesInfos.GetBilleTexture( __typeBille);
		string bordTexture = TypeBillesInfos.GetBordTexture( __typeBille);
		
		// Same size bands as the digit, applied to both the body and border texture names.
		if( __diametre < 5f)
		{
			billeTexure += "_64";
			bordTexture += "_64";
		}
		else if( __diametre < 10f)
		{
			billeTexure += "_128";
			bordTexture += "_128";
		}
		else if( __diametre <= 20f)
		{
			billeTexure += "_256";
			bordTexture += "_256";
		}
		else if( __diametre > 20f)
		{
			billeTexure += "_512";
			bordTexture += "_512";
		}
	
		Material[] myMaterials = __textureObject.renderer.materials;
		myMaterials[0].mainTexture = TypeBillesInfos.GetTexture( billeTexure);
		myMaterials[0].color = TypeBillesInfos.GetBilleColor( __typeBille);
		myMaterials[1].mainTexture = TypeBillesInfos.GetBords( bordTexture);
		myMaterials[1].color = TypeBillesInfos.GetBordsColor( __typeBille);
		__textureObject.renderer.materials = myMaterials;
	}
	
	/// <summary>
	/// Tags the ball and turns off its collider but leaves it in the scene; destroy also tags it
	/// and removes it at frame end, and destroyImmediate removes it at once without tagging.
	/// </summary>
	public void willDestroy()
	{
		__gameObject.tag = "destroyed";
		__gameObject.collider.enabled = false;
	}
	
	public void destroy()
	{
		__gameObject.tag = "destroyed";
		GameObject.Destroy( __gameObject);
	}
	
	public void destroyImmediate()
	{
		GameObject.DestroyImmediate( __gameObject);
	}
	
	public override Vector3 getPosition()
	{
		// Reads the transform rather than __x and __z, so Y is the scene height.
		return __gameObject.transform.position;
	}
	
	public bool isBomb()
	{
		return __typeBille == TypeBille.BOMBE;
	}
	
	public bool isRetard()
	{
		return __typeBille == TypeBille.RETARDEMENT;
	}
	
	public GameObject getGameObject()
	{
		return __gameObject;
	}
	
	public GameObject getTextureObject()
	{
		return __textureObject;
	}
}
