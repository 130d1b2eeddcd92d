/*
 * Builds a news text for the current game date. It starts with a headline chosen by day and the
 * month and year, then adds the most recent dated event text found by searching backwards month by
 * month. It ends with a line naming an expensive cargo.
 */
using UnityEngine;

[System.Serializable]
public class Window_News : MonoBehaviour {
	public TextMesh	text;

	public virtual void OnEnable() {
		int y = GameDate.year;
		int m = GameDate.month;
		// Player.day%5 cycles through five headline keys, e.g. day 12 gives tEventNews2. The month
		// is 1-based, so m-1 indexes monthText.
		text.text = Trl.Get("tEventNews"+(Player.day%5))+"          "+Map.monthText[m-1]+" "+y+"\n\n";
		bool found = false;
		while( y > 1767 ) {
			while( m >= 1 ) {
				if( Trl.Has("tEvent_"+y+"_"+m) ) {
					text.text += Trl.Get("tEvent_"+y+"_"+m);
					found = true;
					break;
				}
				m--;
			}
			// After a year with no match, the search resumes at December of the previous year and
			// stops above 1767.
			m = 12;
			if( found )
				break;
			y--;
		}
		text.text += "\n\n"+Trl.GetFormat("tEventExpensiveCargo", Cargo.GetName(Cargo.GetEventExpensiveCargo()) );
		text.transform.localScale = new Vector3(1,1,1);
		text.transform.gameObject.SendMessage("TextChanged");
	}

	public virtual void AddDay( int i ) {
		Player.day += i;
		if( Player.day < 0 )
			Player.day = 0;
		// The day is clamped at 0 and the date is recomputed before OnEnable rebuilds the text.
		GameDate.Init();
		OnEnable();
	}
}
