/*
 * When enabled, sends the named message to the target and passes itself, so the receiver can read
 * callbackParam.
 */
using UnityEngine;

[System.Serializable]
public class CallbackOnEnable : MonoBehaviour
{
	public GameObject callbackTarget;
	public string callbackFunction;
	public string callbackParam;

	public virtual void OnEnable()
	{
		if (callbackTarget && callbackFunction.Length > 0)
			callbackTarget.SendMessage(callbackFunction, this, SendMessageOptions.DontRequireReceiver);
	}
}
