using UnityEngine;

/// <summary>
/// A town fort: its guns are the CannonFort components below it, and the fort stands while any
/// of them is left.
/// </summary>
[System.Serializable]
public class Fort : MonoBehaviour
{
	public virtual bool IsAlive()
	{
		foreach (Component c in GetComponentsInChildren(typeof(CannonFort)))
			if (c)
				return true;
		return false;
	}
}
