// Stands in for the cloud-save client's conflict screen on the game's CloudConflictMessage: both saves' previews and the user's choice.
using UnityEngine;

public class CloudSave_ConflictScreen : MonoBehaviour
{
	public TextMesh labels;
	public TextMesh localSave;
	public TextMesh cloudSave;

	public virtual void OnEnable()
	{
		CloudSave_Controller c = CloudSave_Controller.Instance;
		CloudSave_GameInterface game = CloudSave_GameInterface.instance;
		if (c.conflictCloud == null || !labels)
			return;
		labels.text = game.GetSavePreviewLabels();
		localSave.text = game.GetSavePreview(c.conflictLocal);
		cloudSave.text = game.GetSavePreview(c.conflictCloud);
	}

	public virtual void UseCloudSave()
	{
		gameObject.SetActive(false);
		CloudSave_Controller.Instance.ResolveConflict(true);
	}

	public virtual void KeepLocalSave()
	{
		gameObject.SetActive(false);
		CloudSave_Controller.Instance.ResolveConflict(false);
	}
}
