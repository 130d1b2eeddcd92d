/*
 * Draws a one-pixel black texture stretched over the whole screen on every OnGUI call. FadeIn
 * takes its alpha from opaque to clear over a duration, and FadeOut takes it from clear to opaque.
 * Start must run before a fade draws, because it creates the texture. Calling SetFadeConstVal
 * after starting a fade fixes the blend fraction instead of following elapsed time.
 */
using System;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class FadeInOut : MonoBehaviour {
	private Texture2D theTexture;
	private float StartTime = -2;
	private float duration;
	private Color color;
	private bool isActive;
	private bool fadeIn;
	private float constVal = -1.0f;
	
	public virtual void Start(){
		theTexture = new Texture2D(1, 1);
	}

	public virtual void FadeIn(float dur){
		// Reuses FadeOut's setup, then flips the direction.
		FadeOut(dur);
		fadeIn = true;
		constVal = -1.0f;
	}
	
	public virtual void FadeOut(float dur){
		StartTime = Time.time;
		duration = dur;
		color = Color.black;
		isActive = true;
		fadeIn = false;
		constVal = -1.0f;
	}

	public virtual void SetFadeConstVal(float val){
		constVal = val;
	}
	
	public virtual void OnGUI(){
		if(!isActive) return;
		if(Time.time-StartTime <= duration){
			// A negative constVal follows time, and a duration of 0 or less jumps to the end
			// value. For example, a 1 s fade-in at 0.25 s elapsed gives alpha 0.75.
			if(fadeIn) color.a = Mathf.Lerp(1, 0, constVal < 0 ? ( (duration <= 0) ? 1.0f : (Time.time - StartTime) / duration ) : constVal );
			else color.a = Mathf.Lerp(0, 1, constVal < 0 ? ( (duration <= 0) ? 1.0f : (Time.time - StartTime) / duration ) : constVal );
			theTexture.SetPixel(0, 0, color);
			theTexture.Apply();
			GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), theTexture);
		}else{
			// Once the duration has passed, drawing stops, so a finished fade-out no longer covers
			// the screen.
			isActive = false;
		}
	}
}
