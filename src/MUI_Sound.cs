using UnityEngine;

/// <summary>
/// Interface sounds by id (0 = OK), played through this object's AudioSource when interface sound
/// effects are on.
/// </summary>
[System.Serializable]
public class MUI_Sound : MonoBehaviour
{
	public AudioClip[] sounds;

	static MUI_Sound instance;

	public virtual void Awake()
	{
		instance = this;
	}

	public static void Play(int id)
	{
		if (!instance || !MUI_data.Get(eCheck.interfaceSoundEffects))
			return;
		if (instance.sounds == null || id < 0 || id >= instance.sounds.Length || !instance.sounds[id])
			return;
		AudioSource source = instance.audio;
		if (!source)
			return;
		source.clip = instance.sounds[id];
		source.volume = MUI_data.GetFloat(eSlider.interfaceSoundEffectsVolume);
		source.Play();
	}
}
