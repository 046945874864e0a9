/*
 * Handles objects crossing this trigger. On entry, objects whose name starts with Jeton lose their
 * rigidbody, and anything else starts the engine's death check along the trigger's negative right
 * axis. On exit, a Jeton's remaining rigidbody is stopped, and anything else stops the death
 * check.
 */
using UnityEngine;

using System;

/// <summary>
/// Death trigger.
/// </summary>
public class DeathTrigger : MonoBehaviour
{

	void Start ()
	{
	
	}

	void Update ()
	{
	
	}

	void OnTriggerEnter(Collider collider)
	{

		if (collider.name.StartsWith("Jeton"))
		{
			if (collider.rigidbody != null)
				Destroy(collider.rigidbody);
		}
		else
			GameEngine.GetInstance().checkDeath(-transform.right);
	}
	
	void OnTriggerExit(Collider collider)
	{
		if (collider.name.StartsWith("Jeton"))
		{
			if (collider.rigidbody != null)
				collider.rigidbody.velocity = Vector3.zero;
		}	
		else
			GameEngine.GetInstance().stopDeath();
	}
	
}
