/*
 * Generates a fresh job each time the window opens and shows its text.
 */
using UnityEngine;

[System.Serializable]
public class Window_Job : MonoBehaviour
{
    public TextMesh text;

    public virtual void OnEnable () 
    {
        Player.job.Generate();

        text.text = Player.job.GetText();
        text.gameObject.SendMessage("TextChanged");
    }
	
	public virtual void DontTake () 
    {
        // Declining discards the generated job.
        Player.job.Clear();
	}
}
