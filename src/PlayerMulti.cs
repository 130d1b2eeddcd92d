/*
 * Spawns every remote player's ships and, in PvE games, a group of AI enemies when a multiplayer
 * mission starts, then builds and applies the position and event packets for those ships.
 * StartMission lays each remote player's ships out in a grid from a start point picked with
 * MultiplayerGame.Rand, then calls CreateMultiplayerAIShips, and only after that allocates
 * partyShips with one slot per party plus a final slot at eParty.num for AI ships. GetPartyShips
 * and GetAIShips fill those slots lazily from ShipsManager on first use and reuse the cached
 * arrays until EndMultiMission clears them, so ships spawned after caching are not included.
 * Packet strings have the form "count;entry;entry;", where each entry is comma-separated and
 * starts with the ship's multiplayerID.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Wrapper around one party's cached ship array, so an unfilled partyShips slot can be left null.
/// </summary>
[System.Serializable] public class PartyShips
{
	public Ship[] arr;
	public PartyShips(){}
}

[System.Serializable] public class PlayerMulti : MonoBehaviour
{
	//keep ships for each party
	[System.NonSerialized] public static PartyShips[] partyShips;
	/// <summary>
	/// Set once any PvE AI ship is spawned; GetAIShips returns null while it is false.
	/// </summary>
	[System.NonSerialized] public static bool createdAnyAIShip = false;

	public static void StartMission () 
	{
		if (!MultiplayerGame.instance) return;
		
		for(int j=0; j<MultiplayerGame.instance.GetPlayers().Count; j++)
		{
			MultiplayerPlayer p = MultiplayerGame.instance.GetPlayers()[j];
			// The local player's own ships are not spawned here.
			if(p.networkNum == MultiplayerGame.instance.LocalPlayerNum()) continue;
		
			Party.SetPlayer(p.party);
			//Find start point
			GameObject[] startGO = GameObject.FindGameObjectsWithTag("Start_"+Enum.GetName(typeof(eParty), p.party));
			// The random value is reduced modulo the number of start objects, e.g. randIdx 7 with
			// 3 start objects selects index 1.
			int randIdx = MultiplayerGame.instance.Rand(p.networkNum);
			Vector3 pos;
			if(startGO!=null && startGO.Length>0)
			{
				pos = startGO[randIdx%startGO.Length].transform.position;
				DevConsole.Log("PlayerMulti networkNum="+p.networkNum+" startGO="+startGO[randIdx%startGO.Length].name+" randIdx="+randIdx+" idx="+(randIdx%startGO.Length)+" pos="+pos);
			}
			else
				pos = Vector3.zero;
			// Height is forced to 0 whatever the start object's height.
			pos.y = 0;
			//start positions for all player ships
			int rowPos = 0;
			int columnPos = 0;
			// IDs restart at 1 for each player, so a multiplayerID is unique only within one
			// party; packets are matched inside a single party's ship list.
			int nextMultiplayerID = 1;

			int spread = Player.spawnspread;
			if(Player.IsInBaseOrTown()) spread = Player.spawnspreadport;
			int spreadX = Player.spawnspreadX;
			if(Player.IsInBaseOrTown()) spreadX = Player.spawnspreadportX;

			for(int i=0; i<p.selectedShips.Count; i++)
			{
				//manifest
				Manifest m = new Manifest();
				m.LoadFromString(p.selectedShips[i].save);
				// Non-ship manifests are skipped before an ID or grid slot is taken.
				if(m.type != eManifest.ship) continue;

				m.multiplayerID = nextMultiplayerID++;
				Vector3 posS = pos + new Vector3(columnPos*spreadX, 0, rowPos*spread);

				DevConsole.Log("PlayerMulti spawnShip typeID="+m.typeID+" posS="+posS+" multiID="+m.multiplayerID);
				m.SpawnShip(posS, 30);	
				
				if(m.ship)
				{
					m.ship.InitMultiplayer(true, false);
					DevConsole.Log("m.ship party = "+p.party);
					m.ship.SetParty(p.party);
					m.ship.gameObject.SendMessage("SetBehaviour", eAI.escape);
					if(MultiplayerConfig.addDebugAmmo)
					{
						m.hold.Add(eCargo.ball, 100);
						m.hold.Add(eCargo.chainball, 100);
						m.hold.Add(eCargo.crewball, 100);
						m.hold.Add(eCargo.explball, 100);
					}
				}

				// The grid slot advances even when SpawnShip produced no ship.
				rowPos++;
				if(rowPos >= Player.maxspawninrow) {rowPos = 0; columnPos++;}
			}
		}
		
		// AI ships are spawned before partyShips is allocated; the extra slot at index eParty.num
		// holds the AI ship cache.
		CreateMultiplayerAIShips();
		//init partyShips
		partyShips = new PartyShips[(int)eParty.num + 1];
	}

	/// <summary>
	/// Returns the AI count paired by index with a matching player count, or the player count
	/// itself when none matches. Example: playersCount {2,4} and aiEnemiesPvECount {3,6} give 6 for
	/// 4 players and 3 for 3 players.
	/// </summary>
	public static int GetAIShipsCountForPlayersCount(int playersCount)
	{
		for(int i=0; i<MultiplayerConfig.playersCount.Length; i++)
			if(MultiplayerConfig.playersCount[i] == playersCount && i < MultiplayerConfig.aiEnemiesPvECount.Length)
				return MultiplayerConfig.aiEnemiesPvECount[i];
		return playersCount;
	}

	public static void CreateMultiplayerAIShips()
	{
		if (MultiplayerGame.instance.GetGameConfig().gameType != eMultiGameType.eMultiGameTypePvE)
			return;
		
		//calculate average player ship tier
		float tier = 0;
		int tiersCount = 0;
		for(int i=0; i<MultiplayerGame.instance.GetPlayers().Count; i++)
		{
			MultiplayerPlayer p = MultiplayerGame.instance.GetPlayers()[i];
		
			for(int j=0; j<p.selectedShips.Count; j++)
			{
				tier += ShipData.tier[(int)p.selectedShips[j].type];
				tiersCount++;
			}
		}
		
		// Average tier of all selected ships, rounded, or 1 when none are selected. Tiers 2, 3 and
		// 3 average 2.67, giving 3.
		int AItier = (int)(tiersCount<=0 ? 1 : Mathf.Round(tier/tiersCount)); //average player tier
		List<eShipType> ships = new List<eShipType>();
		for(int j=0;j<(int)eShipType.num;j++)
		{
			// Candidate types have tier AItier or AItier+1; cutter is the fallback when no type
			// matches.
			if(ShipData.tier[j] >= AItier && ShipData.tier[j] <= AItier+1) 
				ships.Add((eShipType)j);
		}
		if(ships.Count == 0) ships.Add(eShipType.cutter);

		// A single AI party is chosen for all AI ships.
		eParty aiParty = Party.netAIparties[MultiplayerGame.instance.Rand() % Party.netAIparties.Length]; //one from unnamed parties
		int nextMultiplayerID = 1;

		int aiShips = GetAIShipsCountForPlayersCount(MultiplayerGame.instance.GetPlayers().Count);
		for(int i=0; i<(aiShips); i++)
		{
			eShipType type = ships[MultiplayerGame.instance.Rand() % ships.Count];
			int typeID = ShipData.GetMilitaryShipByType (type, MultiplayerGame.instance.Rand());
			// Ship i uses start[i % n]; once i reaches n it is also shifted along x by
			// (i-n+1)*spawnspreadX. With 2 starts, i=3 uses start[1] with x increased by
			// 2*spawnspreadX.
			GameObject[] start = GameObject.FindGameObjectsWithTag("Start_Enemy");
			Vector3 pos;
			if(start != null && start.Length > 0) 
			{
				pos = start[i % start.Length].transform.position;
				if(i >= start.Length) pos.x += (i - start.Length + 1) * Player.spawnspreadX;
			}
			else 
			{
				Debug.LogError("not found Start_Enemy for ai");
				// Without a Start_Enemy object no AI ship spawns and createdAnyAIShip stays false.
				continue;
			}
			
			//manifest
			Manifest m = new Manifest();
			m.Init(eManifest.ship, typeID);
			m.AddRandomUpgrades();
			m.multiplayerID = nextMultiplayerID++;
			
			m.SpawnShip(pos, MultiplayerGame.instance.Rand()%360);
			m.ship.InitMultiplayer(true, true);
			m.ship.SetParty(aiParty);
			m.ship.gameObject.SendMessage("SetBehaviour", eAI.attack);
			m.ship.SetColor(Mission.GetMilitaryColor(aiParty, MultiplayerGame.instance.Rand()));
			DevConsole.Log("PlayerMulti spawnAIShip typeID="+m.typeID+" posS="+pos+" multiID="+m.multiplayerID);
			createdAnyAIShip = true;
		}
	}

	public static void EndMultiMission()
	{
		// Clearing the cache makes every getter return null until the next StartMission.
		partyShips = null; //reset for next mission
		createdAnyAIShip = false;
	}
	
	public static Ship[] GetPartyShips(eParty party)
	{
		// Returns null before StartMission has allocated the cache.
		if(partyShips == null) return null;
		
		// An empty lookup is not cached, so it is retried on the next call.
		if(partyShips[(int)party] == null)
		{
			Ship[] partyShr = ShipsManager.GetAllShipsOfParty(party);
			if(partyShr == null || partyShr.Length == 0)
				return null;
			partyShips[(int)party] = new PartyShips();
			partyShips[(int)party].arr = partyShr;
		}
		return partyShips[(int)party].arr;
	}
	
	public static Ship[] GetAIShips()
	{
		if(!createdAnyAIShip) return null;
		
		// The slot at eParty.num is reserved for AI ships, filled from all non-network-player
		// ships.
		eParty party = eParty.num; //AI
		if(partyShips == null) return null;
		
		if(partyShips[(int)party] == null)
		{
			Ship[] partyShr = ShipsManager.GetAllNonNetPlayerShips();
			if(partyShr == null || partyShr.Length == 0)
				return null;
			partyShips[(int)party] = new PartyShips();
			partyShips[(int)party].arr = partyShr;
		}
		return partyShips[(int)party].arr;
	}
	
	//check network host migration and assign new host for all netai ships
	public static void OnMultiplayerHostMigrated()
	{
		Ship[] ships = GetAIShips();
		if(ships == null) return;
		
		foreach (Ship ship in ships) 
			if(ship)
				ship.OnMultiplayerHostMigrated();
	}

	/// <summary>
	/// Serializes the local party's ships, or the AI ships, skipping ships marked as multiplayer
	/// clients and empty results. Two ships giving "1,a" and "2,b" produce "2;1,a;2,b;".
	/// </summary>
	public static string GetPacketPositions(bool ai)
	{
		Ship[] ships = null;
		if(ai)
			ships = GetAIShips();
		else
			ships = GetPartyShips(Player.party);
		
		if(ships == null)
			return string.Empty;

		string data = string.Empty;
		int dataCount = 0;
		
		foreach(Ship shr in ships)
		{
			if(shr && !shr.IsMultiplayerClient())
			{
				string d = shr.GetPacketPosition();
				if(d != string.Empty)
				{
					data += d+";";
					dataCount++;
				}				
			}
		}
		
		// Returns an empty string when no ship contributed data.
		return dataCount < 1 ? string.Empty : dataCount+";"+data;
	}

	
	public static string GetPacketEvents(bool ai)
	{
		Ship[] ships = null;
		if(ai)
			ships = GetAIShips();
		else
			ships = GetPartyShips(Player.party);
		
		if(ships == null)
			return string.Empty;
		
		string data = string.Empty;
		int dataCount = 0;
		foreach(Ship shr in ships)
		{
			if(shr && !shr.IsMultiplayerClient())
			{
				string d = shr.GetPacketEvents();
				if(d != string.Empty)
				{
					data += d+";";
					dataCount++;
				}				
			}
		}
		
		return dataCount < 1 ? string.Empty : dataCount+";"+data;
	}
	
	/// <summary>
	/// Parses a string built by GetPacketPositions. "2;1,a;2,b;" splits into "2", "1,a", "2,b" and
	/// a trailing empty piece; the count is capped at the number of pieces after the first.
	/// </summary>
	public static void SetPacketPosition(eParty party, bool ai, string startData)
	{		
		if(string.IsNullOrEmpty(startData)) return;
		
		string[] pd = startData.Split(';');
		int dataCount;
		if(!int.TryParse(pd[0], out dataCount)) return;
		if(dataCount > pd.Length - 1) dataCount = pd.Length - 1;
		if(dataCount < 1) return;
		
		Ship[] ships = null;
		if(ai)
			ships = GetAIShips();
		else
			ships = GetPartyShips(party);
		if(ships == null)
			return;
		
		// Each entry is given, with its ID field still at index 0, to the first listed ship whose
		// multiplayerID matches; int.Parse throws if that field is not an integer.
		for(int i=0; i<dataCount; i++)
		{
			if(pd[i+1] != string.Empty)
			{
				string[] sd = pd[i+1].Split(',');
				if(sd.Length > 0)
				{
					int id = int.Parse(sd[0]);
					foreach(Ship shr in ships)
						if(shr && shr.multiplayerID == id)
						{
							shr.SetPacketPosition(sd);
							break;
						}
				}
			}
		}
	}

	
	/// <summary>
	/// Same format and ID routing as SetPacketPosition, but each entry goes to SetPacketEvents.
	/// </summary>
	public static void SetPacketEvents(eParty party, bool ai, string startData)
	{		
		if(string.IsNullOrEmpty(startData)) return;
		
		string[] pd = startData.Split(';');
		int dataCount;
		if(!int.TryParse(pd[0], out dataCount)) return;
		if(dataCount > pd.Length - 1) dataCount = pd.Length - 1;
		if(dataCount < 1) return;

		Ship[] ships = null;
		if(ai)
			ships = GetAIShips();
		else
			ships = GetPartyShips(party);
		if(ships == null)
			return;
		
		for(int i=0; i<dataCount; i++)
		{
			if(pd[i+1] != string.Empty)
			{
				string[] sd = pd[i+1].Split(',');
				if(sd.Length > 0)
				{
					int id = int.Parse(sd[0]);
					foreach(Ship shr in ships)
						if(shr && shr.multiplayerID == id)
					{
						shr.SetPacketEvents(sd);
						break;
					}
				}
			}
		}
	}
}
