using UnityEngine;
using System.Collections;

public class Ship_UI_SkipDay : MonoBehaviour {
	
	public GameObject closeButton;

	public IEnumerator Skip (int i) {
		// Hidden so it cannot be pressed during the one-second fade.
		closeButton.SetActive(false);
		Player.day += i;
		GameDate.Init();
		Player.ProcessBuildings();
		MUI_Fade.Out(1f);
		yield return new WaitForSeconds(1);
		Application.LoadLevel("Sea");
	}
	
	public void Main () {
		
	}
}
