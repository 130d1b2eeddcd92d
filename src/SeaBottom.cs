using UnityEngine;

/// <summary>
/// The sea-bottom plane; ShipControl raises it under the spyglass and lowers it again.
/// </summary>
[System.Serializable]
public class SeaBottom : MonoBehaviour
{
	[System.NonSerialized]
	static SeaBottom instance;

	public virtual void Awake()
	{
		instance = this;
	}

	public static void UpdateY(float y)
	{
		if (!instance)
			return;
		Vector3 p = instance.transform.position;
		p.y = y;
		instance.transform.position = p;
	}
}
