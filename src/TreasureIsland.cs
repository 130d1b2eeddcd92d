using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The treasure island as a grid of cells (put on the island of the "TreasureIsland" scene; its
/// position is cell 0,0). The island is a ragged disc of land with rocks, laid out from the
/// island's id, so one island always looks the same. The walk starts at the southernmost land
/// cell of the middle column; a walk goes on until water or rock, so the treasure lies on a cell
/// where a walk ends, at least two walks away if the island has one, marked on the ground. Digging
/// there uses up the treasure map (Player.OnFoundTreasureOnTreasureIsland), may give the next map,
/// and shows the chest.
/// </summary>
[System.Serializable]
public class TreasureIsland : MonoBehaviour
{
	[System.NonSerialized]
	public static Vector3 start;

	[System.NonSerialized]
	public static float scale = 4;

	public GameObject chest;

	// The treasure's mark on the ground.
	public GameObject mark;

	const int N = 21;

	[System.NonSerialized]
	static bool[,] land;

	[System.NonSerialized]
	static Vector3 treasure;

	[System.NonSerialized]
	static Vector3 origin;

	[System.NonSerialized]
	static TreasureIsland instance;

	public virtual void Awake()
	{
		instance = this;
		origin = transform.position;
		if (chest)
			chest.SetActive(false);
		Build(Player.currTreasureIslandId);
		if (mark)
			mark.transform.position = Map2World(treasure);
	}

	private static void Build(int seed)
	{
		int oldSeed = Random.seed;
		Random.seed = seed;
		int c = N / 2, r = 8;
		land = new bool[N, N];
		for (int x = 0; x < N; x++)
			for (int z = 0; z < N; z++)
			{
				int d2 = (x - c) * (x - c) + (z - c) * (z - c);
				land[x, z] = d2 <= r * r - Random.Range(0, 2 * r) && Random.Range(0, 100) >= 8;
			}
		start = new Vector3(c, 0, c);
		for (int z = 0; z < N; z++)
			if (land[c, z])
			{
				start = new Vector3(c, 0, z);
				break;
			}
		land[c, (int)start.z] = true;
		// The cells where walks end, by the number of walks from the start.
		var cells = new List<Vector3> { start };
		var walks = new List<int> { 0 };
		Vector3[] dirs = { new Vector3(0, 0, 1), new Vector3(0, 0, -1), new Vector3(1, 0, 0), new Vector3(-1, 0, 0) };
		for (int i = 0; i < cells.Count; i++)
			foreach (Vector3 d in dirs)
			{
				Vector3 end = cells[i] + d * MoveTime(cells[i], d);
				if (!cells.Contains(end))
				{
					cells.Add(end);
					walks.Add(walks[i] + 1);
				}
			}
		var far = new List<Vector3>();
		for (int i = 0; i < cells.Count; i++)
			if (walks[i] >= Mathf.Min(2, walks[walks.Count - 1]))
				far.Add(cells[i]);
		treasure = far[Random.Range(0, far.Count)];
		Random.seed = oldSeed;
	}

	private static bool IsLand(Vector3 posM)
	{
		int x = Mathf.RoundToInt(posM.x), z = Mathf.RoundToInt(posM.z);
		return land != null && x >= 0 && z >= 0 && x < N && z < N && land[x, z];
	}

	public static Vector3 Map2World(Vector3 posM)
	{
		return origin + new Vector3(posM.x * scale, 0, posM.z * scale);
	}

	public static Vector3 World2Map(Vector3 posW)
	{
		return new Vector3(Mathf.Round((posW.x - origin.x) / scale), 0, Mathf.Round((posW.z - origin.z) / scale));
	}

	/// <summary>Land cells walkable from posM along dir before water or rock, at most 16 (the sailor's arrows).</summary>
	public static int MoveTime(Vector3 posM, Vector3 dir)
	{
		int n = 0;
		while (n < 16 && IsLand(posM + dir * (n + 1)))
			n++;
		return n;
	}

	public static void Dig(Vector3 posM)
	{
		if (!Player.HaveTreasureMap() || Mathf.RoundToInt(posM.x) != (int)treasure.x || Mathf.RoundToInt(posM.z) != (int)treasure.z)
			return;
		Player.OnFoundTreasureOnTreasureIsland();
		Player.FoundNextTreasureMap_FromTreasureIslandChest();
		if (instance && instance.chest)
		{
			instance.chest.transform.position = Map2World(treasure);
			instance.chest.SetActive(true);
		}
	}
}
