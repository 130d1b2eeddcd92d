/*
 * Shows a port warning when the fleet cannot sail. After a 0.2 s delay it runs a one-time check
 * and removes itself if game rules are below version 1 or the player is outside a base or town.
 * Then it rechecks every 0.5 s.
 */
using UnityEngine;

public class NoMapInPort : MonoBehaviour
{
	public TextMesh text;
	public TextMesh text2;
	public BoxCollider box;

	float time;
	bool intialized;
	public virtual void Start()
	{
		time = Time.time + 0.2f;
		intialized = false;

		renderer.enabled = false;
		box.enabled = false;
	}
	public virtual void Update()
	{
		if (time < Time.time)
		{
			if (!intialized)
			{
				intialized = true;

				if (Player.special.GetGameRulesVersion() < 1)
				{
					Destroy(gameObject);
				}

				if (!Player.IsInBaseOrTown())
					Destroy(gameObject);

				time = Time.time;
			}
			else
			{
				int shipsReadyToSail = Player.GetNumberOfShipsReadyToSail();

				// The warning is active with no ready ships or too many. For example, 5 ready with
				// a maximum of 3 enables it.
				bool enable = shipsReadyToSail < 1 || shipsReadyToSail > Player.GetMaxFleetSize();
				renderer.enabled = false;
				box.enabled = enable;

				if (enable)
				{
					if (shipsReadyToSail < 1)
					{
						text.text = Trl.Get("tNoShipReadyToSail2");
						text2.text = string.Empty;
					}
					else
					{
						text.text = Trl.GetFormat("tMissionNoMapPort", string.Empty + Player.GetMaxFleetSize());
						text2.text = Trl.Get("tFleetSizeInfo1");

						// Below a maximum fleet size of 4, extra fleet-size help text is appended.
						if (Player.GetMaxFleetSize() < 4)
							text2.text += "\n\n" + Trl.Get("tFleetSizeInfo2");
					}
				}
			}
			time = Time.time + 0.5f;
		}
	}
}
