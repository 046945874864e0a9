/*
 * Catches a marble that enters the trigger and stops it. Over 0.5 s the marble shrinks to zero,
 * fades out and moves to this door's position while a sound plays. When the scale tween ends,
 * destroyBubble removes the moving marble and enables the canon again.
 */
using UnityEngine;
using System.Collections;

public class ChronoTriggersDoor : MonoBehaviour {
	public AudioClip effect;
	protected GameEngine __engine;
	
	private void OnTriggerEnter(Collider _col){
		// Stopped without joining the static marbles, so it stays the moving marble until destroyBubble.
		GameEngine.GetInstance().stopMovingBille();
		Hashtable options = new Hashtable();
		options.Add("scale", Vector3.zero);
		options.Add("time", 0.5f);
		// The completion callback goes to this door rather than to the marble, and it gets the
		// marble as its argument.
		options.Add("oncompletetarget", gameObject);
		options.Add("oncomplete", "destroyBubble");
		options.Add("oncompleteparams", _col.transform.gameObject);
		iTween.ScaleTo(_col.transform.gameObject, options);
		
		options = new Hashtable();
		options.Add("alpha", 0);
		options.Add("time", 0.5f);
		iTween.FadeTo(_col.transform.gameObject, options);
		
		options = new Hashtable();
		options.Add("position", transform.position);
		options.Add("time", 0.5f);
		iTween.MoveTo(_col.transform.gameObject, options);
		
		SoundsManager.instance.playSound(effect, 0);
	}
	
	protected void destroyBubble(GameObject _bubble){
		if(__engine == null) __engine = GameEngine.GetInstance();
		__engine.destroyMovingBille();
		__engine.enableCanon();
	}
}
