using UnityEngine;

/// <summary>
/// The sea camera (put on the camera of the sea scene): t is its transform. It circles the
/// selected ship (or the building or ship-book place being shown) at a fixed distance; a drag
/// turns it and tells ShipControl where the player looks. In spyglass mode it sits at zoomFrom
/// and looks along the spyglass direction. worldOffset is the open world's shift of the scene
/// origin; positions sent over the network are taken relative to it. The scene is not shifted
/// here, so it stays zero, except that the value kept when going to the treasure island comes
/// back with the next sea scene.
/// </summary>
[System.Serializable]
public class CameraMovement : MonoBehaviour
{
	[System.NonSerialized]
	public static Transform t;

	[System.NonSerialized]
	public static Vector3 worldOffset;

	[System.NonSerialized]
	public static bool moveEnabled = true;

	[System.NonSerialized]
	public static Transform town;

	[System.NonSerialized]
	public static eBuilding lookAtBuilding = eBuilding.num;

	[System.NonSerialized]
	public static Transform zoomFrom;

	[System.NonSerialized]
	static bool spyglass;

	[System.NonSerialized]
	static Vector3 spyglassDir = Vector3.forward;

	[System.NonSerialized]
	static bool shipBook;

	[System.NonSerialized]
	static bool backFromTreasureIsland;

	[System.NonSerialized]
	static Vector3 backOffset;

	[System.NonSerialized]
	static float yaw;

	public float distance = 60;

	public float height = 25;

	public virtual void Awake()
	{
		t = transform;
		spyglass = false;
		moveEnabled = true;
		worldOffset = backFromTreasureIsland ? backOffset : Vector3.zero;
		backFromTreasureIsland = false;
	}

	public virtual void LateUpdate()
	{
		if (!moveEnabled)
			return;
		if (spyglass)
		{
			if (zoomFrom)
				t.position = zoomFrom.position;
			t.rotation = Quaternion.LookRotation(spyglassDir);
			return;
		}
		Vector3 center;
		if (town)
			center = town.position;
		else if (shipBook)
			center = Player.currSpawnShipBookPos;
		else if (ShipControl.Instance() && ShipControl.GetShip() && ShipControl.GetShipCameraCenter())
			center = ShipControl.GetShipCameraCenter().position;
		else
			return;
		Vector3 f = new Vector3(Mathf.Sin(yaw * Mathf.PI / 180), 0, Mathf.Cos(yaw * Mathf.PI / 180));
		if (MUI_Input.drag)
		{
			yaw += MUI_Input.vDrag.x * 150f / Screen.height;
			if (ShipControl.Instance() && ShipControl.GetShip())
				ShipControl.Instance().UpdateLooker(f);
		}
		t.position = center - f * distance + Vector3.up * height;
		t.LookAt(center);
	}

	public static bool Spyglass()
	{
		return spyglass;
	}

	public static void SpyglassOn()
	{
		spyglass = true;
	}

	public static void SpyglassOff()
	{
		spyglass = false;
	}

	public static void SetSpyglassDir(Vector3 dir)
	{
		spyglassDir = dir;
	}

	public static Vector3 GetSpyglassDir()
	{
		return spyglassDir;
	}

	public static void ResetCameraOnSetShipBookMode(bool on)
	{
		shipBook = on;
		town = null;
		spyglass = false;
		yaw = 0;
	}

	public static void ResetCameraOnChangeShipBook()
	{
		yaw = 0;
	}

	public static void SetBackFromTreasureIslandWorldOffset(Vector3 offset)
	{
		backOffset = offset;
		backFromTreasureIsland = true;
	}
}
