/*
 * Spins three slot-machine reels by scrolling their texture offsets when an object whose name
 * starts with Bille enters the trigger. OnTriggerEnter picks a stop offset for each reel. Update
 * advances every reel until it reaches its stop, and the spin ends when all three have stopped.
 */
using UnityEngine;

public class SpinSlotMachine : MonoBehaviour
{
	public GameObject[] rouleaux;
	
	protected bool __turning;
	
	protected float[] __stopTimes;
	
	void Start()
	{
		// Exactly three reels are handled, so rouleaux needs at least three entries.
		__stopTimes = new float[3];
	}
	
	void Update()
	{
		if (__turning)
		{
			bool stop = true;
			for(int i = 0; i < 3; ++i)
			{
				GameObject rouleau = rouleaux[i];
				
				// Offsets advance by one texture unit per second of game time.
				rouleau.renderer.material.mainTextureOffset += Vector2.up * Time.deltaTime; 
				
				if (rouleau.renderer.material.mainTextureOffset.y >= __stopTimes[i])
				{
					// Clamps to the stop so a reel never passes it.
					rouleau.renderer.material.mainTextureOffset = new Vector2(rouleau.renderer.material.mainTextureOffset.x, __stopTimes[i]);
				}
				else
					stop = false;
			}
			
			if (stop)
			{
				__turning = false;
				
				Debug.Log("VERIF GAINS");
			}
		}
	}
	
	void OnTriggerEnter(Collider _collider)
	{
		// Ignored while spinning, so another ball cannot reset the stops mid-spin.
		if (_collider.name.StartsWith("Bille") && !__turning)
		{
			__turning = true;
			int rand = Random.Range(0, 6);
			
			// Each later reel travels one more full turn, so the reels stop from left to right.
			// For example, offset 0.4 with rand 3 gives a stop at 0.4 + 2 + 0.6 = 3.0.
			__stopTimes[0] = rouleaux[0].renderer.material.mainTextureOffset.y + 2 + rand *0.2f;
			rand = Random.Range(0, 6);
			__stopTimes[1] = rouleaux[1].renderer.material.mainTextureOffset.y + 3 + rand *0.2f;
            rand = Random.Range(0, 6);
			__stopTimes[2] = rouleaux[2].renderer.material.mainTextureOffset.y + 4 + rand *0.2f;
		}
	}
}
