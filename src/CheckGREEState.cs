/*
 * Shows either the connect object or the leaderboard, depending on whether the Scoreloop manager
 * reports a connection, then re-lays out the UITable on this object. Every enable queries the
 * connection again. Outside calls with false reuse the cached result.
 */
using UnityEngine;

public class CheckGREEState : MonoBehaviour
{
	
	public GameObject GREEObject;
	
	public GameObject Leadboard;
	
	protected UITable __container;
	
	private bool __connectedToGree;

	private bool __firstOnEnable = true;
	
	// Use this for initialization
	void Start ()
	{
		__container = GetComponent<UITable>();
	}
	
	void OnEnable()
	{
		check(__firstOnEnable);
		__firstOnEnable = false;
	}

	void OnDisable()
	{
		__firstOnEnable = true;
	}

	public void check(bool _check)
	{
        if (_check)
            __connectedToGree = ScoreloopManager.getInstance().isConnected();
		NGUITools.SetActive(GREEObject, !__connectedToGree);
		NGUITools.SetActive(Leadboard, __connectedToGree);
		
		// Start runs after the first OnEnable, so on that first check the table is not fetched yet
		// and no reposition happens.
		if (__container != null)
		{
			__container.Reposition();
		}
	}
	
}
