/*
 * Trades one skill point for either repair kits or gold. The rates are re-rolled from player state
 * each time the window opens. Each trade lowers its rate, down to 2 kits or 500 gold.
 */
using UnityEngine;

[System.Serializable]
public class Window_UI_change_SP : MonoBehaviour {
	public TextMesh[]	text;
	private int rateRK = 5;
	private int rateGold = 1000;
	
	public virtual void OnEnable() {
		// For example, area plus day equal to 7 gives 4+1=5 kits. The gold rate rises in steps of
		// 100 with hour%7.
		rateRK = 4+(Player.area+Player.day)%3; // 4-6
		rateGold = 900+(Player.hour%7)*100; // 900-1500
		UpdateTexts();
	}
	
	public virtual void UpdateTexts() {
		// The text slots are fixed: 0 points, 1 kits, 2 gold, 3 kit rate, 4 gold rate.
		text[0].text = ""+Player.GetSkillPoints();
		text[1].text = ""+Player.special.GetRepairKitCount();
		text[2].text = ""+Player.GetGold();
		text[3].text = ""+rateRK;
		text[4].text = ""+rateGold;
	}
	
	public virtual void ChangeForRK() {
		if( Player.GetSkillPoints() < 1 )
			return;
		Player.AddSkillPoints(-1);
		Player.special.AddRepairKit(rateRK);
		if( rateRK > 2 )
			rateRK--;
		UpdateTexts();
	}
	
	public virtual void ChangeForGold() {
		if( Player.GetSkillPoints() < 1 )
			return;
		Player.AddSkillPoints(-1);
		Player.AddGold(rateGold);
		if( rateGold > 500 )
			rateGold -= 100;
		UpdateTexts();
	}
}
