/*
 * Base for timed effects, holding an optional target object and Bille; update receives progress
 * from 0 to 1 and does nothing here.
 */
using UnityEngine;

public class Effect
{
	protected GameObject __gameObject;
	protected Bille __bille;
	
	public Effect(GameObject _go, Bille _bille)
	{
		__gameObject = _go;
		__bille = _bille;
	}
	
	public virtual void update(float _coef)
	{
	}

	public Bille getBille()
	{
		return __bille;
	}

	public GameObject getGameObject()
	{
		return __gameObject;
	}
}
