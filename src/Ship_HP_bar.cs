using UnityEngine;

/// <summary>
/// Bars of one ship in a list: each bar's x scale follows hull, sails and crew (in that order)
/// as a fraction of the maximum, from the live ship or only from its manifest.
/// </summary>
[System.Serializable]
public class Ship_HP_bar : MonoBehaviour
{
	public Transform[] bar;

	private Manifest m;

	public virtual void SetShip(Ship s)
	{
		SetShipManifest(s ? s.manifest : null);
	}

	public virtual void SetShipManifest(Manifest manifest)
	{
		m = manifest;
		gameObject.SetActive(m != null);
		Update();
	}

	public virtual void Update()
	{
		if (m == null || bar == null)
			return;
		float[] v = new float[] {
			Ship.HullCondition(m, true) * 0.5f + Ship.HullCondition(m, false) * 0.5f,
			(Ship.SailSectorCondition(m, true) + Ship.SailSectorCondition(m, false)) * 0.5f,
			m.crew / Mathf.Max(1f, (float)ShipData.GetCrew(m)) };
		for (int i = 0; i < bar.Length && i < v.Length; i++)
			if (bar[i])
			{
				Vector3 s = bar[i].localScale;
				s.x = Mathf.Clamp(v[i], 0, 1);
				bar[i].localScale = s;
			}
	}
}
