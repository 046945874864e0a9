/*
 * A debris piece. setTexture gives it a fresh transparent material and texture. From a random
 * local x it fades to zero alpha while moving to a random local x and z over 0.7 s, then destroys
 * itself and that material.
 */
using UnityEngine;
using System.Collections;

public class StreetFighterDebrit : MonoBehaviour {
	public void setTexture(Texture2D _texture){
		renderer.material = new Material(Shader.Find("Transparent/Diffuse"));
		renderer.material.mainTexture = _texture;
	}
	
	// Use this for initialization
	private void Start () {
		transform.localPosition = new Vector3(Random.Range(-3f, 3f), transform.localPosition.y, 0);
		
		// The car calls setTexture right after instantiating, before Start runs, so this fade acts
		// on the transparent material.
		Hashtable options = new Hashtable();
		options.Add("alpha", 0);
		options.Add("time", 0.7f);
		options.Add("oncomplete", "destroy");
		options.Add("oncompletetarget", gameObject);
		iTween.FadeTo(gameObject, options);

		options = new Hashtable();
		options.Add("position", new Vector3(Random.Range(-7f, 7f), transform.localPosition.y, Random.Range(-5f, 5f)));
		options.Add("time", 0.7f);
		options.Add("islocal", true);
		iTween.MoveTo(gameObject, options);
	}
	
	private void destroy(){
		Destroy(gameObject);
	}
	
	private void OnDestroy(){
		Destroy(renderer.material);
	}
}
