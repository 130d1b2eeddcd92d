using System;
using System.Collections;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// A mission at a map area: its kind, the party it is about, the ships met there (shipType × ships)
/// and the gold for killing pirates. Sea missions spawn their ships on StartMission and watch for
/// victory and defeat; town and base attacks leave the victory to Mission_AttackTown and
/// Mission_AttackBase. Saved as "type:area:party:shipType:ships:reward".
/// </summary>
[Serializable]
public class Mission
{
	public eMission type;
	public int area;
	public eParty party;
	public int shipType;
	public int ships;
	public int reward;

	public virtual bool In(int a)
	{
		return a == area;
	}

	public virtual void Generate(int area, eMission type)
	{
		this.area = area;
		this.type = type;
		shipType = 0;
		ships = 0;
		reward = 0;
		switch (type)
		{
			case eMission.multiplayer:
			case eMission.@base:
				party = eParty.player;
				return;
			case eMission.town:
				party = Map.GetLocation(area).party;
				return;
			case eMission.cargo:
				party = eParty.whiteFlag;
				shipType = ShipData.GetIDByType(eShipType.cargo);
				ships = 1;
				return;
			case eMission.attackTown:
			case eMission.fightForBase:
				party = Map.GetLocation(area).party;
				break;
			case eMission.smuggler:
				party = eParty.smugglers;
				break;
			case eMission.fight:
			case eMission.meetPirates:
				party = Party.GetRandomPirateParty();
				break;
			case eMission.helpMerchant:
			case eMission.killPirates:
				party = Player.homeParty;
				break;
			default:
				party = Party.GetRandomEnemyParty();
				break;
		}

		if (type == eMission.convoy || type == eMission.taxShip) shipType = ShipData.GetCivilShip(Player.maxMap);
		else shipType = ShipData.GetMilitaryShip(Player.maxMap);

		if (type == eMission.fightForBase) ships = Mathf.Clamp(1 + area / 3, 1, 4);
		else if (type == eMission.attackTown) ships = 2;
		else if (type == eMission.taxShip) ships = 1;
		else ships = Mathf.Clamp(1 + Player.GetLevel() / 4 + Random.Range(0, 2), 1, 4);

		if (type == eMission.killPirates)
			reward = ships * (50 + 25 * ShipData.tier[(int)ShipData.Get(shipType).type]);
	}

	public virtual int PiratesReward()
	{
		return reward;
	}

	/// <summary>
	/// The text "tMission_&lt;type&gt;" with {0} ships, {1} ship class, {2} party name, {3} reward.
	/// </summary>
	public virtual string GetDescription()
	{
		return Trl.GetFormat("tMission_" + Enum.GetName(typeof(eMission), type),
			"" + ships, ShipData.GetTypeName(shipType), Party.GetName(party), "" + reward);
	}

	public virtual string GetSaveString()
	{
		return (int)type + ":" + area + ":" + (int)party + ":" + shipType + ":" + ships + ":" + reward;
	}

	public virtual void LoadFromString(string s)
	{
		string[] w = s.Split(':');
		type = (eMission)int.Parse(w[0]);
		area = int.Parse(w[1]);
		party = (eParty)int.Parse(w[2]);
		shipType = int.Parse(w[3]);
		ships = int.Parse(w[4]);
		reward = int.Parse(w[5]);
	}

	/// <summary>
	/// Colour index (Ship.SetColor) of a nation's or pirates' warships; other parties get one of the
	/// random colours 6-11.
	/// </summary>
	public static int GetMilitaryColor(eParty party, int rand)
	{
		switch (party)
		{
			case eParty.french: return 0;
			case eParty.british: return 1;
			case eParty.usa: return 2;
			case eParty.denmark: return 3;
			case eParty.spain: return 4;
			case eParty.netherland: return 5;
		}
		if (Party.IsPirate(party)) return 9;
		return 6 + Mathf.Abs(rand % 6);
	}

	public virtual void StartMission()
	{
		if (type == eMission.multiplayer)
		{
			Mission_UI.Instance().StartCoroutine(WatchMatch());
			return;
		}
		if (type == eMission.town || type == eMission.@base)
		{
			Mission_UI.EnableMap();
			return;
		}
		if (type == eMission.cargo)
		{
			Location_GenerateIsland island = (Location_GenerateIsland)UnityEngine.Object.FindObjectOfType(typeof(Location_GenerateIsland));
			Vector3 pos = island ? island.startCargo.position : Player.currSpawnShipsStartPos + new Vector3(0, 0, 150);
			pos.y = 0;
			Manifest cargo = Spawn(shipType, eParty.whiteFlag, pos, eAI.stay);
			Mission_UI.EnableMap();
			Mission_UI.Instance().StartCoroutine(WatchCargo(cargo));
			return;
		}

		Mission_UI.DisableMap();
		GameObject[] marks = GameObject.FindGameObjectsWithTag("Start_Enemy");
		Vector3 start = marks != null && marks.Length > 0 ? marks[0].transform.position : Player.currSpawnShipsStartPos + new Vector3(0, 0, 400);
		start.y = 0;
		eParty enemy = party;
		if (type == eMission.helpMerchant || type == eMission.killPirates) enemy = Party.GetRandomPirateParty();
		if (type == eMission.helpMerchant)
			Spawn(ShipData.GetCivilShip(Player.maxMap), party, start - new Vector3(0, 0, 150), eAI.stay);
		eAI ai = (type == eMission.convoy || type == eMission.taxShip) ? eAI.escape : eAI.attack;
		for (int i = 0; i < ships; i++)
			Spawn(shipType, enemy, start + new Vector3(i * Player.spawnspreadX, 0, 0), ai);

		if (type == eMission.fightForBase) new GameObject("Mission").AddComponent(typeof(Mission_AttackBase));
		if (type == eMission.attackTown) new GameObject("Mission").AddComponent(typeof(Mission_AttackTown));
		Mission_UI.Instance().StartCoroutine(Watch());
	}

	private Manifest Spawn(int typeID, eParty p, Vector3 pos, eAI ai)
	{
		Manifest m = new Manifest();
		m.Init(eManifest.ship, typeID);
		if (!ShipData.IsCargo(typeID)) m.color = GetMilitaryColor(p, Random.Range(0, 1000));
		m.SpawnShip(pos, 270);
		m.ship.SetParty(p);
		m.ship.gameObject.SendMessage("SetBehaviour", ai);
		return m;
	}

	/// <summary>
	/// Once cargo was taken from the floating cargo (or it is gone), the tutorial steps that ask for
	/// picking it up (tasks 0 and 6) are done.
	/// </summary>
	private IEnumerator WatchCargo(Manifest cargo)
	{
		int weight = cargo.hold.GetTotalWeight();
		while (cargo.ship && cargo.hold.GetTotalWeight() >= weight) yield return new WaitForSeconds(1);
		if (Player.task == 0 || Player.task == 6) TaskManager.NextTask();
	}

	/// <summary>
	/// A match, checked every second once it has started, for the local player: once its own ships are
	/// all sunk it has lost its ships (and watches); once its side is the only one with ships left it has
	/// won, once its side has none left it has lost. The sides are the teams when players fight players,
	/// else the players against the AI ships; the counts sent are the sides' players (AI ships) at the start.
	/// </summary>
	private IEnumerator WatchMatch()
	{
		MultiplayerGame game = MultiplayerGame.instance;
		while (game && !game.IsLocalPlayerVictoryOrDefeat())
		{
			yield return new WaitForSeconds(1);
			MultiplayerPlayer me = game ? game.GetLocalPlayer() : null;
			if (me == null || !game.IsGameStarted())
				continue;
			if (!me.lostShips && !HasLiveShip(me.party))
				game.OnPlayerLostShips(me.networkNum);
			bool pve = MultiplayerConfig.IsPlayersInOneTeamGameType(game.GetGameConfig().gameType);
			bool ownUp = false, othersUp = false;
			foreach (MultiplayerPlayer p in game.GetPlayers())
				if (!p.lostShips && HasLiveShip(p.party))
				{
					if (pve || p.team == me.team) ownUp = true;
					else othersUp = true;
				}
			int own = 0, others = 0;
			foreach (MultiplayerPlayer p in game.GetAllPlayersOnStart())
				if (pve || p.team == me.team) own++;
				else others++;
			if (pve)
			{
				foreach (Ship s in ShipsManager.GetAllNonNetPlayerShips())
					othersUp |= s.IsAlive();
				others = PlayerMulti.GetAIShipsCountForPlayersCount(own);
			}
			if (!ownUp)
				game.OnPlayerDefeat(me.networkNum, others, own);
			else if (!othersUp)
				game.OnPlayerVictory(me.networkNum, own, others);
			else
				continue;
			yield break;
		}
	}

	private static bool HasLiveShip(eParty party)
	{
		foreach (Ship s in ShipsManager.GetAllShipsOfParty(party))
			if (s.IsAlive())
				return true;
		return false;
	}

	/// <summary>
	/// Checks every second: no live player ship is a defeat; no enemy left is a victory, except for
	/// town and base attacks whose own watchers decide it.
	/// </summary>
	private IEnumerator Watch()
	{
		while (true)
		{
			yield return new WaitForSeconds(1);
			if (Player.GetNumberOfLifeShipsInThisArea() < 1)
			{
				Mission_UI.Defeat();
				Mission_UI.EnableMap();
				yield break;
			}
			if (type == eMission.fightForBase || type == eMission.attackTown) continue;
			if (IngameUI.IsVisible() && !ShipsManager.IsEnemyShip(eParty.player))
			{
				if (type == eMission.helpMerchant) Player.VictoryMerchant();
				else if (type == eMission.killPirates) Player.VictoryKillPirates();
				else if (type == eMission.siege) Player.VictorySiege();
				else Player.Victory();
				Mission_UI.Victory();
				Mission_UI.EnableMap();
				yield break;
			}
		}
	}
}
