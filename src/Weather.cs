/*
 * Drives a global wind direction by slowly rotating this object's transform and publishing its
 * forward vector and yaw in static fields, and plays rain audio according to the settings.
 * ChangeWind runs as a coroutine that periodically sets change, a pending turn in degrees. Update
 * spends that turn by rotating the transform one degree per second until change reaches zero.
 * Awake must run before SetWindDirection, because that method uses the static instance.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class Weather : MonoBehaviour
{
	static public float windAngle;
	static public Vector3 windDir = new Vector3(1,0,0);
	float baseVolume = 1f;
	/// <summary>
	/// Pending wind turn in degrees; the sign gives the direction, and Update moves it toward zero.
	/// </summary>
	float change = 10f;
	static public Vector3 sunDir = new Vector3(1,0,0);
	static public float windStrength = 1f;
	static public bool storm;
	static public bool rain;
	static public bool dark;
	
	static Weather instance;
	
	static public void SetStorm(bool a)
	{
		storm = a;
		if(storm) windStrength = 1.2f;
		else windStrength = 1;
	}
	
	public virtual void Awake()
	{
		instance = this;
		windDir = new Vector3(1,0,0);
		windAngle = 0;
		change = 2;
		// The clip's starting volume is kept so the rain slider scales it instead of replacing it.
		baseVolume = audio.volume;
		
		windDir = windDir.normalized;
		windDir = transform.forward;
		windAngle = transform.eulerAngles.y;
	}
	
	public virtual IEnumerator Start()
	{
		// Nine frames pass before the wind starts changing, and inside a base or town it never
		// changes.
		yield return 0;
		yield return 0;
		yield return 0;
		yield return 0;
		yield return 0;
		yield return 0;
		yield return 0;
		yield return 0;
		yield return 0;
		if(!Player.IsInBaseOrTown()) StartCoroutine(ChangeWind());
	}
	
	static public void SetWindDirection(Vector3 newDir)
	{
		// Looking at position minus newDir leaves forward pointing opposite newDir.
		instance.transform.LookAt(instance.transform.position - newDir);
		windDir = instance.transform.forward;
		windAngle = instance.transform.eulerAngles.y;
	}
	
	public virtual IEnumerator ChangeWind()
	{
		if(MultiplayerGame.instance)
		{
			// Each loop in this coroutine never exits, so only the first matching mode runs. Here
			// a seed from MultiplayerGame drives an integer generator, and its top 15 bits map to
			// a turn between -15 and 15 degrees every minute.
			uint holdRand = (uint)(MultiplayerGame.instance.Rand());
			for(;;)
			{
				yield return new WaitForSeconds(60);
				holdRand = holdRand * 214013 + 2531011; // Microsoft Visual / Quick C/C++
				float rand = (holdRand >> 16) & 32767; // Microsoft Visual / Quick C/C++
				change = (-0.5f+rand/32767)*2*15;
			}
		}
		if(Player.openWorld)
		{
			yield return new WaitForSeconds(5);
			for(;;)
			{
				var ship = ShipControl.GetShip();
				if(ship)
				{
					float sAngle = ship.transform.eulerAngles.y;
					// The difference is wrapped into -180..180: a ship at 10 and wind at 350 give
					// -340, which is corrected to 20.
					change = sAngle - windAngle;
					if(change > 180) change = change - 360;
					if(change < -180) change = change + 360;
				}
				yield return new WaitForSeconds(20);
			}
		}
		for(;;)
		{
			yield return new WaitForSeconds(60);
			// The integer overload is used, so the turn ranges from -15 to 14 degrees.
			change = Random.Range(-15,15);
		}
	}
	
	public virtual void Update()
	{
		if(MUI_data.Get(eCheck.cRain))
		{
			float vol = MUI_data.GetFloat(eSlider.cRain);
			if(audio.volume != vol * baseVolume) audio.volume = vol * baseVolume;
			if(!audio.isPlaying) audio.Play();
		}
		else
		{
			if(audio.isPlaying) audio.Stop();
		}
		
		if(change > 0)
		{
			// In open world, change drains three times faster than the one degree per second of
			// rotation, so only a third of it is actually turned.
			if(Player.openWorld) change -= Time.deltaTime * 3;
			else change -= Time.deltaTime;
			if(change <= 0) change = 0;
			transform.Rotate(0,Time.deltaTime,0);
			windDir = transform.forward;
			windAngle = transform.eulerAngles.y;
		}
		else if(change < 0)
		{
			if(Player.openWorld) change += Time.deltaTime * 3;
			else change += Time.deltaTime;
			if(change >= 0) change = 0;
			transform.Rotate(0,-Time.deltaTime,0);
			windDir = transform.forward;
			windAngle = transform.eulerAngles.y;
		}
	}
}
