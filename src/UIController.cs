/*
 * Base for UI controllers driven by a PlayMaker FSM on the same object, which RequireComponent
 * adds if missing. getFSM fetches the component once and caches it, so it works even before Start.
 * Update polls Escape every frame and calls onEscape, which does nothing unless overridden.
 */
using UnityEngine;

[RequireComponent(typeof(PlayMakerFSM))]
public abstract class UIController : MonoBehaviour 
{
	protected PlayMakerFSM __fsm;
	
	protected void Start()
	{
		getFSM();
	}
	
	public PlayMakerFSM getFSM()
	{
		if( __fsm == null)
		{
			setFSM( GetComponent<PlayMakerFSM>());
		}
		
		return __fsm;
	}
	
	private void setFSM( PlayMakerFSM _fsm)
	{
		__fsm = _fsm;
	}
	
    public virtual void onEscape() { }

	protected void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
            onEscape();
	}
}
