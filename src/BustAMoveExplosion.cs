/*
 * Pops when something named with "Bille" hits it, or when it receives a plop message. It switches
 * to a transparent material, enables its AnimatedTexture and plays a sound. Then, after 0.1 s, it
 * sends plop to each listed neighbor, so the explosion spreads through the group.
 */
using UnityEngine;
using System.Collections;

public class BustAMoveExplosion : MonoBehaviour {
	public AudioClip explosion;
	public GameObject[] neighbors;
	protected bool __ploping = false;
	
	private void OnCollisionEnter(Collision _collision){
		if(_collision.transform.name.Contains("Bille")){
			plop();
		}
	}
	
	protected void plop(){
		// The flag lets each object pop only once, so neighbors that list each other do not loop
		// forever.
		if(!__ploping){
			__ploping = true;
			renderer.material = new Material(Shader.Find("Transparent/Diffuse"));
			AnimatedTexture a = gameObject.GetComponent<AnimatedTexture>();
			a.enabled = true;
			
			SoundsManager.instance.playSound(explosion, 0);
			
			// Propagation du plop
			foreach(GameObject neighbor in neighbors){
				if(neighbor != null && neighbor != this.gameObject){
					StartCoroutine(dtPlop(neighbor));
				}
			}
		}
	}
	
	protected IEnumerator dtPlop(GameObject _target){
		yield return new WaitForSeconds(0.1f);
		_target.SendMessage("plop", SendMessageOptions.DontRequireReceiver);
	}
	
	private void OnDestroy(){
		Destroy(renderer.material);
	}
}
