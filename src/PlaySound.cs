/*
 * Plays assigned clips through the shared sound manager: one on click, and on activation one of
 * two clips picked by the new state.
 */
using UnityEngine;

public class PlaySound : MonoBehaviour
{
	public AudioClip onClickSound;
	
	public AudioClip onActivateTrueSound;
	
	public AudioClip onActivateFalseSound;
	
	void OnClick()
	{
		
		SoundsManager.instance.playSound(onClickSound, 0f);
		
	}
	
	void OnActivate(bool _value)
	{
		if (_value)
			SoundsManager.instance.playSound(onActivateTrueSound, 0f);
		else
			SoundsManager.instance.playSound(onActivateFalseSound, 0f);
	}
}
