/*
 * Fades the screen out over fadeTime seconds, then loads the named scene; clicks made while a load
 * is pending are ignored.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class MUI_click_LoadScene_Fade : MonoBehaviour
{
	public  string 	sceneName;
	public  float 	fadeTime;
	
	private bool busy;

    public virtual void Click()
    {
        StartCoroutine(LateLoad());
    }
	
	public virtual IEnumerator LateLoad()
	{
		// busy stops a second coroutine from starting until the wait ends.
		if( busy ) yield break;
		busy = true;
		
		MUI_Fade.Out(fadeTime);
		yield return new WaitForSeconds(fadeTime);
		busy = false;
		Application.LoadLevel(sceneName);
	}    

	public MUI_click_LoadScene_Fade()
	{
		sceneName		= string.Empty;
		fadeTime 		= 1.0f;
	}
}
