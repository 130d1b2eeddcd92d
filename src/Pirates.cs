/*
 * Fills a seven-row pirate overview when enabled: each row gets a name with either the pirate's
 * base location or a dead mark, and a flag whose texture offset shows the state found. GetText
 * sets the shared state field, partly through GetPirateLocation, and PrintOverview reads it right
 * after, so the two calls must stay in that order.
 */
using UnityEngine;
using System;

[Serializable]
public class Pirates : MonoBehaviour {

	[NonSerialized]
	public static float pirate = 0.01f;
	
	[NonSerialized]
	public static float smuggler = 0.2f;
	
	[NonSerialized]
	public static float sailor = 0.4f;
	
	[NonSerialized]
	public static float merchant = 0.75f;
	
	[NonSerialized]
	public static float nobleMerchant = 0.93f;
	
	public TextMesh[] text;
	
	public Renderer[] flag;
	
	private int state;
	
	public virtual void OnEnable()
	{
		PrintOverview();
	}
	
	public virtual void PrintOverview()
	{
		for (int i = 0; i < 7; i++)
		{
			text[i].text = GetText(i);
			// Each state picks a quarter-width slice of the alpha texture: state 1 shifts by 0.25,
			// state 3 (dead) by 0.75.
			flag[i].material.SetTextureOffset("_AlphaTex", new Vector2(state * 0.25f, -0.01f));
		}
	}
	
	public virtual string GetText(int i)
	{
		string s = Trl.Get(Boo.Lang.Runtime.RuntimeServices.op_Addition("tName_pirate", i + 1)) + " - ";
		// Row i covers party 22 + i; state starts at 0 and changes only when the pirate has moved
		// or is dead.
		state = 0;
		if (Party.IsPirateAlive((eParty)(22 + i)))
		{
			s += Boo.Lang.Runtime.RuntimeServices.op_Addition(Trl.Get("tOperatesFrom") + ": ", Map.GetLocationName(GetPirateLocation(i)));
		}
		else
		{
			s += Trl.Get("tDead");
			state = 3;
		}
		return s;
	}
	
	public virtual int GetPirateLocation(int i)
	{
		// Several pirates move to a new location once Player.maxBaseArea reaches a threshold,
		// raising state. Example: row 3 with maxBaseArea 8 returns location 10 and state 2; with 3
		// to 7 it returns 8 and state 1.
		if (i == 2)
		{
			if (Player.maxBaseArea >= 2)
			{
				state = 1;
				return 5;
			}
			else
			{
				return 2;
			}
		}
		else
		{
			if (i == 3)
			{
				if (Player.maxBaseArea >= 8)
				{
					state = 2;
					return 10;
				}
				else
				{
					if (Player.maxBaseArea >= 3)
					{
						state = 1;
						return 8;
					}
					else
					{
						return 3;
					}
				}
			}
			else
			{
				if (i == 4)
				{
					if (Player.maxBaseArea >= 4)
					{
						state = 1;
						return 6;
					}
					else
					{
						return 4;
					}
				}
				else
				{
					if (i == 5)
					{
						if (Player.maxBaseArea >= 7)
						{
							state = 1;
							return 9;
						}
						else
						{
							return 7;
						}
					}
					else
					{
						if (i == 6)
						{
							return 11;
						}
						else
						{
							return i;
						}
					}
				}
			}
		}
	}
	
	public virtual void Main()
	{
	}
	
	public Pirates()
	{
	}
}
