/*
 * Runs the boarding fight between the player's ship and one chosen enemy ship, and decides when
 * such a fight starts. Update either scans for a nearby target every half second and shows the
 * fight button, or, while the static fight flag is set, resolves one exchange of crew damage per
 * timer tick. LateUpdate steers and pulls the two ships together during a fight. StartFight sets
 * up the shared state: both ships, falconet counts, ShipAI.holdFire and the screens. EndFightNow
 * and CloseWindow undo that state, and only EndFightNow charges the player closing crew losses.
 */
using System;
using UnityEngine;

[Serializable]
public class Ship_UI_Fight : MonoBehaviour
{
	public Ship_UI_Fight()
	{
		this.fightDist = 10f;
	}

	/// <summary>
	/// Hides the fight UI and holds both timers 5 seconds after start. In a multiplayer game the
	/// component removes itself.
	/// </summary>
	public virtual void Awake()
	{
		this.fightButton.SetActive(false);
		this.fightScreen.SetActive(false);
		this.time = Time.time + 5f;
		this.AIFightTime = Time.time + 5f;
		if (MultiplayerGame.instance)
		{
			UnityEngine.Object.Destroy(this);
		}
	}

	public virtual void LateUpdate()
	{
		// Each ship turns by the dot product of the enemy's forward and the player's right, at ten
		// times deltaTime, in opposite directions. While their centres are farther apart than
		// fightDist, each is pushed a fourteenth of the gap toward the other.
		if (Ship_UI_Fight.fight && myShip && aShip)
		{
			float facing = Vector3.Dot(aShip.transform.forward, myShip.transform.right);
			float turnStep = Time.deltaTime * 10;
			myShip.transform.Rotate(0, -facing * turnStep, 0);
			aShip.transform.Rotate(0, facing * turnStep, 0);
			Vector3 gap = aShip.transform.position - myShip.transform.position;
			float sqrMagnitude = gap.sqrMagnitude;
			if (sqrMagnitude > this.fightDist * this.fightDist)
			{
				myShip.PushTo(gap / 14f);
				aShip.PushTo(-gap / 14f);
			}
		}
	}

	public virtual void Update()
	{
		if (Ship_UI_Fight.fight && this.time < Time.time)
		{
			// Base damage grows with the smaller crew: crews of 40 and 100 give 1 + 40/15 = 3.
			int damage = 1 + Mathf.Min(myShip.manifest.crew, aShip.manifest.crew) / 15;
			// Falconet shots are spent first, the player's before the enemy's, 2 seconds apart.
			// Cannon turns only start once both counts reach zero, so enemyTurn does not change
			// until then.
			if (this.falconet > 0)
			{
				this.time = Time.time + 2f;
				this.falconet--;
				aShip.HitCrewDirect(damage, myShip.party);
				this.state.text = Trl.Get("tFireFalconet") + " " + damage;
			}
			else if (this.falconetEnemy > 0)
			{
				this.time = Time.time + 2f;
				this.falconetEnemy--;
				myShip.HitCrewDirect(damage, myShip.party);
				this.state.text = Trl.Get("tEnemyFireFalconet") + " " + damage;
			}
			else
			{
				// The player gets +1 for each ship upgrade 20 and 21, plus at most +1 from player
				// upgrades 10 or 9. With base 3, upgrade 20 and upgrade 10 that gives 5. enemyTurn
				// is not reset by StartFight, so the side that fires first carries over from the
				// previous fight.
				this.time = Time.time + UnityEngine.Random.Range(1f, 2f);
				if (this.enemyTurn)
				{
					if (aShip.manifest.upgrade.Has(20))
					{
						damage++;
					}
					if (aShip.manifest.upgrade.Has(21))
					{
						damage++;
					}
					this.state.text = Trl.Get("tEnemyFire") + " " + damage;
					myShip.HitCrewDirect(damage, myShip.party);
				}
				else
				{
					if (myShip.manifest.upgrade.Has(20))
					{
						damage++;
					}
					if (myShip.manifest.upgrade.Has(21))
					{
						damage++;
					}
					if (Player.upgrade.Has(10))
					{
						damage++;
					}
					else if (Player.upgrade.Has(9))
					{
						damage++;
					}
					this.state.text = Trl.Get("tWeFire") + " " + damage;
					aShip.HitCrewDirect(damage, myShip.party);
				}
				this.enemyTurn = !this.enemyTurn;
			}
			this.UpdateText();
			// A white flag on either ship ends the fight, with the usual closing crew losses.
			if (aShip.party == eParty.whiteFlag || myShip.party == eParty.whiteFlag)
			{
				this.EndFightNow();
			}
		}
		if (!Ship_UI_Fight.fight && this.time < Time.time)
		{
			this.time = Time.time + 0.5f;
			// These returns leave Update entirely, so CheckAIFight and the alive check below are
			// skipped on that tick.
			if (Player.IsInBaseOrTown())
			{
				return;
			}
			Ship ship = ShipControl.GetShip();
			if (!Player.upgrade.Has(24))
			{
				return;
			}
			this.fightButton.SetActive(false);
			if (ship && ship.IsAlive())
			{
				this.aShip = ShipsManager.FindShipToFight(ship);
				if (this.aShip)
				{
					this.fightButton.SetActive(true);
				}
			}
		}
		this.CheckAIFight();
		if (!this.fightScreen.activeSelf)
		{
			return;
		}
		// If either ship has died while the fight screen is showing, the fight is closed.
		if (!this.aShip.IsAlive() || !myShip.IsAlive())
		{
			this.EndFightNow();
		}
	}

	/// <summary>
	/// Every 1.3 seconds outside port, asks ShipsManager for a ship that may attack. It starts the
	/// fight only if that ship's crew is more than 1.5 times the player's, or more than 50 above
	/// it. For example, a crew of 20 against 31 starts a fight, and so does 200 against 251
	/// (through the +50 rule).
	/// </summary>
	public virtual void CheckAIFight()
	{
		if (Player.IsInBaseOrTown())
		{
			return;
		}
		if (this.AIFightTime > Time.time || Ship_UI_Fight.fight)
		{
			return;
		}
		this.AIFightTime = Time.time + 1.3f;
		Ship ship = ShipControl.GetShip();
		if (ship && ship.IsAlive())
		{
			this.aShip = ShipsManager.FindShipToAIFight(ship);
			if (!this.aShip)
			{
				return;
			}
			int crewCount = ship.GetCrewCount();
			int enemyCrewCount = this.aShip.GetCrewCount();
			if (enemyCrewCount > crewCount * 1.5f || enemyCrewCount > crewCount + 50)
			{
				this.StartFight();
			}
		}
	}

	public virtual void StartFight()
	{
		myShip = ShipControl.GetShip();
		// An enemy with no crew is a ghost ship. The outcome comes from the absolute whole-number
		// x position modulo 5, or modulo 4 when a treasure map is already held. For example, x =
		// -13.7 gives 13 % 5 = 3, which is none of the special cases, so the ship is crewed and
		// boarded.
		if (this.aShip.manifest.crew == 0)
		{
			int ghostRoll = (int)this.aShip.transform.position.x;
			if (ghostRoll < 0)
			{
				ghostRoll = -ghostRoll;
			}
			if (Player.HaveTreasureMap())
			{
				ghostRoll %= 4;
			}
			else
			{
				ghostRoll %= 5;
			}
			if (ghostRoll == 0)
			{
				this.aShip.party = eParty.whiteFlag;
				this.aShip.dontCreateCargo = true;
				this.aShip.manifest.hold.Clear();
				this.CloseWindow();
				Mission_UI.MessageBox("tGhostShipEmpty", false, null);
				return;
			}
			if (ghostRoll == 1)
			{
				this.aShip.party = eParty.whiteFlag;
				this.CloseWindow();
				Mission_UI.MessageBox("tGhostShipGold", false, null);
				Player.AddGold(200);
				return;
			}
			if (ghostRoll == 2)
			{
				this.aShip.dontCreateCargo = true;
				this.CloseWindow();
				if (!Ship_UI_Fight.fireOnWater)
				{
					Ship_UI_Fight.fireOnWater = (GameObject)Resources.Load("FireOnWater");
				}
				if (Ship_UI_Fight.fireOnWater)
				{
					GameObject fire = (GameObject)UnityEngine.Object.Instantiate(Ship_UI_Fight.fireOnWater, this.aShip.transform.position, Quaternion.identity);
					fire.SetActive(true);
					UnityEngine.Object.Destroy(fire, 300);
				}
				this.aShip.HitHull(5000, eParty.player);
				Mission_UI.MessageBox("tGhostShipDisease", false, null);
				myShip.HitCrewDirect(5, myShip.party);
				return;
			}
			if (ghostRoll == 4 && !Player.HaveTreasureMap())
			{
				this.aShip.party = eParty.whiteFlag;
				this.CloseWindow();
				Mission_UI.MessageBox("tGhostShipTreasure", false, null);
				Player.FoundNextTreasureMap();
				return;
			}
			// Gives the empty ship a crew from ShipData so that the boarding fight below has both
			// sides manned.
			this.aShip.manifest.crew = ShipData.GetCrew(this.aShip.manifest);
			Mission_UI.MessageBox("tGhostShipPirates", false, null);
		}
		Time.timeScale = 1f;
		this.fightButton.SetActive(false);
		this.fightScreen.SetActive(true);
		this.mainScreen.SetActive(false);
		ShipAI.holdFire = true;
		myShip.Stop();
		this.aShip.Stop();
		// Sets the stop distance for LateUpdate's pull to 0.7 times the two ships' combined
		// sizeV.x.
		this.fightDist = (this.aShip.sizeV.x + myShip.sizeV.x) * 0.7f;
		this.aShip.gameObject.SendMessage("StartFight");
		this.pos = this.aShip.transform.position - myShip.transform.position;
		this.state.text = Trl.Get("tAbordage");
		Ship_UI_Fight.fight = true;
		this.falconet = 0;
		if (myShip.manifest.upgrade.Has(22))
		{
			this.falconet++;
		}
		if (myShip.manifest.upgrade.Has(23))
		{
			this.falconet++;
		}
		this.falconetEnemy = 0;
		if (this.aShip.manifest.upgrade.Has(22))
		{
			this.falconetEnemy++;
		}
		if (this.aShip.manifest.upgrade.Has(23))
		{
			this.falconetEnemy++;
		}
		this.UpdateText();
	}

	/// <summary>
	/// Each side's crew label shows the crew above its type's minimum, not the raw count.
	/// </summary>
	public virtual void UpdateText()
	{
		Manifest manifest = myShip.manifest;
		this.name1.text = Trl.Get("tYourShip") + "\n" + this.StatusText(manifest);
		this.crew1.gameObject.SetActive(true);
		this.crew1.text = this.CrewText(manifest);
		manifest = this.aShip.manifest;
		this.crew2.gameObject.SetActive(true);
		this.crew2.text = this.CrewText(manifest);
		this.name2.text = Trl.Get("tEnemyShip") + "\n" + this.StatusText(manifest);
	}

	public virtual string CrewText(Manifest m)
	{
		int minCrew = ShipData.GetMinCrew(m.typeID);
		return string.Empty + (m.crew - minCrew);
	}

	public virtual string CrewTextEnemy(Manifest m)
	{
		int minCrew = ShipData.GetMinCrew(m.typeID);
		return string.Empty + (m.crew - minCrew);
	}

	public virtual string StatusText(Manifest m)
	{
		return ShipData.GetTypeName(m.typeID);
	}

	public virtual void EndFightNow()
	{
		// Blocks AI-started fights for 15 seconds. The player then loses 1 + (smaller crew)/10
		// crew, for example 1 + 40/10 = 5.
		this.AIFightTime = Time.time + 15f;
		ShipAI.holdFire = false;
		if (this.aShip)
		{
			this.aShip.gameObject.SendMessage("EndFight");
		}
		if (this.aShip && myShip)
		{
			int losses = 1 + Mathf.Min(myShip.manifest.crew, this.aShip.manifest.crew) / 10;
			myShip.HitCrewDirect(losses, myShip.party);
		}
		this.fightButton.SetActive(false);
		this.fightScreen.SetActive(false);
		this.mainScreen.SetActive(true);
		Ship_UI_Fight.fight = false;
	}

	/// <summary>
	/// Does the same teardown as EndFightNow but costs no crew. The ghost-ship outcomes use it.
	/// </summary>
	public virtual void CloseWindow()
	{
		this.AIFightTime = Time.time + 15f;
		ShipAI.holdFire = false;
		if (this.aShip)
		{
			this.aShip.gameObject.SendMessage("EndFight");
		}
		this.fightButton.SetActive(false);
		this.fightScreen.SetActive(false);
		this.mainScreen.SetActive(true);
		Ship_UI_Fight.fight = false;
	}

	public virtual void Main()
	{
	}

	public TextMesh name1;

	public TextMesh name2;

	public TextMesh crew1;

	public TextMesh crew2;

	public TextMesh state;

	public GameObject fightButton;

	public GameObject mainScreen;

	public GameObject fightScreen;

	[NonSerialized]
	public static bool fight;

	private int falconet;

	private int falconetEnemy;

	private bool enemyTurn;

	private Ship aShip;

	private Ship myShip;

	private float time;

	private Vector3 pos;

	private Manifest from;

	private Manifest to;

	private float AIFightTime;

	private float fightDist;

	[NonSerialized]
	public static GameObject fireOnWater;
}
