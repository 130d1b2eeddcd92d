using UnityEngine;

/// <summary>
/// Shows its objects while a game condition holds: it sends "GameCondition_" + condition with a
/// GameConditionResult to the receiver (e.g. Mission_UI.GameCondition_CanShowScreenshotButton) and
/// reads the answer, twice a second and when asked.
/// </summary>
[System.Serializable]
public class ShowGameCondition : MonoBehaviour
{
	// Object carrying the GameCondition_ handler; this object when not set.
	public GameObject receiver;
	public string condition = string.Empty;
	public GameObject[] objectsToShow;
	public float checkInterval = 0.5f;

	float nextCheck;
	bool shown;
	bool applied;

	public virtual void OnEnable()
	{
		UpdateShow(true);
	}

	public virtual void Update()
	{
		if (Time.unscaledTime >= nextCheck)
			UpdateShow(false);
	}

	/// <summary>
	/// Asks the condition again; the objects are set when the answer changed, or always with force.
	/// </summary>
	public virtual void UpdateShow(bool force)
	{
		nextCheck = Time.unscaledTime + checkInterval;
		GameConditionResult r = new GameConditionResult();
		GameObject to = receiver ? receiver : gameObject;
		to.SendMessage("GameCondition_" + condition, r, SendMessageOptions.DontRequireReceiver);
		if (!force && applied && r.result == shown)
			return;
		applied = true;
		shown = r.result;
		if (objectsToShow != null)
			foreach (GameObject go in objectsToShow)
				if (go)
					go.SetActive(shown);
	}
}
