/*
 * Sells rumors that generate missions. When enabled, it prices five rumor slots once per in-game
 * day and shows a button for each priced slot, up to three. Rummors then charges the chosen slot's
 * price and shows the generated mission in the second window.
 */
using System;
using UnityEngine;
using Boo.Lang.Runtime;

public class MissionManager : MonoBehaviour
{
	public TextMesh[] buttons;
	public TextMesh[] bText;
	public GameObject[] window ;
	public TextMesh text;
	public TextMesh result;
	public GameObject newMissionText;
	public int lastDay = -1;
	private int[] price;
	private int[] type;

	public virtual void OnEnable()
	{
		newMissionText.SetActive(false);
		// The arrays are created on the first enable and kept afterwards, so prices survive
		// re-enabling within the same day.
		if(price == null) price = new int[5];
		if(type == null) type = new int[6];

		// Prices are rolled only when the day changes, so a slot zeroed by a purchase stays hidden
		// until the next day.
		if(Player.day != lastDay)
		{
			if(Player.task < 9)
			{
                price[0] = 2;
                price[1] = 0;
                price[2] = 0;
                price[3] = 0;
                price[4] = 0;
			}
			else
			{
				int ax=0;
				for(; (ax<5); ++ax)
				{
					// Each slot is offered with a one-in-three chance, because Range(0, 3) returns
					// 0, 1 or 2. For example, slot 3 with maxMap 2 costs 2 + 9 + 6 = 17.
					if(UnityEngine.Random.Range(0, 3) == 0) price[ax] = 2 + ax*ax + Player.maxMap*3;           
					else price[ax] = 0;
				}
			}
			lastDay = Player.day;
		}

		if(price[0] + price[1] + price[2] + price[3] + price[4] == 0) text.text = Trl.Get("tNoRumors");
		else text.text = Trl.Get("tRumors");


		window[0].SetActive(true);
		window[1].SetActive(false);

		TextMesh button;
		int b=0;
		int i;
		for(int count=buttons.Length, k=0; k<count; ++k)
		{
			button = buttons[k];
			button.transform.parent.gameObject.SetActive(false);
		}

		// Buttons are filled from the lowest-numbered priced slots, stopping at three. type
		// records each button's slot, and Rummors uses it to find the price and mission kind.
		for(i=0; i < 5 && b < 3;++i)       
			if(price[i] > 0) 
			{
			buttons[b].transform.parent.gameObject.SetActive(true);
			buttons[b].text = RuntimeServices.op_Addition( RuntimeServices.op_Addition( RuntimeServices.op_Addition( string.Empty, price[i]), " "), Trl.Get("tcoins"));
			bText[b].text = Trl.Get(RuntimeServices.op_Addition("tRumors", i));
			type[b] = i; 
			b++;
			}       
	}

	public virtual void Rummors(int  b)
	{

		window[1].SetActive(true);
		window[0].SetActive(false);

		if(Player.GetGold() < price[type[b]]) result.text = Trl.Get("tNoRumorsNoCash");
		else
		{
			Player.AddGold(-price[type[b]]) ;
			// Zeroing the price removes this slot from the buttons the next time the menu is
			// enabled that day.
			price[type[b]] = 0 ;

			Mission mission;
			if(type[b] == 0) mission = Player.GenerateMission(eMission.cargo);       
			else if(type[b] == 4) mission = Player.GenerateMission(eMission.smuggler);       
			else mission = Player.GenerateMission((eMission)(1 + (type[b] - 1)));
			if(mission == null) result.text = Trl.Get("tNoRumorsCheat");
			else
			{
				result.text = Trl.Get("tHadRumors");
				result.text = RuntimeServices.op_Addition(result.text, RuntimeServices.op_Addition("\n\n" , mission.GetDescription()));
			}
		}
	}

	public virtual void Main()
	{
	}
}
