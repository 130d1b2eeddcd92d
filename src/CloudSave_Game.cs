/*
 * Connects the game to a cloud-save layer by overriding CloudSave_GameInterface. It reports the
 * game ID, version and language, finds cloud UI objects by path under MUI_Camera, and allows local
 * saves to be sent only outside the loading scene. The whole save moves as one semicolon-separated
 * string through Player's store and load calls. GetSavePreviewLabels and GetSavePreview each build
 * five newline-separated lines. CompareSave ranks two saves by year, then by total hours, then by
 * experience.
 */
using System;
using Boo.Lang;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class CloudSave_Game : CloudSave_GameInterface {
	public static bool IsCloudEnabled(){
		return !Platform.testVersionWithoutSaves;
	}

	[NonSerialized]
	public static string gameID = "ThePirate";

	[NonSerialized]
	public static string gameVersion = "1.0.0.0";

	public override string GetTextsLanguageID(){
		return Trl.GetLanguage();
	}

	public override string GetGameID(){
		return gameID;
	}

	public override string GetGameVersion(){
		return gameVersion;
	}

	public override void BackToMainMenuScene(){
		Application.LoadLevel(LoadingLevel.levelMainMenu);
	}

	public override string GetSaveName(){
		return "gameplay";
	}

	public override GameObject GetCloudStatusLineObject(){
		// Returns null when either the camera or the child at that path is missing, so scenes
		// without this UI have no status line.
		GameObject cam = GameObject.Find("MUI_Camera");
		if(!cam) return null;
		Transform txtTr = cam.transform.Find("MainScreen/Anchor Center/Cloud_Status_Text");
		return txtTr ? txtTr.gameObject : null;
	}

	public override bool CanSendChangedLocalSaveInCurrentLevel(){
		// Sending is blocked only while the scene named loading is active, compared
		// case-insensitively; every other scene allows it.
		return !String.Equals(Application.loadedLevelName, "loading", StringComparison.OrdinalIgnoreCase);
	}

	public override bool ShowCloudSavesConflictMessageBox(){
		// The box is shown only when the main menu scene is loaded and both the camera and its
		// CloudConflictMessage child exist. Otherwise it returns false and nothing changes.
		if( !String.Equals(Application.loadedLevelName, "mainmenu", StringComparison.OrdinalIgnoreCase) ) return false;
		GameObject cam = GameObject.Find("MUI_Camera");
		if(!cam) return false;

		Transform obj = cam.transform.Find("CloudConflictMessage");
		if(!obj) return false;

		// With DontRequireReceiver, a missing MUISetupHideAll handler is ignored and the message
		// still gets activated.
		Component setup = cam.GetComponent("MUI_setup_ShowHide");
		if (setup)
			setup.SendMessage("MUISetupHideAll", true, SendMessageOptions.DontRequireReceiver);

		obj.gameObject.SetActive(true);
		return true;
	}

	public override void PlaySound(CloudSave_GameInterface.SoundType sndType){
		// Only the OK type plays a sound; every other sound type is ignored.
		if(sndType == CloudSave_GameInterface.SoundType.OK) MUI_Sound.Play(0);//OK sound
	}

	public override void OnShowCloudScreens(){
	}

	public override bool IsShowImportFromOldCloudButton(){
		return false;
	}

	public override void OnImportFromOldCloud(){
	}

	public override bool IsShowFirstTimeLoginImportOldCloudMessage(){
		return false;
	}

	public override string ExportGameSave(){
		// With no local save this returns a single space, not an empty string. CompareSave trims
		// it, so that save counts as empty there.
		return Player.HaveGameSave() ? Player.LoadGameSave() : " ";
	}

	public override void ImportGameSave(string cloudSave){
		// The cloud string becomes the local save before Player is notified, and then the
		// removed-ads state carried by the imported save is applied again.
		Player.StoreGameSave( cloudSave );
		Player.OnImportedCloudSave();
		if( Player.HasRemovedAds() ) GameAdsController.OnHasRemovedAds();
	}

	public override string GetSavePreviewLabels(){
		string ret = string.Empty;
		ret += Trl.Get("tDay");
		ret += "\n" + Trl.Get("tHourBig");
		ret += "\n" + Trl.Get("tGold");
		ret += "\n" + Trl.Get("tBases");
		ret += "\n" + Trl.Get("tExperience");
		return ret;
	}

	//pass nothing to save/cloud_ui on import/overwrite screen, if save is empty, you can custom it
	public override string GetSavePreview(string save){
		// Strings of 10 characters or fewer, or with fewer than 10 fields, give an empty preview.
		// Bases is field 6 plus one, clamped at 0: a field of 2 shows 3, and a field of -5 shows
		// 0.
		if( save.Length > 10 ){
			string[] arr = save.Split(";"[0]);
			if( arr.Length > 9 ){
				
				// int.Parse throws if any of these fields is not an integer.
				int hour 		= int.Parse( arr[3] );
				int dayOfYear 	= int.Parse( arr[4] );
				int year 		= int.Parse( arr[5] );
				
				int gold 		= int.Parse( arr[1] );
				int bases 		= int.Parse( arr[6] )+1;
				int exp 		= int.Parse( arr[9] );
				
				if(bases < 0) bases = 0;
				
				string ret = string.Empty;
				ret += hour;
				ret += "\n" + dayOfYear;
				ret += "\n" + gold;
				ret += "\n" + bases;
				ret += "\n" + exp;
				return ret;
			}
		}
		return string.Empty;
	}

	//How compare saves, bigger is better
	public override CloudSave_GameInterface.CompareSaveResult CompareSave(string save1, string save2){		
		// Trimming first makes the single-space export of a missing save equal to an empty save.
		save1 = save1.Trim();
		save2 = save2.Trim();
		if( save1 == save2 ) return CloudSave_GameInterface.CompareSaveResult.Draw;

		// An empty save loses to any non-empty one, and two empty saves draw.
		if( save1.Length == 0 ){
			if( save2.Length > 0 ) return CloudSave_GameInterface.CompareSaveResult.SecondBigger;

			return CloudSave_GameInterface.CompareSaveResult.Draw;
		} else if( save2.Length == 0 ) return CloudSave_GameInterface.CompareSaveResult.FirstBigger;

		// Reads fields 0, 3, 4, 5 and 13 of each save. A save with fewer than 14 fields throws an
		// index exception, and a non-numeric field throws from int.Parse.
		string[] arr1 = save1.Split(";"[0]);
		int year1	= int.Parse( arr1[0] );	
		int day1	= int.Parse( arr1[3] );	
		int hour1 	= int.Parse( arr1[4] );
		int exp1	= int.Parse( arr1[5] );
		string netName1 = arr1[13];

		string[] arr2 = save2.Split(";"[0]);
		int year2	= int.Parse( arr2[0] );	
		int day2	= int.Parse( arr2[3] );	
		int hour2 	= int.Parse( arr2[4] );
		int exp2	= int.Parse( arr2[5] );
		string netName2 = arr2[13];

		// When both net names carry a save UID and they differ, the saves are reported as
		// different characters and are not ranked by progress.
		if(Player.HaveSaveUIDInNetName(netName1) && Player.HaveSaveUIDInNetName(netName2)){
			if(netName1 != netName2) return CloudSave_GameInterface.CompareSaveResult.TwoDifferentCharacters;
		}

		// Days are folded into hours so one number orders time within a year. For example, day 2
		// hour 5 becomes 53, which beats day 1 hour 23 at 47.
		hour1 += day1 * 24;
		hour2 += day2 * 24;

		if(year1 > year2) return CloudSave_GameInterface.CompareSaveResult.FirstBigger;
		else if(year2 > year1) return CloudSave_GameInterface.CompareSaveResult.SecondBigger;

		// Experience decides only when the year and the total hours are equal.
		if(hour1 != hour2){
			if(hour1 > hour2) return CloudSave_GameInterface.CompareSaveResult.FirstBigger;
			else return CloudSave_GameInterface.CompareSaveResult.SecondBigger;
		} else if(exp1 > exp2) return CloudSave_GameInterface.CompareSaveResult.FirstBigger;
		else if(exp2 > exp1) return CloudSave_GameInterface.CompareSaveResult.SecondBigger;

		return CloudSave_GameInterface.CompareSaveResult.Draw;
	}
}
