using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The list of the player's ships in this area (Player.GetShipsManifestsAvailableForMultiplayer,
/// whose index is the row's local index). Each opening builds one row per ship from
/// lineTemplate, lineStep apart, each row offering to swap places with the row above. In the
/// lobby only ships within the matching tiers are listed (tierMin -1: all).
/// </summary>
[System.Serializable]
public class Ship_UI_Ships : MonoBehaviour
{
	public GameObject lineTemplate;

	public Vector3 lineStep = new Vector3(0, -1, 0);

	[System.NonSerialized]
	public GameObject[] line = new GameObject[0];

	private int tierMin = -1;

	private int tierMax = -1;

	public virtual void OnEnable()
	{
		Fill();
	}

	public virtual void SetMultiplayerMatchingTiers(int min, int max)
	{
		tierMin = min;
		tierMax = max;
		if (gameObject.activeInHierarchy)
			Fill();
	}

	public virtual void Fill()
	{
		foreach (GameObject g in line)
			if (g)
				Destroy(g);
		line = new GameObject[0];
		if (!lineTemplate)
			return;
		lineTemplate.SetActive(false);
		Manifest[] ms = Player.GetShipsManifestsAvailableForMultiplayer();
		List<GameObject> rows = new List<GameObject>();
		Manifest prev = null;
		for (int i = 0; i < ms.Length; i++)
		{
			Manifest m = ms[i];
			if (m.isShipBook)
				continue;
			int tier = ShipData.tier[(int)ShipData.Get(m.typeID).type];
			if (tierMin >= 0 && (tier < tierMin || tier > tierMax))
				continue;
			GameObject g = (GameObject)Instantiate(lineTemplate, lineTemplate.transform.position + lineStep * rows.Count, lineTemplate.transform.rotation);
			g.transform.parent = lineTemplate.transform.parent;
			g.name = lineTemplate.name + "_" + rows.Count;
			g.SetActive(true);
			Ship_UI_ShipLine row = (Ship_UI_ShipLine)g.GetComponent(typeof(Ship_UI_ShipLine));
			row.SetChangeShip(MultiplayerSession.instance ? null : prev);
			row.Init(this, m, i);
			rows.Add(g);
			prev = m;
		}
		line = rows.ToArray();
	}
}
