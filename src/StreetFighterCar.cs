/*
 * A breakable car with ten hits of life. Each collision averages the contact normals, plays a
 * sound, jolts the body along that direction and back, swaps to a damage texture and spawns
 * debris. The last hit shows the dead texture, throws two wheels, destroys the structure and shows
 * both water objects. Hits after that are ignored.
 */
using UnityEngine;
using System.Collections;

public class StreetFighterCar : MonoBehaviour {
	public AudioClip hitSound;
	public GameObject carrosserie;
	public GameObject structure;
	public Texture2D[] etats;
	public Texture2D dead;
	public GameObject debrit;
	public GameObject water;
	public GameObject water2;
	public Texture2D[] debrits;
	public Texture2D wheel;
	protected int life = 10;
	
	private void Start(){
		NGUITools.SetActive(water, false);
		NGUITools.SetActive(water2, false);
	}
	
	private void OnCollisionEnter(Collision _col){
		Vector3 collisionNormal = new Vector3();
		foreach(ContactPoint contact in _col.contacts){
			collisionNormal += contact.normal;
		}
		// The normals are summed and then normalized, so several contact points give a single unit
		// direction for the jolt.
		collisionNormal.Normalize();
		hit(collisionNormal);
	}
	
	protected void hit(Vector3 _direction){
		if(life > 0){
			life--;
			SoundsManager.instance.playSound(hitSound, 0);
			animeCarrosserieHit(_direction);
			if(life > 0){
				// Picks the damage state from the remaining life. With 5 states, life 9 gives
				// 5-4-1 = index 0 and life 1 gives 5-0-1 = index 4, so each state lasts two hits
				// and the dirtiest shows just before the car dies.
				int m = etats.Length - (life/2)-1;
				carrosserie.renderer.material.mainTexture = etats[m];
			}else{
				carrosserie.renderer.material.mainTexture = dead;
				
				// Grosse roue  
				this.throwObjects(wheel);
				this.throwObjects(wheel);
				
				Destroy(structure);
				
				NGUITools.SetActive(water, true);
				NGUITools.SetActive(water2, true);
			}
			// Throw the debrits
			int nb = Random.Range(4,6);
			// nb is 4 or 5, since Random.Range with ints excludes the maximum; each piece gets a
			// random texture from debrits.
			for(int i = 0; i < nb; i ++){
				throwObjects(debrits[Random.Range(0,debrits.Length)]);
			}
		}
	}
	
	protected void throwObjects(Texture2D _tex){
		GameObject deb = (GameObject)Instantiate(debrit);
		deb.transform.parent = transform;
		StreetFighterDebrit d = deb.GetComponent<StreetFighterDebrit>();
		d.setTexture(_tex);
	}
	
	protected void animeCarrosserieHit(Vector3 _direction){
		float duration = 0.1f;
		Hashtable options = new Hashtable();
		options.Add("x", 0.1f*_direction.x);
		options.Add("z", 0.1f*_direction.z);
		options.Add("time", duration);
		options.Add("islocal", true);
		options.Add("easetype", iTween.EaseType.easeOutBack);
		options.Add("oncompletetarget", gameObject);
		options.Add("oncomplete", "animeCarrosserieBack");
		iTween.MoveTo(carrosserie, options);
		options = new Hashtable();
		options.Add("x", 0f);
		options.Add("z", 0f);
		options.Add("islocal", true);
		options.Add("time", duration);
		options.Add("delay", duration);
		iTween.MoveTo(carrosserie, options);
	}
}
