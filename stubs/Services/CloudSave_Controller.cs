// Stands in for the cloud-save client's sign-in and sync controller: the cloud copy of the save is kept per account by the game's web server (CloudSave_Config.URLtoServer).
using System;
using System.Collections.Generic;
using System.Net.Http;
using UnityEngine;

public class CloudSave_Controller
{
	// Seconds between two checks for a changed local save.
	public const float sendInterval = 3f;

	public static CloudSave_Controller Instance = new CloudSave_Controller();

	static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(5) };
	static float nextCheckTime;

	// What the cloud status line shows.
	public string status = "Not signed in";
	// The local and the cloud save of a conflict waiting for the user's choice.
	public string conflictLocal, conflictCloud;
	// The sign-in's sync is done (no conflict pending): changed local saves may be sent.
	bool synced;
	// The save the cloud holds as far as this client knows.
	string lastSynced;

	// The next check for a changed local save comes on the next frame.
	public static void ResetLastSendTime()
	{
		nextCheckTime = 0;
	}

	/// <summary>
	/// Signs in on the web server (any mail and password work; an unknown mail gets a new account),
	/// then syncs the local save with the account's cloud save.
	/// </summary>
	public virtual void SignIn(string email, string password)
	{
		email = email.Trim();
		CloudSave_UserSession.logged_account_id = 0;
		synced = false;
		conflictLocal = conflictCloud = null;
		if (email.Length == 0 || password.Length == 0)
		{
			status = "Enter your e-mail and password";
			return;
		}
		CloudSave_UserSession.logged_email = email;
		CloudSave_UserSession.logged_password = password;
		CloudSave_UserSession.session_id = string.Empty;
		string reply = Post("Login"), id = null, sid = null, name = null;
		if (reply == null || !CloudSave_Utils.GetValueOfTag(reply, "ACCOUNT_ID", ref id) || !CloudSave_Utils.GetValueOfTag(reply, "SID", ref sid))
		{
			status = "Cannot sign in: no answer from the server";
			return;
		}
		CloudSave_Utils.GetValueOfTag(reply, "PLAYER_NAME", ref name);
		CloudSave_UserSession.session_id = sid;
		CloudSave_UserSession.logged_player_name = name ?? string.Empty;
		CloudSave_UserSession.logged_account_id = uint.Parse(id);
		status = "Signed in as " + email;
		Sync();
	}

	// The local save against the cloud's: the newer one wins, two different characters ask the user.
	void Sync()
	{
		CloudSave_GameInterface game = CloudSave_GameInterface.instance;
		string reply = Post("CloudSave_Download", "SaveName", game.GetSaveName()), cloud = " ";
		if (reply == null)
		{
			status += " (cloud save not reached)";
			return;
		}
		CloudSave_Utils.GetValueInsideTag(reply, "SAVE", ref cloud);
		string local = game.ExportGameSave();
		switch (game.CompareSave(local, cloud))
		{
		case CloudSave_GameInterface.CompareSaveResult.FirstBigger:
			Upload(local);
			break;
		case CloudSave_GameInterface.CompareSaveResult.SecondBigger:
			game.ImportGameSave(cloud);
			lastSynced = cloud;
			break;
		case CloudSave_GameInterface.CompareSaveResult.Draw:
			lastSynced = cloud;
			break;
		case CloudSave_GameInterface.CompareSaveResult.TwoDifferentCharacters:
			conflictLocal = local;
			conflictCloud = cloud;
			game.ShowCloudSavesConflictMessageBox();
			return;
		}
		synced = true;
	}

	/// <summary>
	/// The user's answer to the conflict box: the cloud save replaces the local one, or the local one
	/// replaces the cloud's.
	/// </summary>
	public virtual void ResolveConflict(bool useCloudSave)
	{
		if (conflictCloud == null)
			return;
		if (useCloudSave)
		{
			CloudSave_GameInterface.instance.ImportGameSave(conflictCloud);
			lastSynced = conflictCloud;
		}
		else
			Upload(conflictLocal);
		conflictLocal = conflictCloud = null;
		synced = true;
	}

	// Every frame, from the package's object: the status line in the main menu, and every
	// sendInterval seconds the changed local save goes to the cloud.
	public virtual void Update(CloudSave_GameInterface game)
	{
		if (Application.loadedLevelName == LoadingLevel.levelMainMenu)
		{
			GameObject line = game.GetCloudStatusLineObject();
			TextMesh text = line ? (TextMesh)line.GetComponent(typeof(TextMesh)) : null;
			if (text && text.text != status)
				text.text = status;
		}
		if (Time.time >= nextCheckTime || Time.time + sendInterval < nextCheckTime)
		{
			nextCheckTime = Time.time + sendInterval;
			TrySendChangedLocalSave();
		}
	}

	public virtual void TrySendChangedLocalSave()
	{
		CloudSave_GameInterface game = CloudSave_GameInterface.instance;
		if (!CloudSave_UserSession.IsLoggedIn() || !synced || !game || !game.CanSendChangedLocalSaveInCurrentLevel())
			return;
		string save = game.ExportGameSave();
		if (save.Trim().Length > 0 && save != lastSynced)
			Upload(save);
	}

	public virtual void TrySendDeletedSave()
	{
		if (!CloudSave_UserSession.IsLoggedIn() || !synced)
			return;
		if (Post("CloudSave_Delete", "SaveName", CloudSave_GameInterface.instance.GetSaveName()) != null)
			lastSynced = " ";
	}

	void Upload(string save)
	{
		if (Post("CloudSave_Upload", "SaveName", CloudSave_GameInterface.instance.GetSaveName(), "Save", save) != null)
			lastSynced = save;
	}

	// Posts the action with the signed-in account's fields, as the game's web requests do; the reply,
	// or null when the server is not reached.
	static string Post(string action, params string[] fields)
	{
		CloudSave_GameInterface game = CloudSave_GameInterface.instance;
		var form = new List<KeyValuePair<string, string>>();
		string[] all = { "Action", action, "Hash", CloudSave_Config.gameHashCode, "GameName", game.GetGameID(), "GameVersion", game.GetGameVersion(),
			"SID", CloudSave_UserSession.session_id, "Mail", CloudSave_Utils.AES_encrypt(CloudSave_UserSession.logged_email),
			"Password", CloudSave_Utils.AES_encrypt(CloudSave_UserSession.logged_password, true) };
		for (int i = 0; i < all.Length; i += 2)
			form.Add(new KeyValuePair<string, string>(all[i], all[i + 1]));
		for (int i = 0; i < fields.Length; i += 2)
			form.Add(new KeyValuePair<string, string>(fields[i], fields[i + 1]));
		try
		{
			return client.PostAsync(CloudSave_Config.URLtoServer, new FormUrlEncodedContent(form)).Result.Content.ReadAsStringAsync().Result;
		}
		catch (Exception e)
		{
			Debug.Log("CloudSave_Controller: " + action + " failed: " + e.GetBaseException().Message);
			return null;
		}
	}
}
