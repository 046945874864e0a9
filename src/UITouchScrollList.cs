using UnityEngine;
using System.Collections;

/// <summary>
/// Snaps a horizontally scrolled target to the nearest block when the touch ends.
/// </summary>
public class UITouchScrollList : IgnoreTimeScale{
	public GameObject target;
	public float overallWidth; // Longeur totale de la liste dans l'absolu
	public float blocWidth; // Longeur d'un bloc
	public float screenLimit = 0.7f; // Limite portée avant de revenir en arrière lors d'un scroll
	
	/* Variables de fonctionnement */
	protected float __absoluteX; // Position X fixe du sommet du premier bloc
	protected float[] __anchorX; // Position X des blocs "sur lesquels" on va s'arreter lors des scrolls
	public float repositionTime;
	public iTween.EaseType tweenType;
	
	private void Start(){
		__absoluteX = target.transform.localPosition.x;
		updateAnchor();
	}
	
	/*****/
	// Manage touch event
	/*****/
	private void OnPress(bool _value){
		if(!_value){ // on touch up
			updatePosition();
		}
	}
	
	/*****/
	// Reposition the list to the nearest bloc
	/*****/
	protected void updatePosition(){
		float nowPositionX = target.transform.localPosition.x;
		// Positive when the list was dragged left, i.e. how far it scrolled past the first block.
		float change = __absoluteX - nowPositionX;
		focusOn(change);
	}
	
	public void focusOn(int _id){
		int idFinal = _id;
		// Out-of-range ids clamp to the first or last anchor.
		if(_id >= __anchorX.Length) idFinal = __anchorX.Length - 1;
		else if(_id < 0) idFinal = 0;
		Hashtable options = new Hashtable();
		options.Add("islocal", true);
		options.Add("x", __absoluteX - __anchorX[idFinal]);
		options.Add("time", repositionTime);
		options.Add("easetype", tweenType);
		iTween.MoveTo(target, options);
	}
	
	public void focusOn(float _positionX){
		// Rounds up once screenLimit of a block has been passed; with blocWidth 100 and
		// screenLimit 0.7, 30 snaps to block 1 and 29 stays on 0.
		int n = (int)Mathf.Max(0, (_positionX + (blocWidth * screenLimit)) / blocWidth);
		n = Mathf.Min(n, __anchorX.Length - 1);
		focusOn(n);
	}
	
	/*****/
	// Fill the array containing all scroll positions
	/*****/
	public void updateAnchor(){
		int nb = 1;
		// At least one anchor, so focusOn always has an index to use, even when blocWidth is zero.
		if(blocWidth > 0) nb = (int)Mathf.Max(1, overallWidth/blocWidth);
		__anchorX = new float[nb];
		for(int i = 0; i < nb; i++){
			__anchorX[i] = i * blocWidth;
		}
	}
}
