/*
 * Logs the object's name every time this component is disabled.
 */
using UnityEngine;

[System.Serializable]
public class disableAlert : MonoBehaviour {
	public virtual void OnDisable ()	{
		Debug.Log("===Iam disabled "+this.name);
	}
}
