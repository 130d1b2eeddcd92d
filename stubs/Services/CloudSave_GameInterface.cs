// Stands in for the cloud-save client package's game hooks: the base class the game's CloudSave_Game fills in.
using UnityEngine;

public abstract class CloudSave_GameInterface : MonoBehaviour
{
	public enum CompareSaveResult
	{
		Draw,
		FirstBigger,
		SecondBigger,
		TwoDifferentCharacters,
	}

	public enum SoundType
	{
		OK,
	}

	public static CloudSave_GameInterface instance;

	// The package's object lives across scenes (the game scene sends saves, the lobby's web requests
	// need it); a later copy, as each visit to the main menu makes, removes itself.
	public virtual void Awake()
	{
		if (instance && instance != this)
		{
			Destroy(gameObject);
			return;
		}
		instance = this;
		DontDestroyOnLoad(gameObject);
	}

	// The package's controller runs on this object: the status line and the sending of changed saves.
	public virtual void Update()
	{
		CloudSave_Controller.Instance.Update(this);
	}

	public abstract string GetTextsLanguageID();
	public abstract string GetGameID();
	public abstract string GetGameVersion();
	public abstract void BackToMainMenuScene();
	public abstract string GetSaveName();
	public abstract GameObject GetCloudStatusLineObject();
	public abstract bool CanSendChangedLocalSaveInCurrentLevel();
	public abstract bool ShowCloudSavesConflictMessageBox();
	public abstract void PlaySound(SoundType sndType);
	public abstract void OnShowCloudScreens();
	public abstract bool IsShowImportFromOldCloudButton();
	public abstract void OnImportFromOldCloud();
	public abstract bool IsShowFirstTimeLoginImportOldCloudMessage();
	public abstract string ExportGameSave();
	public abstract void ImportGameSave(string cloudSave);
	public abstract string GetSavePreviewLabels();
	public abstract string GetSavePreview(string save);
	public abstract CompareSaveResult CompareSave(string save1, string save2);
}
