/*
 * When Platform.testScreenshotsActive is set, reads testing keyboard shortcuts every frame to
 * cycle screen resolutions, capture screenshots, switch language or advance the player's hour.
 * Update calls StepScreenshots, which runs at most one of its else-if shortcuts per frame.
 * Resolutions are indexed 1 to 6 through the static currResolutionNum. Screenshot files are named
 * from the current size, language and the static screenNum counter. Start stores the component in
 * the static instance.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class TestingHelper : MonoBehaviour
{
	public int       addGold;
	public int       addExp;
	public int       setTask;
	public int       setMap;
	public int       setBase;
	public TestingShipInfo[] addShip;
	public float     hitHull;
	public float     hitSails;
	public float     hitCrew;
	public int       hitGuns;
	public bool      resetSavegame;
	public bool      addShipPlan;
	public bool      addTreasureMap;
	public bool      resetTreasureMap;
	public int       fastTimeSpeed;
	public bool      removeCurrentShip;
	public bool      fullReputation;
	public bool      zeroReputation;
	public int      setDay;
	private bool       adding;
	[NonSerialized]
	public static TestingHelper instance;
	[NonSerialized]
	public static int currResolutionNum;
	[NonSerialized]
	public static int screenNum = 1;

	public TestingHelper(){
		this.setBase=-2 ;
	}

	public virtual IEnumerator Start()
	{
		instance=this;
		yield return new WaitForSeconds(0.5f);
	}

	public virtual void  Update (){
		StepScreenshots();
	}

	public virtual void  NextResolution (){
		currResolutionNum ++;
		// Wraps so that the step after 6 is 1 (960x640); from the initial 0, the first call
		// selects 1.
		if(currResolutionNum>6)
			currResolutionNum=1;
		ChangeResolution(currResolutionNum);
	}

	public virtual void  ChangeResolution ( int num  ){
		int xResolution = 0;
		int yResolution = 0;
		currResolutionNum=num;
		// Any num outside 1 to 6 matches no case, so both sizes stay 0 for the call below.
		switch(currResolutionNum){
			case 1:{
				xResolution = 960;
				yResolution = 640;
				break;
			}
			case 2:{
				xResolution = 1136;
				yResolution = 640;
				break;
			}
			case 3:{
				xResolution = 1334;
				yResolution = 750;
				break;
			}
			case 4:{
				xResolution = 2208;
				yResolution = 1242;
				break;
			}
			case 5:{
				xResolution = 2048;
				yResolution = 1536;
				break;
			}
			case 6:{
				xResolution = 2732;
				yResolution = 2048;
				break;
			}
		}
		// The false argument requests windowed mode.
		Screen.SetResolution (xResolution,yResolution,false);
	}

	public virtual void  StepScreenshots (){
		if(!Platform.testScreenshotsActive)
			return;
		// Checked apart from the else-if chain, so it can fire in the same frame as one of them.
		if (KeyboardShortcuts.GetKeyDown (KbdShortcut.Testing_SwitchNoTripHours))
			Platform.testScreenshotsNoTripHours = !Platform.testScreenshotsNoTripHours;
		if (KeyboardShortcuts.GetKeyDown (KbdShortcut.Testing_NextResolution))
			NextResolution ();
		else if (KeyboardShortcuts.GetKeyDown (KbdShortcut.Testing_TakeScreenshot)) {
			TakeScreenshot ();
			screenNum++;
		}else if (KeyboardShortcuts.GetKeyDown (KbdShortcut.Testing_NextLanguage))
			LoadNextLanguage ();
		else if (KeyboardShortcuts.GetKeyDown (KbdShortcut.Testing_TakeScreenshotAllRes)) {
			StartCoroutine(TakeScreenshotAllRes());
			// The coroutine runs synchronously only to its first yield, so from screenNum 1 this
			// makes it 2 before any capture; the six shots are named _2, and the coroutine's own
			// increment leaves 3.
			screenNum++;
		}else if (KeyboardShortcuts.GetKeyDown (KbdShortcut.Testing_NextHour)) {
			// Wraps 23 back to 0.
			Player.hour=(Player.hour+1)%24;
		}
	}

	public virtual void  TakeScreenshot (){
		Application.CaptureScreenshot(("Screenshot_"+Screen.width)+"x"+Screen.height+"_"+Trl.GetLanguage()+"_"+screenNum+".png");
	}

	public virtual IEnumerator TakeScreenshotAllRes(){
		for(int i=1;i<=6;++i){
			ChangeResolution (i);
			// Waiting a frame lets the resolution change take effect, and end of frame places the
			// capture after rendering.
			yield return null;
			yield return new WaitForEndOfFrame();
			TakeScreenshot ();
			yield return null;
		}
		screenNum++;
	}

	public virtual void  LoadNextLanguage (){
		LocalizationInfo[] locs =GameConfig.GetLocalizationsInfo ();
		for(int i=0;i<locs.Length;++i){
			// If the current language is not in the list, nothing changes; otherwise it moves to
			// the next entry, wrapping from the last to the first, and break stops the loop after
			// i was altered.
			if (Trl.GetLanguage () == locs [i].languageCode) {
				if (i + 1 < locs.Length) 
					i++;
				else
					i = 0;
				Trl.SetLanguage(locs[i].languageCode);
				// FindObjectsOfTypeAll also returns inactive objects, so those get retranslated
				// too.
				Translation[] trans = (Translation[])Resources.FindObjectsOfTypeAll(typeof(Translation));
				foreach(Translation tran in trans)
					tran.Translate();
				break;
			}
		}
	}

	public virtual void Main (){}
}
