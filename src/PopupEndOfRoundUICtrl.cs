/*
 * Fills the end-of-round popup. setContent sets the won or lost title and, on a loss, a message
 * prompt naming the opponent in capitals. updateContent shows the input only on a loss and the
 * received message and photo only on a win with non-empty text. publicLayout clears the message
 * and hides the input, but setContent resets that flag, so their order matters. sendMessage hands
 * the text to MultiUICtrl, and the callback sends "next" to the FSM.
 */
using UnityEngine;

public class PopupEndOfRoundUICtrl : PopupStandardUICtrl
{
	public UILocalize title;
	public UILabel score;
	public UIInput messageInput;
	public UILabel messageInputLabel;
	
	public MultiUICtrl multiUICtrl;
	
	public UILabel messageLabel;
	public UITexture messagePhoto;
	
	public GameObject shareButton;
	
	protected bool __won;
	
	protected bool __isPublic = false;
	

	private string messageLabelContent = string.Empty;

    public void setContent( bool _won, string _score, string _adversaireName)
    {
		__isPublic = false;
		
		__won = _won;

        if (_won) {
            title.key = "multi_won_round";
        }
        else {
            title.key = "multi_lost_round";
            messageLabelContent = Localization.instance.Get("common_leave_message");
            messageLabelContent = messageLabelContent.Replace("[player]", _adversaireName.ToUpper());
            messageInputLabel.text = messageLabelContent;
        }
        title.Localize();

		messageInput.text = string.Empty;
        this.score.text = _score;
    }
	
	protected void updateContent()
	{
		if( __won)
		{
			NGUITools.SetActive( messageInput.gameObject, false);
			NGUITools.SetActive( messageLabel.gameObject, !messageLabel.text.Equals( string.Empty));
			NGUITools.SetActive( messagePhoto.gameObject, messagePhoto.mainTexture != null && !messageLabel.text.Equals( string.Empty));
			
			NGUITools.SetActive( shareButton.gameObject, false);
		}
		else
		{
			// The public check below overrides this and hides the input again.
			NGUITools.SetActive( messageInput.gameObject, true);
			NGUITools.SetActive( messageLabel.gameObject, false);
			NGUITools.SetActive( messagePhoto.gameObject, false);
			NGUITools.SetActive( shareButton.gameObject, false);

			messageInputLabel.text = messageLabelContent;
			messageInput.text = string.Empty;
		}
		
		if( __isPublic)
		{
			NGUITools.SetActive( messageInput.gameObject, false);
		}
	}
	
	public void setMessage( string _message, Texture _photo)
	{
		messageLabel.text = _message;
		messagePhoto.mainTexture = _photo;
	}
	
	public void cleanMessage()
	{
		messageLabel.text = string.Empty;
		messageInput.text = string.Empty;
		messagePhoto.mainTexture = null;
		NGUITools.SetActive( messageLabel.gameObject, false);
		NGUITools.SetActive( messagePhoto.gameObject, false);
	}
	
	public void publicLayout()
	{
		cleanMessage();
		__isPublic = true;
		
		NGUITools.SetActive( messageInput.gameObject, false);
	}

	public void sendMessage()
	{
		multiUICtrl.sendMessageToOpponent( messageInput.text, endSendMessage);
	}
	
	protected void endSendMessage( object _object)
	{
		multiUICtrl.hideLoading();
		getFSM().SendEvent( "next");
	}
}
