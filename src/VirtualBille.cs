/*
 * Holds a Bille as plain data: name, type, centre on the X/Z plane, diameter, and current and
 * initial numbers. resize, moveTo, setNumber and getPosition are virtual, and copyFrom and decrNum
 * go through them, so an override also sees copied and decremented values.
 */
using UnityEngine;

public class VirtualBille
{
	protected float __diametre;
	protected float __x;
	protected float __z;
	protected int __number;
	protected string __name;
	protected TypeBille __typeBille;
	protected int __initialNumber;
	
	/// <summary>
	/// Position, diameter and both numbers keep their default of zero.
	/// </summary>
	public VirtualBille(string _name, TypeBille _typeBille)
	{
		__name = _name;
		__typeBille = _typeBille;
	}
	
	public VirtualBille(string _name, float _diametre, float _x, float _z, int _number, int _initialNumber, TypeBille _typeBille)
	{
		__name = _name;
		__typeBille = _typeBille;
		
		__x = _x;
		__z = _z;
		__diametre = _diametre;
		__number = _number;
		__initialNumber = _initialNumber;
	}
	
	public virtual void resize(float _diametre)
	{
		__diametre = _diametre;
	}
	
	public virtual void moveTo(float _x, float _z)
	{
		__x = _x;
		__z = _z;
	}
	
	public float getDiametre()
	{
		return __diametre;
	}
	
	public float getRadius()
	{
		return __diametre / 2f;
	}
	
	public float getX()
	{
		return __x;
	}
	
	public float getZ()
	{
		return __z;
	}
	
	public int getNumber()
	{
		return __number;
	}
	
	public void decrNum()
	{
		// Decrements before the check, so a number at 0 goes to -1 silently, while one at 1
		// reaches 0 and plays SOUNDS_BUBBLE_HIT.
		__number--;
		
		if(__number >= 0)	// Joue le son que si on décrémente pas une bille déjà disparue
		{
			SoundsManager.instance.playSound(SoundsManager.SOUNDS_BUBBLE_HIT);
		}
		
		setNumber(__number);
	}
	
	public virtual void setNumber(int _value)
	{
		__number = _value;
	}
	
	public void copyFrom(VirtualBille toCopy)
	{
		moveTo(toCopy.getX(), toCopy.getZ());
		resize(toCopy.getDiametre());
		setNumber(toCopy.getNumber());
	}
	
	public string getName()
	{
		return __name;
	}
	
	public virtual Vector3 getPosition()
	{
		return new Vector3(__x, 0, __z);
	}
	
	public TypeBille getType()
	{
		return __typeBille;
	}
	
	public int getInitialNumber()
	{
		return __initialNumber;
	}
}
