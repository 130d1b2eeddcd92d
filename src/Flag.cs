using UnityEngine;

/// <summary>
/// A renderer showing the player's flag. Setting updateFlags makes every Flag take the current flag
/// in its next Update; the request is cleared after that frame.
/// </summary>
[System.Serializable]
public class Flag : MonoBehaviour
{
	public static bool updateFlags;

	public virtual void Start()
	{
		Refresh();
	}

	public virtual void Update()
	{
		if (updateFlags) Refresh();
	}

	public virtual void LateUpdate()
	{
		updateFlags = false;
	}

	public virtual void Refresh()
	{
		if (renderer) renderer.material = Party.GetFlagMaterial(eParty.player);
	}
}
