/*
 * Caps the frame rate by platform, 100 on desktop and Windows Store builds and 30 otherwise, and
 * keeps the device awake.
 */
using UnityEngine;

[System.Serializable]
public class ApplicationSetup : MonoBehaviour
{

	public virtual void Awake()
	{
        if (Platform.winStore || Platform.winStandalone || Platform.macOsStandalone || Platform.linuxStandalone)
            Application.targetFrameRate = 100;
       else
            Application.targetFrameRate = 30;

		// A sleep timeout of -1 stops the screen from dimming while the game runs.
		Screen.sleepTimeout = -1;
	}
}
