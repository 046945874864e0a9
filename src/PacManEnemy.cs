/*
 * Moves like Pong. While heading toward minZ (direction -1) it sets the eyes' local z to minZeyes,
 * otherwise to maxZeyes.
 */
using UnityEngine;

public class PacManEnemy : Pong {
	public GameObject eyes;
	public float minZeyes;
	public float maxZeyes;
	
	protected new void Update(){
		base.Update();
		
		Vector3 eyesPos = eyes.transform.localPosition;
		if(direction == -1){
			eyesPos.z = minZeyes;
		}else{
			eyesPos.z = maxZeyes;
		}
		eyes.transform.localPosition = eyesPos;
	}
}
