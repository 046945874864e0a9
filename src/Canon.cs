/*
 * Sweeps the Canon back and forth about its local Y axis: update advances the angle by elapsed
 * time and reverses direction at ±75 degrees, and setAngle writes the angle into the object's
 * local rotation. setCanon must run first, because it alone assigns the object, the ExtremiteCanon
 * transform and the Meche particle emitter.
 */
using UnityEngine;

public class Canon
{
	public static float COEFF_SPEED = 40f;
	
	protected GameObject __gameObject;
	protected Transform __extremiteCanon;
	protected ParticleSystem __mecheEmitter;
	
	protected float __angle;
	protected bool __enabled;
	protected int __sensRotation;
	
	public Canon()
	{
		__angle = 0f;
		__sensRotation = 1;
	}
	
	public void setCanon(GameObject _go, string _path)
	{
		__gameObject = _go;
		
		__extremiteCanon = GameObject.Find(_path + "/ExtremiteCanon").transform;
		
		__mecheEmitter = GameObject.Find(_path + "/Cylinder/Meche").GetComponent<ParticleSystem>();
	}
	
	public float fire()
	{
		return __angle;
	}
	
	public float getAngle()
	{
		return __angle;
	}
	
	public void setAngle(float _angle)
	{
		__angle = _angle;
		
		__gameObject.transform.localEulerAngles = new Vector3(0, __angle, 0);
	}
	
	public void reinit()
	{
		setAngle(0);
		
		__sensRotation = 1;
	}
	
	public void update(float _dt)
	{
		__angle += _dt * COEFF_SPEED * __sensRotation;
		
		// The angle is pulled back to just inside the limit and the direction flipped. For
		// example, at 74 with _dt 0.05 and direction 1, 74 + 2 = 76 becomes 74.99 and the
		// direction becomes -1.
		if(__angle >= 75)
		{
			__angle = 74.99f;
			__sensRotation *= -1;
		}
		else if(__angle <= -75)
		{
			__angle = -74.99f;
			__sensRotation *= -1;
		}
		
		setAngle(__angle);
	}
	
	public Vector3 getExtremiteCanon()
	{
		return __extremiteCanon.position;
	}
	
	public Vector3 getDirection()
	{
		return __gameObject.transform.TransformDirection(Vector3.forward);
	}
	
	public void enable()
	{
		__mecheEmitter.enableEmission = true;
	}
	
	public void disable()
	{
		__mecheEmitter.enableEmission = false;
		__mecheEmitter.Clear();
	}

	public GameObject getCanonGO()
	{
		return __gameObject;
	}

	public void setSensRotation(int _sens)
	{
		__sensRotation = _sens;
	}

	public int getSensRotation()
	{
		return __sensRotation;
	}
}
