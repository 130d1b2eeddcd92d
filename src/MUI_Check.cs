using UnityEngine;

/// <summary>
/// A settings checkbox: a click turns its MUI_data setting on or off.
/// </summary>
[System.Serializable]
public class MUI_Check : MonoBehaviour
{
	public eCheck setting;

	public virtual void Click()
	{
		MUI_data.Set(setting, !MUI_data.Get(setting));
	}
}
