/*
 * Drives the politics screen. On enable it finds the party that owns the player's area, prices a
 * letter for that party from costP scaled by reputation, and sets up the text, flag and buttons.
 * BuyLetter and Freelancer change the home party, mark the flags for refresh and reprint the text.
 */
using UnityEngine;

[System.Serializable]
public class ChooseParty : MonoBehaviour
{
    public TextMesh text;
    public GameObject buttonBuy;
    public GameObject buttonFree;
    public Renderer flag;
    public eParty party = eParty.freelancer;
    public int cost = 1000;
    /// <summary>
    /// Base letter prices indexed by party value; parties outside this table, or at zero, cost
    /// 1000.
    /// </summary>
    private int[] costP = new int[] { 0, 1300, 2000, 1500, 700, 600 };

    public virtual void OnEnable() {
        Location loc = Map.GetLocation(Player.area);
        party = loc.party;
        // The price scales by 2 minus reputation: party 2 at reputation 0.5 costs 2000 × 1.5 =
        // 3000, and reputation 1 gives the base price.
        if (party > 0 && (int)party < costP.Length)
            cost = (int)(costP[(int)party] * (2 - Player.GetReputation(party)));
        else cost = 1000;
        Print();
        flag.material = Party.GetFlagMaterial(Player.homeParty);
        buttonFree.SetActive(Player.homeParty != eParty.freelancer);

        Debug.Log(party);
        // A letter can be bought only in a town, only while the player is a freelancer, and only
        // from a party below freelancer.
        buttonBuy.SetActive(loc.type == eLoc.town && Player.homeParty == eParty.freelancer && party > 0 && party < eParty.freelancer);
    }

    public virtual void Print()
    {
        text.text = Trl.Get("tPoliticsInfo");
        if (Player.homeParty != eParty.freelancer) text.text += "\n\n" + Trl.Get("tPoliticsHave");
        else if (!Player.IsInTown() || party == eParty.player) text.text += "\n\n" + Trl.Get("tPoliticsSailToTown");
        else
        {
            text.text += "\n\n" + Trl.GetFormat("tLetterCost", "" + cost);
            if (Player.GetGold() < cost) text.text += "\n" + Trl.Get("tPoliticsSailNotMoney");
        }
        text.SendMessage("TextChanged");
    }

    public virtual void Freelancer()
    {
        Player.SetHomeParty(eParty.freelancer); Flag.updateFlags = true;
        buttonFree.SetActive(false);
        flag.material = Party.GetFlagMaterial(eParty.freelancer);
        Print();
    }

    public virtual void BuyLetter()
    {
        // Does nothing when gold is short; cost is the value computed by the last OnEnable.
        if (Player.GetGold() < cost) return;
        Player.AddGold(-cost);
        Player.SetHomeParty(party); Flag.updateFlags = true;
        flag.material = Party.GetFlagMaterial(party);
        buttonBuy.SetActive(false);
        Print();
    }

    public virtual void UpdateFlags() { Flag.updateFlags = true; }

}
