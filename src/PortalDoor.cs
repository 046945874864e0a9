/*
 * Teleports the moving marble. Entering one door makes the paired door move the marble to its own
 * x and z. That door then ignores triggers for 0.5 s, so the arriving marble is not sent straight
 * back.
 */
using UnityEngine;
using System.Collections;

public class PortalDoor : MonoBehaviour {
	public PortalDoor otherDoor;
	protected GameEngine engine;
	protected bool portaling = false;
	
	private void OnTriggerEnter(Collider _col){
		if(!portaling){
			otherDoor.outputBall();
		}
	}
	
	public void outputBall(){
		portaling = true;
		
		StartCoroutine(deportaling());
		
		if(engine == null) engine = GameEngine.GetInstance();
		
		engine.moveMovingBille(transform.position.x, transform.position.z);
	}
	
	protected IEnumerator deportaling(){
		yield return new WaitForSeconds(0.5f);
		portaling = false;
	}
}
