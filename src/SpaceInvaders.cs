/*
 * On its first collision the invader disables its collider, switches to its second material, plays
 * a sound and is destroyed 0.2 s later; the "destroyed" tag blocks repeats.
 */
using UnityEngine;

public class SpaceInvaders : MonoBehaviour {
	public AudioClip soundsDestroy;
	
	private void OnCollisionEnter() {
		if(!this.tag.Equals("destroyed")){
			explode();
		}	
	}
	
	public void explode(){
		this.tag = "destroyed";
		collider.enabled = false;
		renderer.material = renderer.materials[1];
		Timer.Create(0.2f, destroy, true).autoDestroy = true;
		SoundsManager.instance.playSound(soundsDestroy, 0);
	}
	
	private void destroy(){
		Destroy(gameObject);	
	}
}
