/*
 * Asks the player to leave a message for the opponent at end of turn. setContent builds the prompt
 * with the opponent's name in capitals, and updateContent restores it with an empty input.
 * sendMessage passes the text to MultiUICtrl; the callback hides loading and sends "next" to the
 * FSM.
 */
using UnityEngine;

public class PopupEndOfTurnUICtrl : PopupStandardUICtrl
{
	public MultiUICtrl multiUICtrl;
	
	public UIInput messageInput;
	public UILabel messageLabel;
	
	 private string messageLabelContent = string.Empty;

    public void setContent(string _opponentName)
    {
        messageLabelContent = Localization.instance.Get("common_leave_message");
        messageLabelContent = messageLabelContent.Replace("[player]", _opponentName.ToUpper());

        messageLabel.text = messageLabelContent;
        messageInput.text = string.Empty;
    }
	
	public void updateContent()
	{
		messageLabel.text = messageLabelContent;
        messageInput.text = string.Empty;
	}

	public void sendMessage()
	{
		multiUICtrl.sendMessageToOpponent( messageInput.text, endSendMessage);
	}
	
	public void endSendMessage( object value)
	{
		multiUICtrl.hideLoading();
		getFSM().SendEvent( "next");
	}
}
