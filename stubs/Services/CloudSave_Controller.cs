// Stands in for the cloud-save client's sync controller: the "cloud" is the local PlayerPrefs key CloudSave_Local.
using UnityEngine;

public class CloudSave_Controller
{
	public const string localKey = "CloudSave_Local";

	public static CloudSave_Controller Instance = new CloudSave_Controller();

	// Sends are not throttled here, so there is no send time to reset.
	public static void ResetLastSendTime()
	{
	}

	public virtual void TrySendChangedLocalSave()
	{
		CloudSave_GameInterface game = CloudSave_GameInterface.instance;
		if (!CloudSave_UserSession.IsLoggedIn() || !game || !game.CanSendChangedLocalSaveInCurrentLevel())
			return;
		PlayerPrefs.SetString(localKey, game.ExportGameSave());
		PlayerPrefs.Save();
	}

	public virtual void TrySendDeletedSave()
	{
		if (!CloudSave_UserSession.IsLoggedIn())
			return;
		PlayerPrefs.DeleteKey(localKey);
		PlayerPrefs.Save();
	}
}
