/*
 * Once a second, shows only the building objects whose types exist in the current base.
 */
using UnityEngine;

[System.Serializable]
public class BuildingsManager : MonoBehaviour
{
	public eBuilding[] type;
	public GameObject[] building;
	private int time;

	public virtual void Update()
	{
		if (time > Time.time)
			return;
		time = (int)Time.time + 1;

		foreach (GameObject ui in building)
			ui.SetActive(false);

		var man = Player.GetBuildingsInThisBase();
		foreach (var m in man)
			if (m != null)
				building[m.typeID].SetActive(true);
	}
}
