/*
 * Plays looping background music as a single persistent object that outlives scene loads. Every
 * 3.75 seconds it picks battle or exploration music depending on whether an enemy ship is in the
 * area. A change of music type swaps the clip array and fades the current track out. The next
 * track from the new array then starts at the slider volume. The music checkbox and slider in
 * MUI_data control whether music plays and how loud.
 */
using UnityEngine;

public class MusicManager : MonoBehaviour
{
	public bool enableMusicOnStart;

	AudioClip[] clip;
	public AudioClip[] clipExploration;
	public AudioClip[] clipBattle;
	public AudioClip[] clipMenu;

	bool change = false;
	static MusicManager instance;
	int lastClip = -1;

	public float checkTime = 0;

	/// <summary>
	/// The first instance becomes the shared one and is kept across scenes; any later copy destroys
	/// its own GameObject.
	/// </summary>
	public virtual void Awake()
	{
		if (instance != null)
			Destroy(gameObject);
		else
		{
			instance = this;
			DontDestroyOnLoad(gameObject);
		}
	}

	public virtual void Start()
	{
		if (enableMusicOnStart)
		{
			MUI_data.SetFloat(eSlider.Music, 0.3f);
			MUI_data.Set(eCheck.Music, true);
		}
		// UpdateClip sets change, which would trigger a fade-out, so it is cleared at once and the
		// first track starts without a fade.
		UpdateClip();

		change = false;
	}

	public virtual void Play()
	{
		int last = lastClip;
		// On the first call last stays -1, so the loop below never runs and clip 0 always plays
		// first.
		if (lastClip == -1)
			lastClip = 0;

		if (clip.Length < 1) return;

		if (clip.Length == 1)
			lastClip = 0;
		else
			while (last == lastClip)
				lastClip = UnityEngine.Random.Range(0, clip.Length);

		audio.clip = clip[lastClip];
		audio.Play();
	}

	public virtual void Stop()
	{
		if (instance) instance.audio.Stop();
	}

	public virtual void Resume()
	{
		if (instance) instance.audio.Play();
	}

	public virtual void Update()
	{
		// While an iOS interstitial shows, music is stopped and all other music logic is skipped.
		if (Platform.iOS && GameAdsController.IsShowingInterstitialNow())
		{
			if (audio.isPlaying)
			{
				DevConsole.Log("ShowingInterstitial -> audio.Stop");
				audio.Stop();
			}
		}
		else
		{
			if (checkTime < Time.time)
			{
				checkTime = Time.time + 3.75f;

				if (ShipsManager.IsEnemyShipInArea())
					Battle();
				else
					Exploration();
			}

			if (change)
			{
				// Volume drops by one unit per second, so from 0.3 the fade lasts about 0.3
				// seconds.
				if (audio.isPlaying && audio.volume > 0)
					audio.volume = audio.volume - Time.deltaTime;
				if (!audio.isPlaying || audio.volume < 0.001f)
				{
					audio.Stop();
					change = false;
				}
			}

			// The slider volume is only restored after a fade ends, so it does not fight the fade.
			if (!change && audio.volume != MUI_data.GetFloat(eSlider.Music))
				audio.volume = MUI_data.GetFloat(eSlider.Music);

			if (!MUI_data.Get(eCheck.Music) && audio.isPlaying)
				audio.Stop();
			else if (MUI_data.Get(eCheck.Music) && !audio.isPlaying)
				Play();
		}
	}

	static MusicType clipType = MusicType.menu;

	static void Battle()
	{
		SetTypeIfDifferent(MusicType.battle);
	}
	static void Exploration()
	{
		SetTypeIfDifferent(MusicType.exploration);
	}

	/// <summary>
	/// Calling SetType with the current type would restart the fade; this guard avoids that.
	/// </summary>
	public static void SetTypeIfDifferent(MusicType type)
	{
		if (clipType != type)
			SetType(type);
	}
	public static void SetType(MusicType type)
	{
		clipType = type;

		if (instance)
			instance.UpdateClip();
	}

	public virtual void UpdateClip()
	{
		change = true;
		switch (clipType)
		{
			case MusicType.menu:
				clip = clipMenu;
			break;

			case MusicType.exploration:
				clip = clipExploration;
			break;

			case MusicType.battle:
				clip = clipBattle;
			break;
		}
	}
}
