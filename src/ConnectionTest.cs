/*
 * On start, shows the target URL on this object's TextMesh, then replaces it with the text
 * downloaded from that URL.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class ConnectionTest : MonoBehaviour
{
	public string url;

	public virtual void Start()
	{
		StartCoroutine(GetText());
	}

	public virtual IEnumerator GetText()
	{
		TextMesh tm = (TextMesh)GetComponent(typeof(TextMesh));
		tm.text = "Connecting to: " + url;
		
		WWW www = new WWW(url);
		yield return www;
		tm.text = www.text;
	}
}
