/*
 * Shows a received message: setContent writes the title, text and photo into their widgets.
 */
using UnityEngine;

public class PopupShowMessageUICtrl : PopupStandardUICtrl
{

	public MultiUICtrl multiUICtrl;

	public UILabel title;
	public UILabel messageLabel;
	
	public UITexture photo;
	
	
    public void setContent( string _title, string _message, Texture _photo)
    {
        title.text = _title;
		messageLabel.text = _message;
		photo.mainTexture = _photo;
    }
}
