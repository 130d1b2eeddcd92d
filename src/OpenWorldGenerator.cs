using UnityEngine;

/// <summary>
/// Open-world queries. The player's ship starts at its location (Player.currSpawnShipsStartPos);
/// its way from there, at unitsPerMile scene units per mile, is turned into map units. Map puts
/// the ship icon at the location minus this offset. Land is whatever a ray from above hits above
/// the water that is not a ship.
/// </summary>
public static class OpenWorldGenerator
{
	public const float unitsPerMile = 100;

	public static Vector3 GetPlayerMapOffset()
	{
		if (!Player.openWorld || !Map.instance || !ShipControl.Instance() || !ShipControl.GetShip())
			return Vector3.zero;
		Vector3 d = ShipControl.GetShip().transform.position - CameraMovement.worldOffset - Player.currSpawnShipsStartPos;
		float k = Map.instance.scroll.transform.localScale.x / (Map.instance.mileMul * unitsPerMile);
		return new Vector3(-d.x, -d.z, 0) * k;
	}

	public static bool IsPointOnIsland(Vector3 p)
	{
		if (!Player.openWorld)
			return false;
		RaycastHit hit;
		return Physics.Raycast(new Vector3(p.x, 300, p.z), -Vector3.up, out hit, 300)
			&& hit.point.y > 0 && !hit.collider.gameObject.GetComponentInParent(typeof(Ship));
	}
}
