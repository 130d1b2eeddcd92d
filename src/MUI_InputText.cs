using UnityEngine;

/// <summary>
/// Text entry field: holds the typed text and shows it in its TextMesh.
/// </summary>
[System.Serializable]
public class MUI_InputText : MonoBehaviour
{
	// Shows the text; the TextMesh on this object when not set.
	public TextMesh textMesh;

	string _text = string.Empty;

	public string text
	{
		get { return _text; }
		set
		{
			_text = value ?? string.Empty;
			ShowText();
		}
	}

	public virtual void Awake()
	{
		if (!textMesh)
			textMesh = (TextMesh)GetComponent(typeof(TextMesh));
		ShowText();
	}

	protected virtual void ShowText()
	{
		if (textMesh)
			textMesh.text = _text;
	}
}
