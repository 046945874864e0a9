/*
 * Adds a velocity to Bille: each update slows it by drag and friction and moves it, collideWith
 * bounces it off a surface normal, and the stop methods end motion. While moving it sits on the
 * "Ignore Raycast" layer; stop and stopDelayed strip its CollisionTrigger and rigidbody and return
 * it to "Default".
 */
using UnityEngine;

public class MovingBille : Bille
{
	protected bool __isMoving;
	protected Vector3 __speed;
	
	public MovingBille( string _name, Vector3 _velocity, float _x, float _z, int _number, int _initialNumber, TypeBille _typeBille) : base( _name, Bille.DEFAULT_SCALE, _x, _z, _number, _initialNumber, _typeBille)
	{
		__speed = _velocity;
		__isMoving = true;
		
		__gameObject.layer = LayerMask.NameToLayer( "Ignore Raycast");
	}
	
	public MovingBille( string _name, Vector3 _velocity, float _diametre, float _x, float _z, int _number, int _initialNumber, TypeBille _typeBille) : base( _name, _diametre, _x, _z, _number, _initialNumber, _typeBille)
	{
		__speed = _velocity;
		__isMoving = true;
		
		__gameObject.layer = LayerMask.NameToLayer( "Ignore Raycast");
	}
	
	public void update( float _dt)
	{
		float speed = __speed.magnitude;
		
  		// Drag is proportional to speed squared and is not scaled by _dt; the friction loss on the
  		// next line is. For example, at speed 10 the speed drops by COEFF_FROTTEMENTS times 100,
  		// then by COEFF_FRICTION times _dt.
  		speed -= Constants.COEFF_FROTTEMENTS * Mathf.Pow( speed, 2);
		
		speed -= Constants.COEFF_FRICTION * Mathf.Sign( speed) * _dt;
		
		// The new magnitude is applied along the old direction; Unity normalizes a zero vector to
		// zero, so a stopped ball stays at zero.
		__speed = __speed.normalized * speed;
		
		__speed.y = 0f;
		
		// The Bille override of moveTo also moves the transform.
		moveTo( __x + __speed.x * _dt, __z + __speed.z * _dt);
	}
	
	public bool isMoving()
	{
		return __isMoving;
	}
	
	/// <summary>
	/// Only reports that speed is under MIN_VITESSE; stopping is left to the caller.
	/// </summary>
	public bool isStopping()
	{
		return Mathf.Abs( __speed.magnitude) < Constants.MIN_VITESSE;
	}
	
	public void stop()
	{
		__isMoving = false;
		__speed = Vector3.zero;
		
		// stop removes the components immediately, stopDelayed at frame end, while stopBille only
		// clears the state and keeps components and layer.
		GameObject.DestroyImmediate( __gameObject.GetComponent<CollisionTrigger>());
		GameObject.DestroyImmediate( __gameObject.rigidbody);
		__gameObject.layer = LayerMask.NameToLayer( "Default");
	}
	
	public void stopDelayed()
	{
		__isMoving = false;
		__speed = Vector3.zero;
		
		GameObject.Destroy( __gameObject.GetComponent<CollisionTrigger>());
		GameObject.Destroy( __gameObject.rigidbody);
		__gameObject.layer = LayerMask.NameToLayer( "Default");
	}
	
	public void stopBille()
	{
		__isMoving = false;
		__speed = Vector3.zero;
	}
	
	public void collideWith( Vector3 _normal)
	{
		float speed = __speed.magnitude;
		// Only the direction is reflected, then rescaled, so a bounce keeps the speed's magnitude.
		Vector3 reflecSpeed = Vector3.Reflect( __speed.normalized, _normal);
		
		__speed = reflecSpeed * speed;
	}
	
	public Vector3 getSpeed()
	{
		return __speed;
	}
}
