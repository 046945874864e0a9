/*
 * Shows the frames one after another as the renderer's main texture at fps, using real time. After
 * the last frame it restarts at frame 0 and sends the onEnd message whenever one is set.
 */
using UnityEngine;

public class AnimatedTexture : MonoBehaviour {
	public Texture2D[] frames;
	public float fps = 10;
	public string onEnd = "";
	
	protected int __currentFrame;
	protected float __startTime;
	
	private void Start(){
		__currentFrame = 0;
		__startTime = Time.realtimeSinceStartup;
	}
	
	private void Update(){
		// Frame index from elapsed real time: 0.35 s at 10 fps gives frame 3.
		int f = (int)((Time.realtimeSinceStartup - __startTime) * fps);
		if(f >= frames.Length){
			f = 0;
			__startTime = Time.realtimeSinceStartup;
			if(!onEnd.Equals("")){ gameObject.SendMessage(onEnd); }
		}
		__currentFrame = f;
		updateTexture();
	}
	
	public void updateTexture(){
		renderer.material.mainTexture = frames[__currentFrame];
	}
}
