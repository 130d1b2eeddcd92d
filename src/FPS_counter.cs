/*
 * Counts frames until accumulated frame time passes one second, then shows that count on the
 * attached text mesh and restarts.
 */
using UnityEngine;

[System.Serializable]
public class FPS_counter : MonoBehaviour {
	private TextMesh tm;
	private int frame;
	private float time;
	
	public  void  Awake (){
		tm = (TextMesh)GetComponent(typeof(TextMesh));
	}

	public  void  Update (){
		time += Time.deltaTime;
		frame++;
		if(time > 1){
			tm.text = "FPS " + frame;
			time = 0; frame = 0;
		}
	}
}
