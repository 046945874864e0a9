/*
 * Fills and lays out the end-of-game popup of a multiplayer match. setContent picks the won or
 * lost title, builds the leave-a-message prompt for a loss and wires the two buttons. With a
 * rematch id they call rematch and duck with that id; without one they call rematch with an empty
 * id and close. updateContent shows or hides the input, received message, photo, congratulation
 * icon and add-friend block from the won, rematch and public flags. Actions go through MultiUICtrl
 * and end by sending events to the FSM.
 */
using UnityEngine;

public class PopupEndOfGameUICtrl : PopupStandardUICtrl
{
	public UILocalize title;
	public UILabel score;
	public UIInput messageInput;
	public UILabel messageInputLabel;
	public UILabel messageLabel;
	public UITexture messagePhoto;
	
	public GameObject rematchButton;
	public UILabel rematchButtonLabel;
	public UISendMessage rematchsendMessage;
	
	public GameObject quitButton;
	public UILabel quitButtonLabel;
	public UISendMessage quitsendMessage;
	
	public GameObject shareButton;
	
	public MultiUICtrl multiUICtrl;
	public UILabel rematchProposition;
	
	public GameObject addFriendContainer;
	public UILabel addFriendLabel;
	
	public GameObject iconCongrats;
	
	protected bool __won;
	
	protected bool __rematch;
	
	protected bool __isPublic = false;
	

	private string messageLabelContent = string.Empty;

    /// <summary>
    /// _rematchId must not be null, and an empty one means no rematch offer; __isPublic is reset
    /// here, so publicLayout must come after this call.
    /// </summary>
    public void setContent( bool _won, string _score, string _adversaireName, string _rematchId)
    {
		__isPublic = false;
		
		__won = _won;

        if (_won) {
            title.key = "multi_won_game";
        }
        else {
            // The prompt is rebuilt only on a loss; after a win the previous prompt text stays.
            title.key = "multi_lost_game";
            messageLabelContent = Localization.instance.Get("common_leave_message");
            messageLabelContent = messageLabelContent.Replace("[player]", _adversaireName.ToUpper());
            messageInputLabel.text = messageLabelContent;
        }
        title.Localize();

        score.text = _score;
		addFriendLabel.text = Localization.instance.Get( "multi_add_friend").Replace( "[player]", _adversaireName);
		
		if( !_rematchId.Equals( string.Empty))
		{
			rematchProposition.text = Localization.instance.Get( "multi_askRematch").Replace( "[player]", _adversaireName);
			rematchButtonLabel.text = Localization.instance.Get( "multi_button_play");
			quitButtonLabel.text = Localization.instance.Get( "multi_button_duck");
			rematchsendMessage.function = "rematch";
			rematchsendMessage.param = _rematchId;
			__rematch = true;
			quitsendMessage.function = "duck";
			quitsendMessage.param = _rematchId;
		}
		else
		{
			rematchButtonLabel.text = Localization.instance.Get( "multi_button_rematch");
			quitButtonLabel.text = Localization.instance.Get( "multi_button_giveup");
			rematchProposition.text = string.Empty;
			__rematch = false;
			rematchsendMessage.function = "rematch";
			rematchsendMessage.param = string.Empty;
			quitsendMessage.function = "close";
			quitsendMessage.param = string.Empty;
		}
		
		messageInput.text = string.Empty;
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
	
	/// <summary>
	/// Reads the flags left by setContent, setMessage and publicLayout.
	/// </summary>
	protected void updateContent()
	{
		if( __won)
		{
			NGUITools.SetActive( messageInput.gameObject, false);
			NGUITools.SetActive( shareButton.gameObject, false);
			NGUITools.SetActive( rematchProposition.gameObject, __rematch);

			NGUITools.SetActive( messageLabel.gameObject, !messageLabel.text.Equals( string.Empty));
			// The photo needs both a texture and a non-empty message.
			NGUITools.SetActive( messagePhoto.gameObject, messagePhoto.mainTexture != null && !messageLabel.text.Equals( string.Empty));
		
			// The congratulation icon shows only on a win with no message outside the public
			// layout.
			NGUITools.SetActive( iconCongrats, messageLabel.text.Equals( string.Empty) && !__isPublic);
		}
		else
		{
			NGUITools.SetActive( messageLabel.gameObject, false);
			NGUITools.SetActive( messagePhoto.gameObject, false);
			NGUITools.SetActive( rematchProposition.gameObject, false);
			NGUITools.SetActive( shareButton.gameObject, false);
			
			NGUITools.SetActive( iconCongrats, false);
			
			messageInputLabel.text = messageLabelContent;
			messageInput.text = string.Empty;
		}
		
		if( __isPublic)
		{
			NGUITools.SetActive( messageInput.gameObject, false);
			// Re-enables taps on the add-friend block, which addOpponentFriend turns off.
			addFriendContainer.collider.enabled = true;
		}

		NGUITools.SetActive( addFriendContainer, __isPublic);
	}
	
	public void rematch( string _id)
	{
		multiUICtrl.setGameId( _id);
		getFSM().SendEvent( "play_rematch");
	}
	
	public void duck( string _id)
	{
		multiUICtrl.setGameId( _id);
		getFSM().SendEvent( "duck");
	}
	
	public void sendMessage()
	{
		multiUICtrl.sendMessageToOpponent( messageInput.text, endSendMessage);
	}
	
	/// <summary>
	/// The callback ignores its result; it always hides loading and sends "next".
	/// </summary>
	protected void endSendMessage( object _object)
	{
		multiUICtrl.hideLoading();
		getFSM().SendEvent( "next");
	}
	
	public void addOpponentFriend()
	{
		// Taps stay off while the request is pending; addFriendResult changes only the label.
		addFriendContainer.collider.enabled = false;
		addFriendLabel.text = Localization.instance.Get( "multi_sending_friend");
		addFriendContainer.SendMessage( "OnActivate", true);
		multiUICtrl.addOpponentFriend();
	}
	
	public void addFriendResult( bool _result)
	{
		if( _result)
		{
			addFriendLabel.text = Localization.instance.Get( "multi_friend_added_ok");
		}
		else
		{
			addFriendLabel.text = Localization.instance.Get( "multi_friend_added_ko");
		}
	}
}
