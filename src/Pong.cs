/*
 * Moves the object back and forth along local z at speed units per second. It clamps to maxZ or
 * minZ and reverses there, and enabling it resets direction to 1.
 */
using UnityEngine;

public class Pong : MonoBehaviour {
	public float minZ;
	public float maxZ;
	public float speed;
	
	protected float startX;
	protected float startZ;
	protected int direction = 1;
	
	private void Start(){
		Vector3 pos = transform.localPosition;
		startX = pos.x;
		startZ = pos.z;
	}
	
	private void OnEnable(){
		direction = 1;
	}
	
	protected void Update(){
		Vector3 pos = transform.localPosition;
		pos.z += speed * Time.deltaTime * direction;
		
		if(direction == 1 && pos.z > maxZ){
			pos.z = maxZ;
			direction = -1;
		}else{
			if(direction == -1 && pos.z < minZ){
				pos.z = minZ;
				direction = 1;
			}
		}
		
		transform.localPosition = pos;
	}
}
