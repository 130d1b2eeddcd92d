/*
 * Runs a crew-hiring window. On enable it rolls a pool of available crew, sized by town size and
 * home party, and fills the labels. AddCrew moves crew between that pool and the current ship,
 * charging hirePrice per hire and tracking the net change in sum. On disable, a net dismissal
 * lowers captain reputation.
 */
using UnityEngine;

[System.Serializable]
public class Window_Crew : MonoBehaviour
{
    /// <summary>
    /// Last area the pool was rolled for; it is static, so the pool persists across openings until
    /// the player changes area.
    /// </summary>
    static public int area = -1;
	static public int crew = 20;
	static public int hirePrice = 2;

    public TextMesh text;
	public TextMesh textCrew;
	public TextMesh textMin;
	public Ship ship;
	public TextMesh[] textB;

	public int sum = 0;

	public virtual void OnEnable () 
    {
        if (area != Player.area)
        {
            area = Player.area;
            crew = Random.Range(30,33);

            Location loc = Map.GetLocation(area);
            if (loc && loc.type == eLoc.town)
            {
                eLocSize size = loc.size;
                if (size == eLocSize.@small) crew = Random.Range(15,20);
                else if (size == eLocSize.med) crew = Random.Range(30,35);
                else if (size == eLocSize.big) crew = Random.Range(90,100);
                else if (size == eLocSize.capital) crew = Random.Range(200,220);
                if (loc.party == Player.homeParty) crew *= 2;
            }
            crew = (int) (crew*Player.HireCrewMul());
        }
        Ship[] ships = Player.GetSpawnedShipsInThisArea();
        foreach (Ship s in ships)
        {
            // The first spawned ship below its minimum crew raises the pool so that shortfall can
            // be filled.
            if (s.manifest.crew < ShipData.GetMinCrew(s.manifest.typeID))
            {
                crew = Mathf.Max(crew, ShipData.GetMinCrew(s.manifest.typeID) - s.manifest.crew);
                break;
            }
        }
		hirePrice = Player.HirePrice();
		ship = ShipControl.GetShip();
		UpdateTextStart();
		UpdateText();
	}

	public virtual void OnDisable () 
    {
	    if (sum < 0)
	    {
	        // Example: sum -25 gives -1 + -2.5 = -3.5, which truncates to -3.
	        sum = (int)(-1+(sum*0.1f));
            Player.AddReputationCaptain(sum);
	    }
        sum = 0;
	}

	public virtual void UpdateTextStart () 
    {
	   	textMin.text = Trl.GetFormat("tMaitenanceCrew",""+ShipData.GetMinCrew(ship.manifest.typeID),""+ShipData.GetMaintanenceCrew(ship.manifest.typeID));
        textMin.text += "\n\n"+Trl.Get("tCrewSizeInfo");
        textMin.SendMessage("TextChanged");
    }

	public virtual void UpdateText () 
    {
		text.text = Ship_Info.CrewText(ship.manifest);
		textCrew.text = Trl.GetFormat("tHirePrice",""+crew,""+hirePrice);

		int crewIn = ShipData.GetCrew(ship.manifest);
		int c = ship.manifest.crew;
		
		// Hire buttons are capped by the pool and free berths; dismiss buttons by the crew aboard.
		int to = Mathf.Min(crew,crewIn-c);
		textB[0].text = ""+Mathf.Min(1,to);
		textB[1].text = ""+Mathf.Min(10,to);
		textB[2].text = ""+Mathf.Min(100,to);
		textB[3].text = ""+Mathf.Min(1,c);
		textB[4].text = ""+Mathf.Min(10,c);
		textB[5].text = ""+Mathf.Min(100,c);
	}

	public virtual void AddCrew (int i)
    {
		// Clamp hiring to the pool and dismissal to the crew aboard.
		if (i > crew) i = crew;
		Manifest m = ship.manifest;
		if (-i > m.crew) i = -m.crew;
		while (i > 0)
        {
			i--;
			// Hiring stops at capacity or when gold runs short.
			if (m.crew < ShipData.GetCrew(m) && Player.GetGold() >= hirePrice)
            {
				m.crew++;
				crew--;
                sum++;
                
				Player.AddGold(-hirePrice);
			}
			else 
            {
				break;
			}
		}
		while (i < 0)
        {
			i++;
			if (m.crew > 0)
            {
				m.crew--;
				crew++;
                sum--;
			}
		}
		m.CheckCrew();
		UpdateText();
	}
}
