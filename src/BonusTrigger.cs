/*
 * Reports any collider entering this trigger to the game engine as a bonus pickup for this object.
 */
using UnityEngine;


/// <summary>
/// Bonus trigger.
/// </summary>
public class BonusTrigger : MonoBehaviour
{

	void Start ()
	{
	
	}

	void Update ()
	{
	
	}

	void OnTriggerEnter(Collider collider)
	{
		GameEngine.GetInstance().getBonus(this.gameObject);
	}
	
}
