using UnityEngine;

/// <summary>
/// Remote picture that also stores every texture it downloads in the shared holder under userId.
/// </summary>
public class UIUserPicture : UIRemoteTexture {
	public string userId;
	
	public void setTexture(Texture2D _texture, bool ignoreHolder){
		UserTextureHolder holder = UserTextureHolder.GetInstance();
		if(!ignoreHolder)
			holder.addTexture(userId, _texture);
		base.setTexture(_texture);
	}
	
	public void loadTexture(){
		base.setTexture(UserTextureHolder.GetInstance().getTexture(userId));
	}
	
	public override void setTexture(Texture2D _texture){
		setTexture(_texture, true);
	}
	
	public void getTexture(string _url){
		
		HTTPManager.getInstance().doGet(_url, HTTPManager.HTTPReturnType.IMAGE, parseTexture);
	}
	
	protected void parseTexture(object _object){
		if(_object != null){
			((Texture2D)_object).Compress(false);
			setTexture((Texture2D)_object, false);
		}
	}
}
