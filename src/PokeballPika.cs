/*
 * On collision, picks a random marble from the engine's list. It spawns the thunder effect above
 * that marble at height 27, plays a scream and passes the marble to the engine's decrBille.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PokeballPika : MonoBehaviour {
	
	public GameObject thunderEffect;
	public AudioClip pikaScream;
	protected Hashtable __thunderList;
	protected GameEngine __engine;
	
	// Use this for initialization
	private void Start () {
		__thunderList = new Hashtable();
	}
	
	public void OnCollisionEnter(){
		
		if(__engine == null) __engine = GameEngine.GetInstance();
		
		Dictionary<string, Bille> billeList = __engine.getBilles();
		// Nothing happens with one marble or fewer, because the only entry could never be picked.
		if(billeList != null && billeList.Count > 1){
			IDictionaryEnumerator enumerator = billeList.GetEnumerator();
			// Random.Range with ints excludes the maximum, so the last entry, the marble just fired,
			// is never picked.
			int n = Random.Range(0, billeList.Count-1);
			int i = 0;
			// The dictionary is walked until the nth entry. With 5 marbles, n is 0 to 3, so at
			// most the fourth entry is reached.
			while(enumerator.MoveNext()){
				if(i == n){
					Bille b = (Bille)enumerator.Value;
					GameObject g = (GameObject)Instantiate(thunderEffect);
					Vector3 pos = b.getPosition();
					g.transform.position = new Vector3(pos.x, 27, pos.z);
					SoundsManager.instance.playSound(pikaScream, 0);
					__engine.decrBille(b);
					break;
				}
				i++;
			}
		}
	}
}
