/*
 * On its first collision the bonus hides, disables its collider, plays a sound and is destroyed
 * 0.2 s later; the "destroyed" tag blocks repeats.
 */
using UnityEngine;

public class Pacmanbonus : MonoBehaviour {
	public AudioClip soundsDestroy;
	
	private void OnCollisionEnter() {
		if(!this.tag.Equals("destroyed")){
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
