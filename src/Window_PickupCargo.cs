/*
 * Shows a picked-up cargo icon and its count for a short time. The static Show uses the instance
 * stored in Awake, so it needs an awakened window. Update hides the icon once the stored time has
 * passed.
 */
using System;
using UnityEngine;

[Serializable]
public class Window_PickupCargo : MonoBehaviour
{
	[NonSerialized]
	private static Window_PickupCargo instance;

	public Renderer icon;

	public TextMesh text;

	private int time;

	public virtual void Awake()
	{
		instance = this;
	}

	public virtual void Start()
	{
		icon.gameObject.SetActive(false);
	}

	public virtual void Update()
	{
		if (!(time > Time.time))
		{
			icon.gameObject.SetActive(false);
			// Moves the deadline far ahead so the hide is not repeated every frame.
			time = (int)(Time.time + 1000f);
		}
	}

	public static void Show(eCargo type, int count)
	{
		instance.icon.gameObject.SetActive(true);
		instance.icon.material = Cargo.GetIcon(type);
		instance.text.text = "x" + count;
		// The deadline is truncated to whole seconds: at time 10.7 it becomes 13, so the icon
		// shows for about 2.3 seconds.
		instance.time = (int)(Time.time + 3f);
		if (MUI_data.Get(eCheck.interfaceSoundEffects))
		{
			instance.audio.volume = MUI_data.GetFloat(eSlider.interfaceSoundEffectsVolume);
			instance.audio.Play();
		}
	}

	public virtual void Main()
	{
	}
}
