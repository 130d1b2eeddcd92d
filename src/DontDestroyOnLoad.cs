/*
 * Keeps this game object alive across scene loads once it starts.
 */
using UnityEngine;

[System.Serializable]
public class DontDestroyOnLoad : MonoBehaviour {

	public  void  Start (){
		DontDestroyOnLoad(gameObject);
	}

}
