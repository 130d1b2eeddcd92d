using UnityEngine;
using System;

/// <summary>
/// Slider with a value from 0 to 1; moving it calls the value-changed callback. A settings slider
/// (isSetting) shows and keeps its value in MUI_data under setting.
/// </summary>
[System.Serializable]
public class MUI_Slider : MonoBehaviour
{
	public float val;
	public bool isSetting;
	public eSlider setting;

	Action<MUI_Slider, float> valChanged;

	public virtual void OnEnable()
	{
		if (isSetting)
			val = MUI_data.GetFloat(setting);
	}

	/// <summary>
	/// Sets the value shown without calling the callback.
	/// </summary>
	public virtual void SetCustomVal(float v)
	{
		val = Mathf.Clamp01(v);
	}

	public virtual void SetValChangedCallback(Action<MUI_Slider, float> callback)
	{
		valChanged = callback;
	}

	/// <summary>
	/// The player moves the slider.
	/// </summary>
	public virtual void SetVal(float v)
	{
		val = Mathf.Clamp01(v);
		if (isSetting)
			MUI_data.SetFloat(setting, val);
		if (valChanged != null)
			valChanged(this, val);
	}
}
