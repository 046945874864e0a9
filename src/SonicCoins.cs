/*
 * On the first trigger entry the coin hides, disables its collider, plays a sound and is destroyed
 * 0.2 s later; the "destroyed" tag blocks repeats.
 */
using UnityEngine;

public class SonicCoins : MonoBehaviour {
	
	public AudioClip soundsDestroy;
	
	private void OnTriggerEnter(Collider other) {
		if(this.tag != "destroyed"){
			explode();
		}
	}

	public void explode(){
		this.tag = "destroyed";
		renderer.enabled = false;
		SoundsManager.instance.playSound(soundsDestroy, 0);
		Timer.Create(0.2f, destroy, true).autoDestroy = true;
		collider.enabled = false;
	}
	
	private void destroy(){
		Destroy(gameObject);	
	}
}
