/*
 * Shows a hint for the current treasure map: the distance in miles from a town to the treasure
 * island, a compass direction and the town name. It also enables a button that centers the map on
 * that town. If no map is held or either location cannot be found, it shows the none text and
 * hides the button.
 */
using UnityEngine;

[System.Serializable]
public class Window_TreasureMap : MonoBehaviour {
	public TextMesh	mapText;
	public GameObject	buttonShowOnMap;

	public virtual void OnEnable() {
		if( Player.HaveTreasureMap() ) {
			Location town = Map.GetLocation(Player.currTreasureIslandTownId);
			Location island = Map.FindTreasureIslandById(Player.currTreasureIslandId);
			if( town && island ) {
				// The distance is kept in tenths of a mile. Under one mile it shows one decimal,
				// e.g. 7 becomes 0.7. Otherwise it rounds to whole miles, e.g. 34 becomes 3.
				int distance = (int)( Map.GetDistanceInMilesFlt(town,island)*10 );
				string distStr = null;
				if( distance < 10 )	distStr = (distance / 10.0f).ToString();
				else				distStr = Mathf.RoundToInt( distance / 10.0f ).ToString();
				mapText.text = Trl.GetFormat("tCurrentTreasureMap_Info", distStr, GetDirString(town.Pos(),island.Pos()), town.GetName() ); 
				buttonShowOnMap.SetActive(true);
			} else {
				mapText.text = Trl.Get("tCurrentTreasureMap_None");
				buttonShowOnMap.SetActive(false);
			}
		} else {
			mapText.text = Trl.Get("tCurrentTreasureMap_None");
			buttonShowOnMap.SetActive(false);
		}
	}

	public virtual float GetDir( float y, float x ) {
		// Converts the vector to degrees in [0,360), then subtracts 90 so +y gives 0 and angles
		// grow counter-clockwise, e.g. (1,0) gives 270.
		float alpha = Mathf.Atan2(y,x) * 180/Mathf.PI;
		if( alpha < 0 ) alpha += 360;
		alpha -= 90.0f;
		if( alpha < 0 )	alpha += 360;
		return alpha;
	}
		
	public virtual string GetDirString( Vector3 loct, Vector3 ti ) {
		// The 45-degree sectors are centered on N, NW, W and so on, e.g. alpha 90 falls under
		// 112.5 and gives W.
		string[] dirs = new string[]{ "N", "NW", "W", "SW", "S", "SE", "E", "NE" };
		Vector3 dir = ti - loct;
		float alpha = GetDir(dir.y, dir.x  );
		for( int i = 0; i < dirs.Length; i++ )
			if( alpha <= (i*45.0f+22.5f) )
				return Trl.Get("tDirection"+dirs[i]);
		// Angles above 337.5 match no sector and wrap back to N.
		return Trl.Get("tDirection"+dirs[0]);
	}

	public virtual void OnShowOnMap() {
		if( Player.HaveTreasureMap() ) {
			Location town = Map.GetLocation(Player.currTreasureIslandTownId);
			if( town )
				Map.CenterOnLocationAfterOpen( town );
		}
	}
}
