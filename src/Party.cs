/*
 * Tracks per-party state for a fleet game: which parties are human-controlled, which party each
 * one is allied with, and which flag material and radar color to show for it. Awake must run
 * first, since it stores the instance that GetFlagMaterial reads and allocates the player table;
 * the friend table is static and built only once, so pairings survive later Awake calls. In
 * multiplayer, PartyToFlagIndex remaps party slots to flag indices relative to the local player,
 * and the flag lookups and GetRadarColor go through it. Other members answer availability by game
 * date, pirate survival and random picks.
 */
using UnityEngine;
using System;

[Serializable]
public class Party : MonoBehaviour {

	/// <summary>
	/// Indexed by the value PartyToFlagIndex returns, not directly by party.
	/// </summary>
	public Material[] flag;
	
	[NonSerialized]
	private static bool[] player;
	
	[NonSerialized]
	private static eRadarColor[] color = new eRadarColor[] {eRadarColor.white, eRadarColor.red, eRadarColor.red, eRadarColor.red, eRadarColor.red, eRadarColor.red, eRadarColor.red, eRadarColor.red, eRadarColor.red, eRadarColor.red, eRadarColor.red, eRadarColor.red, eRadarColor.red, eRadarColor.red, eRadarColor.green, eRadarColor.green, eRadarColor.white, eRadarColor.white, eRadarColor.blue, eRadarColor.red, eRadarColor.red, eRadarColor.red, eRadarColor.red, eRadarColor.red, eRadarColor.red, eRadarColor.red, eRadarColor.red, eRadarColor.red, eRadarColor.red, eRadarColor.red, eRadarColor.red, eRadarColor.red, eRadarColor.red, eRadarColor.red, eRadarColor.red, eRadarColor.red, eRadarColor.red, eRadarColor.red, eRadarColor.red, eRadarColor.red, eRadarColor.red, eRadarColor.red, eRadarColor.red, eRadarColor.red, eRadarColor.red, eRadarColor.red, eRadarColor.red, eRadarColor.red, eRadarColor.red};
	
	[NonSerialized]
	private static eParty[] friend;
	
	[NonSerialized]
	public static int netPlayersNum = 4;
	
	[NonSerialized]
	public static eParty[] netAIparties = new eParty[] {eParty.british, eParty.spain, eParty.french, eParty.denmark, eParty.netherland};
	
	[NonSerialized]
	private static Party instance;
	
	public virtual void Awake()
	{
		instance = this;
		// Cleared on every Awake, so parties marked by SetPlayer last only until the component
		// wakes again.
		player = new bool[45];
		int i = 0;
		bool[] players = player;
		for (int count = players.Length; i < count; i++)
		{
			players[i] = false;
		}
		// friend is built only when null, so alliances set earlier are kept across later Awake
		// calls.
		if (friend == null)
		{
			friend = new eParty[45];
			ResetFriends();
		}
	}
	
	public static void ResetFriends()
	{
		// Each party first becomes its own friend, then the player slot and Player.homeParty are
		// paired both ways.
		for (int i = 0; i < 45; i++)
		{
			friend[i] = (eParty)i;
		}
		SetFriend(eParty.player, Player.homeParty);
	}
	
	public static void SetFriend(eParty p1, eParty p2)
	{
		// Writes both directions, but the parties p1 and p2 were paired with before are not
		// unlinked and still point at them.
		friend[(int)p1] = p2;
		friend[(int)p2] = p1;
	}
	
	public static eParty GetFriend(eParty p)
	{
		// Before the friend table exists, every party counts as its own friend.
		if (friend != null)
		{
			return friend[(int)p];
		}
		else
		{
			return p;
		}
	}
	
	public static eRadarColor GetRadarColor(eParty p)
	{
		// The party allied with the player slot shows green; all others take the color at their
		// type-1 flag index.
		if (p != GetFriend(eParty.player))
		{
			return color[PartyToFlagIndex(p, 1)];
		}
		else
		{
			return eRadarColor.green;
		}
	}
	
	public static void SetPlayer(eParty p)
	{
		player[(int)p] = true;
	}
	
	public static bool IsPlayer(eParty p)
	{
		return player[(int)p];
	}
	
	public static bool IsNetPlayer(eParty p)
	{
		// With the default of 4 network players, slots 17 through 20 count as network players.
		return ((int)p >= 17 && (int)p < 17 + netPlayersNum);
	}
	
	public static int PartyToFlagIndex(eParty p, int type)
	{
		// Outside a multiplayer game, for parties outside the network slots, or when either player
		// can't be found, the flag index is the party value itself.
		if (!MultiplayerGame.instance || !IsNetPlayer(p))
		{
			return (int)p;
		}
		MultiplayerPlayer netPlayer = MultiplayerGame.instance.FindPlayerByParty(p);
		MultiplayerPlayer myPlayer = MultiplayerGame.instance.GetLocalPlayer();
		if (netPlayer == null || myPlayer == null)
		{
			return (int)p;
		}
		// Type 1 is relative to the local player: 17 for oneself, 18 for a teammate, and 19 or 20
		// for others, alternating by how many players of that same team come earlier in the player
		// list. Example: list A (team X, local), B (team Y), C (team Y): B is reached with j 0 and
		// gets 19; C is reached after counting B, so j is 1 and it gets 20.
		if (type == 1)
		{
			if (Boo.Lang.Runtime.RuntimeServices.EqualityOperator(netPlayer, myPlayer))
			{
				return 17;
			}
			if (netPlayer.team == myPlayer.team)
			{
				return 18;
			}
			int j = 0;
			for (int i = 0; i < MultiplayerGame.instance.GetPlayers().Count; i++)
			{
				if (Boo.Lang.Runtime.RuntimeServices.EqualityOperator(MultiplayerGame.instance.GetPlayers()[i], netPlayer))
				{
					if (j % 2 != 0)
					{
						return 20;
					}
					else
					{
						return 19;
					}
				}
				if (MultiplayerGame.instance.GetPlayers()[i].team == netPlayer.team)
				{
					j++;
				}
			}
			// Reached only if netPlayer is not found in the player list.
			return 19;
		}
		else
		{
			// Type 2 ignores the local player: TeamA gets 17, any other team 18.
			if (netPlayer.team != MultiplayerTeam.TeamA)
			{
				return 18;
			}
			else
			{
				return 17;
			}
		}
	}
	
	public static Material GetFlagMaterial(eParty p)
	{
		// A player flag choice above zero replaces the player slot before the lookup.
		if (p == eParty.player && Player.GetMyFlag() > 0)
		{
			p = (eParty)Player.GetMyFlag();
		}
		return instance.flag[PartyToFlagIndex(p, 1)];
	}
	
	public static Material GetFlagMaterial2(eParty p)
	{
		return instance.flag[PartyToFlagIndex(p, 2)];
	}
	
	public static bool IsAvailable(eParty p)
	{
		// Later parties become available only from a set year, and for some a set month; Portugal
		// depends on Player.maxMap instead. Parties not listed are always available.
		if (p == eParty.portugal)
		{
			return Player.maxMap >= 11;
		}
		else
		{
			if (p == eParty.usa)
			{
				if (GameDate.year > 1776)
				{
					return true;
				}
				if (GameDate.year == 1776)
				{
					if (GameDate.month >= 7)
					{
						return true;
					}
				}
				return false;
			}
			else
			{
				if (p == eParty.haiti)
				{
					return GameDate.year >= 1804;
				}
				else
				{
					if (p == eParty.venezuela)
					{
						return GameDate.year >= 1811;
					}
					else
					{
						if (p == eParty.colombia)
						{
							return GameDate.year >= 1819;
						}
						else
						{
							if (p == eParty.mexico)
							{
								return GameDate.year >= 1821;
							}
							else
							{
								if (p == eParty.panama)
								{
									if (GameDate.year > 1821)
									{
										return true;
									}
									if (GameDate.year == 1821)
									{
										if (GameDate.month == 12)
										{
											return true;
										}
									}
									return false;
								}
								else
								{
									if (p == eParty.dominican)
									{
										if (GameDate.year > 1821)
										{
											return true;
										}
										if (GameDate.year == 1821)
										{
											if (GameDate.month == 12)
											{
												return true;
											}
										}
										return false;
									}
									else
									{
										return true;
									}
								}
							}
						}
					}
				}
			}
		}
	}
	
	public static eParty GetRandomParty()
	{
		int min = 1;
		int max = 5;
		// Checks run from dominican down to portugal and stop at the first available one, which
		// sets max; Random.Range with ints excludes its upper bound, hence max + 1. Example: if
		// usa is available but haiti is not, max is 7 and the pick lies in 1 to 7.
		if (IsAvailable(eParty.dominican))
		{
			max = 13;
		}
		else
		{
			if (IsAvailable(eParty.panama))
			{
				max = 12;
			}
			else
			{
				if (IsAvailable(eParty.mexico))
				{
					max = 11;
				}
				else
				{
					if (IsAvailable(eParty.colombia))
					{
						max = 10;
					}
					else
					{
						if (IsAvailable(eParty.venezuela))
						{
							max = 9;
						}
						else
						{
							if (IsAvailable(eParty.haiti))
							{
								max = 8;
							}
							else
							{
								if (IsAvailable(eParty.usa))
								{
									max = 7;
								}
								else
								{
									if (IsAvailable(eParty.portugal))
									{
										max = 6;
									}
								}
							}
						}
					}
				}
			}
		}
		return (eParty)UnityEngine.Random.Range(min, max + 1);
	}
	
	public static eParty GetRandomEnemyParty()
	{
		eParty p = Player.homeParty;
		// Redraws until the pick differs from Player.homeParty; the range always holds at least
		// five values, so another party can always come up.
		for (; p == Player.homeParty; p = GetRandomParty())
		{
		}
		return p;
	}
	
	public static bool IsPirateAlive(eParty p)
	{
		// Parties 29 to 44 are dead once their bit is set in Player.pirateFlags; the named pirates
		// die once Player.maxBaseArea reaches their threshold, and any other party counts as
		// alive.
		if ((int)p >= 29 && (int)p <= 44)
		{
			return !Player.pirateFlags.HasFlag((int)p);
		}
		else
		{
			if (p == eParty.pirate1 && Player.maxBaseArea >= 0)
			{
				return false;
			}
			else
			{
				if (p == eParty.pirate2 && Player.maxBaseArea >= 1)
				{
					return false;
				}
				else
				{
					if (p == eParty.pirate3 && Player.maxBaseArea >= 5)
					{
						return false;
					}
					else
					{
						if (p == eParty.pirate4 && Player.maxBaseArea >= 10)
						{
							return false;
						}
						else
						{
							if (p == eParty.pirate5 && Player.maxBaseArea >= 6)
							{
								return false;
							}
							else
							{
								if (p == eParty.pirate6 && Player.maxBaseArea >= 9)
								{
									return false;
								}
								else
								{
									if (p == eParty.pirate7 && Player.maxBaseArea >= 11)
									{
										return false;
									}
									else
									{
										return true;
									}
								}
							}
						}
					}
				}
			}
		}
	}
	
	public static bool IsPirate(eParty p)
	{
		return ((int)p >= 22 && (int)p <= 44);
	}
	
	public static bool IsNation(eParty p)
	{
		return ((int)p > 0 && (int)p < 14);
	}
	
	public static eParty GetRandomPirateParty()
	{
		// With a count of 23 in Player.pirateFlags, the pick is any of 29 to 44 without checking
		// life. Otherwise a random start in 22 to 44 walks forward, wrapping from 44 back to 22,
		// to the first living pirate; after 45 steps it stops and returns the current index even
		// if that pirate is dead.
		if (Player.pirateFlags.Count() == 23)
		{
			return (eParty)UnityEngine.Random.Range(29, 44 + 1);
		}
		int i = UnityEngine.Random.Range(22, 44 + 1);
		int j = 0;
		while (!IsPirateAlive((eParty)i))
		{
			i += 1;
			if (i > 44)
			{
				i = 22;
			}
			j++;
			if (j > 44)
			{
				break;
			}
		}
		return (eParty)i;
	}
	
	public static string GetName(eParty p)
	{
		// The translation key is the prefix joined with the party by the Boo addition operator.
		return Trl.Get(Boo.Lang.Runtime.RuntimeServices.op_Addition("tParty_", p));
	}
	
	public virtual void Main()
	{
	}
	
	public Party()
	{
	}
}
