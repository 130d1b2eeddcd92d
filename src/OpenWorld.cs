/*
 * Creates the open-world area from the Resources prefab at the origin. The static instance marks
 * whether it exists.
 */
using UnityEngine;

public class OpenWorld
{
	public static GameObject instance;

	public static Vector2 PositionFromLocation(int area)
	{
		Vector3 pos = Map.GetLocationPos(area);
		// Drops the z coordinate of the map location.
		return new Vector2(pos.x, pos.y);
	}

	public static void Initialize()
	{
		instance = (GameObject)GameObject.Instantiate(Resources.Load("Area/Area_OpenWorld"),
		                                              Vector3.zero,
		                                              Quaternion.identity);
		instance.SetActive(true);
	}

	public static bool Active()
	{
		return instance != null;
	}
}
