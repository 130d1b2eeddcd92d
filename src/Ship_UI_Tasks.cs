using UnityEngine;
using System.Collections;

public class Ship_UI_Tasks : MonoBehaviour {
	
	public TextMesh status;
	
	public void  OnEnable () {
		status.text = string.Empty;
		task = Player.task;
		
		StartCoroutine (UpdateButtons());
	}
	
	public IEnumerator UpdateButtons () {
		
		yield return null;
		// Runs a frame after OnEnable; task is a float, so 16 gives key tTask_16.
		status.gameObject.SendMessage("PrepareText", "tTask_" + task);
		New_Task.shownTask = Player.task;
		TaskManager.windowOpened = true;
	}
	
	bool manage;
	
	Manifest[] m;
	
	float task;
	
	public void Main () {
		
	}
}
