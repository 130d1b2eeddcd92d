using UnityEngine;

/// <summary>
/// Shows the translation of key on this object's TextMesh; the key defaults to the text the mesh
/// starts with.
/// </summary>
[System.Serializable]
public class Translation : MonoBehaviour
{
	public string key;

	public virtual void Start()
	{
		Translate();
	}

	public virtual void Translate()
	{
		TextMesh mesh = (TextMesh)GetComponent(typeof(TextMesh));
		if (!mesh) return;
		if (string.IsNullOrEmpty(key)) key = mesh.text;
		mesh.text = Trl.Get(key);
	}
}
