/*
 * Forwards each new collision on this object to the game engine. It also logs the other collider's
 * name and time on every frame the contact lasts.
 */
using UnityEngine;


/// <summary>
/// Collision trigger.
/// </summary>
public class CollisionTrigger : MonoBehaviour
{

	void Start ()
	{
	
	}

	void Update ()
	{
	
	}

	void OnCollisionEnter(Collision collision)
	{
      GameEngine.GetInstance().addColision(this.gameObject, collision); 
	}

	void OnCollisionStay(Collision collision)
	{
		Debug.Log(collision.collider.name +" : "+Time.time);
	}
	
}
