/*
 * Shows the fort model that matches the player's fort level and lets other code ask for a refresh
 * through a static instance.
 */
using UnityEngine;

[System.Serializable]
public class BaseFort : MonoBehaviour
{
	[System.NonSerialized]
	public static BaseFort instance;

	public GameObject[] fort;

	public virtual void Start()
	{
		// The static helpers do nothing until a BaseFort has started and set this.
		instance = this;
		UpdateFortInternal();
	}
	
	public static void UpdateFort()
	{
		if (instance)
			instance.UpdateFortInternal();
	}

	public static void DemolishFort()
	{
		if (instance)
			instance.UpdateFortInternal();
	}

	public virtual void UpdateFortInternal()
	{
		foreach (GameObject ui in fort)
			ui.SetActive(false);

		// fort is ordered by level: fort level n shows element n - 1, and level 0 shows none.
		if (Player.GetFortLevel() > 0)
			fort[Player.GetFortLevel()-1].SetActive(true);
	}

	public virtual void Update()
	{
		// While the camera is focused on the fort, it pins the town anchor to the first fort
		// model.
		if (CameraMovement.lookAtBuilding == eBuilding.Fort && CameraMovement.town)
			CameraMovement.town.position = fort[0].transform.position;
	}
}
