/*
 * After a 0.2 second delay, removes this button's object unless the player is in a town that is
 * not small. When it stays, only this component is removed.
 */
using UnityEngine;

[System.Serializable]
public class BuyShipButton : MonoBehaviour
{
	private float time;

	public virtual void Awake()
	{
		time = Time.time + 0.2f;
	}

	public virtual void Update()
	{
		if (time < Time.time)
		{
			if (!Player.IsInTown())
			{
				Destroy(this.gameObject); return;
			}
			var loc = Map.GetLocation(Player.area);
			if (loc && loc.type == eLoc.town && loc.size == eLocSize.small)
			{
				Destroy(this.gameObject); return;
			}
			// The check is done once and the button is kept.
			Destroy(this);
		}
	}
}
