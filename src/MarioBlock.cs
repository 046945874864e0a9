/*
 * Pops the coins child out and back when the block is hit from a lower z or clicked. A first tween
 * moves it to local z -1.16 over half of timePop, and its completion starts a tween back to z 0
 * over the other half. The second completion clears the poping flag.
 */
using UnityEngine;
using System.Collections;

public class MarioBlock : MonoBehaviour {
	public GameObject coins;
	public AudioClip sfx;
	public float timePop = 0.8f;
	protected bool poping = false;
	
	// Use this for initialization
	private void Start () {
		coins.transform.localPosition = Vector3.zero;
	}
	
	public void OnCollisionEnter(Collision _coll){
		if(_coll.gameObject.transform.position.z < transform.position.z){
			pop();
		}
	}
	
	public void OnMouseDown(){
		pop();
	}
	
	protected void pop() {
		// While poping is set, clicks and hits are ignored until both tweens finish, so a pop
		// cannot restart halfway through.
		if(!poping){
			poping = true;
			Hashtable options = new Hashtable();
			options.Add("z", -1.16);
			options.Add("time", timePop/2);
			options.Add("easetype", iTween.EaseType.easeOutExpo);
			options.Add("isLocal", true);
			options.Add("oncomplete", "endPop");
			options.Add("oncompletetarget", gameObject);
			iTween.MoveTo(coins, options);
			SoundsManager.instance.playSound(sfx, 0);
		}
	}
	
	protected void endPop(){
		Hashtable options = new Hashtable();
		options.Add("z", 0);
		options.Add("time", timePop/2);
		options.Add("easetype", iTween.EaseType.easeInExpo);
		options.Add("isLocal", true);
		options.Add("oncomplete", "realyEndPop");
		options.Add("oncompletetarget", gameObject);
		iTween.MoveTo(coins, options);
	}
	
	protected void realyEndPop(){
		poping = false;
	}
}
