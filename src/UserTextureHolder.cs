using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Texture holder.
/// </summary>
public class UserTextureHolder
{	
	/// <summary>
	/// Lazily created store of player picture textures keyed by string id, seeded with
	/// "default_avatar".
	/// </summary>
	private static UserTextureHolder instance;
	
	// our setting DB
	protected Dictionary<string, Texture2D> __textures;
	
	// contructor
	UserTextureHolder()
	{
		__textures = new Dictionary<string, Texture2D>();
		
		__textures.Add("default_avatar",(Texture2D)Resources.Load("default_avatar"));
	}
	
	protected static object locker = new object ();
	public static UserTextureHolder GetInstance()
	{
		lock(locker)
		{
			if( instance==null )
				instance = new UserTextureHolder();
		}
		
		return instance;
	}
	
	// public methods
	public Texture2D getTexture(string _id)
	{
		// Throws KeyNotFoundException for an unknown id; call containTexture first.
		return __textures[_id];	// requiered texture > has to be checked first
	}
	
	public bool containTexture(string _id)
	{
		return __textures.ContainsKey(_id);
	}
	
	/// <summary>
	/// A null texture is ignored; an existing id is overwritten without destroying the old texture.
	/// </summary>
	public bool addTexture(string _id, Texture2D _texture)
	{
		bool result = false;
		
		if(_texture!=null)
		{
			_texture.Compress(false);	// optional: might be better to NOT compress gui's textures ?
			__textures[_id] = _texture;
			result = true;
		}
		
		return result;
	}
	
	public void flush()
	{	
		// unload all textures
		foreach( Texture2D tex in __textures.Values)
		{
			// Destroys every stored texture, the loaded "default_avatar" included, and clear
			// leaves the store empty without it.
			GameObject.Destroy(tex);
		}

		__textures.Clear();
	}
}
