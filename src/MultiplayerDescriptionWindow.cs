using UnityEngine;

public class MultiplayerDescriptionWindow : MonoBehaviour
{
	public TextMesh description;
	
	public GameObject buttonClose;
	public GameObject buttonEnter;
	public GameObject buttonCloseNotAvailable;

	protected string descriptionText;

	/// <summary>
	/// Multiplayer entry is only offered to logged-in players; otherwise the description is
	/// replaced with a login notice, until a logged-in player opens the window again.
	/// </summary>
	public void OnEnable()
	{
		if (descriptionText == null)
			descriptionText = description.text;
		if (CloudSave_UserSession.IsLoggedIn())
		{
			description.text = descriptionText;
			description.SendMessage("TextChanged", SendMessageOptions.DontRequireReceiver);
			buttonClose.SetActive(true);
			buttonEnter.SetActive(true);
			buttonCloseNotAvailable.SetActive(false);
		}
		else
		{
			description.text = Trl.Get("tNetInfoMustBeLoggedInToEnterMultiplayer");
			
			// Tells any listener on the text object that the text changed; no receiver is
			// required.
			description.SendMessage("TextChanged", SendMessageOptions.DontRequireReceiver);
			
			buttonClose.SetActive(false);
			buttonEnter.SetActive(false);
			buttonCloseNotAvailable.SetActive(true);
		}
	}
}
