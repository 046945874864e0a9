/*
 * A list row that tells a tap from a sideways swipe. A press records the time, the panel's y and
 * the color, and shows the delete icons. A press held past delay attaches a drag limited to x. On
 * release, a quick short press sends callOnClick, a small drag springs back, and a long drag
 * slides the row off and then sends callOnDelete.
 */
using UnityEngine;
using System.Collections;

public class UITouchListEntry : IgnoreTimeScale {
	public float dtClick;
	public GameObject targetOnClick;
	public string callOnClick;
	public string parameterOnClick;
	public int maxXMoveForClick;
	public GameObject targetOnDelete;
	public string callOnDelete;
	public string parameterOnDelete;
	public int minXMoveForDelete;

	protected UIDragObject dragger;
	public UIDragPanelContents scroll;
	public UIDraggablePanel container;
	public UISprite backgroundColor;
	public float dtFade = 0.3f;
	public Color deleteColor;
	protected Color initialColor;
	protected bool fading;
	public float delay;
	protected float lastClick;
	protected bool clicked;
	protected bool hover;
	protected bool mooving;
	public float yStart;
	protected bool scrolled;
	
	public GameObject[] deleteObjectIcons;
	
	private void OnPress(bool _value){
		if(!clicked && _value){
			if(container != null){
				// Panel height at press time; Update and the release compare against it to detect
				// that the list scrolled vertically, which cancels both click and swipe.
				yStart = container.transform.localPosition.y;
			}
			scrolled = false;
			lastClick = Time.realtimeSinceStartup;
			initialColor = backgroundColor.color;
			showDeleteObject();
		}
		if(clicked && !_value){
			int xMove = (int)Mathf.Abs(transform.localPosition.x);
			removeFade();
			if(container != null && Mathf.Abs(container.transform.localPosition.y - yStart) > 10f) scrolled = true;
			// With maxXMoveForClick 20 and dtClick 0.3, letting go at x 5 after 0.2 s is a click.
			// Letting go at x 5 after 0.5 s springs back if minXMoveForDelete is above 5.
			if(xMove < maxXMoveForClick && Time.realtimeSinceStartup - lastClick < dtClick && !scrolled){
				// Call the input Call method
				if(targetOnClick != null){
					targetOnClick.SendMessage(callOnClick, parameterOnClick);
				}
			}else if(xMove < minXMoveForDelete){
				restore();
			}else{
				deleteAnim();
			}
			setScroll(true);
			mooving = false;
		}
		clicked = _value;
	}
	
	/*****/
	// UPDATE
	/*****/
	private void Update(){
		// Dragging starts only once the press has lasted delay seconds without scrolling; any old
		// dragger is destroyed first so only one exists.
		if(clicked && !mooving && Time.realtimeSinceStartup - lastClick > delay && !scrolled){
			Destroy(dragger);
			dragger = gameObject.AddComponent<UIDragObject>();
			// Scale (1,0,0) keeps the drag horizontal, and the press already under way is
			// forwarded to the new dragger.
			dragger.scale = new Vector3(1, 0, 0);
			dragger.target = transform;
			dragger.SendMessage("OnPress", true);
			// Scroll stays disabled while the row is dragged; restore, deleteAnim and release turn
			// it back on.
			setScroll(false);
			mooving = true;
		}
		
		if(mooving && container != null){
			// If the panel moves more than 10 units up or down since the press, the drag is
			// cancelled and the row springs back.
			scrolled = (Mathf.Abs(container.transform.localPosition.y - yStart) > 10f);
			
			if(scrolled){
				restore();
			}
		}
	}
	
	/*****/
	// DRAGGING
	/*****/
	private void OnDrag(Vector2 _vec){
		int yMove = (int)Mathf.Abs(_vec.y);
		int xMove = (int)Mathf.Abs(transform.localPosition.x);
		// A drag step of more than 60 units up or down while pressed cancels the gesture.
		if(yMove > 60 && clicked){
			restore();
			removeFade();
		}
		// Past minXMoveForDelete the background tweens toward deleteColor and the icons get
		// OnSelect(true); moving back inside reverses both.
		if(xMove > minXMoveForDelete){
			addFade();
		}else{
			removeFade();
		}
	}
	
	protected void addFade(){
		if(!fading){
			if(backgroundColor.gameObject.GetComponent<TweenColor>() != null){
				Destroy(backgroundColor.gameObject.GetComponent<TweenColor>());
			}
			TweenColor tween = backgroundColor.gameObject.AddComponent<TweenColor>();
			tween.duration = dtFade;
			tween.from = initialColor;
			tween.to = deleteColor;
			tween.Play(true);
			
			foreach(GameObject obj in deleteObjectIcons){
				obj.SendMessage("OnSelect", true);
			}
			
			fading = true;
		}
	}
	
	protected void removeFade(){
		if(fading){
			TweenColor tween = backgroundColor.gameObject.GetComponent<TweenColor>();
			if(tween != null){
				tween.Play(false);
			}
			
			foreach(GameObject obj in deleteObjectIcons){
				obj.SendMessage("OnSelect", false);
			}
			
			fading = false;
		}
	}
	
	/*****/
	// CONTROL OBJECTS
	/*****/
	protected void showDeleteObject(){
		foreach(GameObject obj in deleteObjectIcons){
			NGUITools.SetActive(obj, true);
		}
	}
	
	protected void hideDeleteObject(){
		foreach(GameObject obj in deleteObjectIcons){
			NGUITools.SetActive(obj, false);
		}
	}
	
	/*****/
	// Handle on Hover event
	/*****/
	private void OnHover(bool _value){
		hover = _value;
		// Leaving the row while it is pressed cancels the gesture.
		if(clicked && !_value){
			restore();
		}
	}
	
	/*****/
	// ANIMATIONS OBJECTS
	/*****/
	protected void restore(){
		DestroyImmediate(dragger);
		Hashtable options = new Hashtable();
		options.Add("islocal", true);
		options.Add("x", 0);
		options.Add("time", 0.3f);
		options.Add("easetype", iTween.EaseType.easeOutBack);
		options.Add("oncomplete", "hideDeleteObject");
		options.Add("oncompletetarget", gameObject);
		iTween.MoveTo(gameObject, options);
		
		setScroll(true);
		
		mooving = false;
		// Clearing clicked makes the later release skip the release branch of OnPress.
		clicked = false;
	}

	protected void deleteAnim(){
		DestroyImmediate(dragger);
		// Slides 600 units further in the swipe's direction, so x -150 goes to -750 and x 150 goes
		// to 750; x 0 goes right.
		int nextPosition = (int)transform.localPosition.x;
		if(nextPosition < 0){
			nextPosition -= 600;
		}else{
			nextPosition += 600;
		}
		Hashtable options = new Hashtable();
		options.Add("islocal", true);
		options.Add("x", nextPosition);
		options.Add("time", 0.3f);
		options.Add("easetype", iTween.EaseType.easeInBack);
		
		options.Add("oncomplete", "delete");
		options.Add("oncompletetarget", gameObject);
		
		iTween.MoveTo(gameObject, options);
		
		setScroll(true);
		
		mooving = false;
		clicked = false;
	}
	
	protected void delete(){
		if(targetOnDelete != null){
			targetOnDelete.SendMessage(callOnDelete, parameterOnDelete);
		}
	}
	
	protected void setScroll(bool _value){
		// allow the horizontal pan
		if(scroll != null){
			scroll.enabled = _value;
		}
	}
}
