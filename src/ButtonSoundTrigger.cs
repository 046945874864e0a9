/*
 * Plays the main UI click effect each time this widget is clicked.
 */
using UnityEngine;

public class ButtonSoundTrigger : MonoBehaviour
{

	void OnClick()
	{
		
        MainUICtrl.instance.playClickEffect();
		
	}

}
