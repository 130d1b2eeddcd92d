using UnityEngine;

/// <summary>
/// The blank stand-in GameStart puts on the scene objects whose own classes are not in the code (the
/// MUI buttons and texts, the island terrain): it answers the messages they get. A click hides and
/// shows the objects set on it, then sends its function (with its parameter, if one was set) to its
/// target, as a button does.
/// </summary>
[System.Serializable]
public class ScenePlaceholder : MonoBehaviour
{
	public GameObject target;
	public string function;
	// What a click sends with its function, if anything: a number (MUI_SetParam), an object (a colour
	// swatch sends itself), a name (a building's button) or a direction (the treasure island's buttons).
	public object param;
	public GameObject[] hide;
	public GameObject[] show;
	public bool isEnabled = true;

	public virtual void Click()
	{
		if (!isEnabled)
			return;
		if (hide != null)
			foreach (GameObject go in hide)
				go.SetActive(false);
		if (show != null)
			foreach (GameObject go in show)
				go.SetActive(true);
		if (target && !string.IsNullOrEmpty(function))
		{
			if (param != null)
				target.SendMessage(function, param);
			else
				target.SendMessage(function);
		}
	}

	public virtual void MUI_SetGameObject(GameObject go) { target = go; }
	public virtual void MUI_SetFunction(string f) { function = f; }
	public virtual void MUI_SetParam(int p) { param = p; }
	public virtual void SetEnabled(bool e) { isEnabled = e; }
	// A close button told which window to open instead (Window_Multiplayer_Players after the match).
	public virtual void SetObjectToShow(GameObject go) { show = new[] { go }; }

	// A text or button that blinks for a while to show what is missing (not ready, empty team); nothing is drawn here.
	public virtual void StartBlinkTime(float t) { }

	public virtual void PrepareText(string t)
	{
		TextMesh tm = (TextMesh)GetComponent(typeof(TextMesh));
		if (tm)
			tm.text = Trl.Has(t) ? Trl.Get(t) : t;
	}

	public virtual void TextChanged() { }
	public virtual void Calculate() { }
	public virtual void Walk() { }
	public virtual void Stop() { }
	public virtual void SetSeed(int seed) { }
	public virtual void SetHMap(Texture map) { }
	public virtual void InitRandom() { }
}
