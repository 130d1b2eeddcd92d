/*
 * Controls game speed through Time.timeScale and shows the current speed by swapping this object's
 * material. Start destroys the object in multiplayer and otherwise resets the speed to 1.
 * ChangeTime cycles through the speeds, and Update handles the pause key and testing slow motion.
 * Update also destroys the object once the player is in a base or town. When Steam is active,
 * opening the Steam overlay pauses the game and closing it restores the earlier speed.
 */
using UnityEngine;
using System;

[System.Serializable]
public class TimeManager : MonoBehaviour
{

	/// <summary>
	/// x1 is shown at normal speed, x2 above 1, and x0 below 1 (paused or slow motion).
	/// </summary>
	public Material x1;
	public Material x2;
	public Material x0;

	public ShowGameCondition screenshotButton;
    
    /// <summary>
    /// Set only when the overlay itself paused a running game, so that closing the overlay resumes
    /// only that pause.
    /// </summary>
    protected bool pausedBySteamOverlay = false;
    protected float timeScaleBeforeSteamOverlay;


	// Use this for initialization
	public void Start() {

		if (MultiplayerGame.instance)
			Destroy(gameObject);
		else
		{
			// Time.timeScale is global, so a speed left over from a previous scene is reset here.
			Time.timeScale = 1;
			UpdateMaterial();
		}
	}

    public void OnEnable()
    {
        // Subscribes under the same condition that OnDisable checks when unsubscribing.
        if (Platform.steam && SteamManager.Initialized)
            SteamManager.overlayActivated += OnSteamOverlayActivatedEvent;
        UpdateMaterial();
    }
    public void OnDisable()
    {
        if (Platform.steam && SteamManager.Initialized)
            SteamManager.overlayActivated -= OnSteamOverlayActivatedEvent;
    }

    public void ChangeTime()
    {
        // The cycle is 1, then fast, then 0, then 1. Fast is 4.5 in the open world, shown as x5,
        // and 2.5 elsewhere, shown as x3.
        if (Time.timeScale > 1)
        {
            Time.timeScale = 0;
            Message.Show(Trl.Get("tTimePaused"), 1);
        }
        else if (Time.timeScale < 1)
        {
            Time.timeScale = 1;
            Message.Show(Trl.GetFormat("tTimeX", "1"), 3);
        }
        else if (OpenWorld.Active())
        {
            Time.timeScale = 4.5f;
            Message.Show(Trl.GetFormat("tTimeX", "5"), 15);
        }
        else
        {
            Time.timeScale = 2.5f;
            Message.Show(Trl.GetFormat("tTimeX", "3"), 9);
        }


        UpdateMaterial();
    }
	public void  Update() {
        // Toggles between 0.1 and 1; any speed other than 1 goes back to 1.
        if (Platform.testScreenshotsActive && KeyboardShortcuts.GetKeyDown(KbdShortcut.Testing_SlowMotion))
            if (Time.timeScale == 1)
                Time.timeScale = 0.1f;
            else Time.timeScale = 1;

		if (KeyboardShortcuts.GetKeyDown(KbdShortcut.Pause) && !MultiplayerGame.instance)
		{
			// Pause toggles between 0 and 1. Any running speed, fast or the 0.1 slow motion, pauses.
			if (Time.timeScale == 0)
				Time.timeScale = 1;
            else Time.timeScale = 0;

			UpdateMaterial();
		}

        // Checked every frame, so the object is removed as soon as the player enters a base or
        // town.
        if (Player.IsInBaseOrTown())
            Destroy(gameObject);
	}

	public void UpdateMaterial() {
        // In screenshot-testing mode the normal-speed material is always shown.
        if (Platform.testScreenshotsActive)
            gameObject.renderer.material = x1;
        else
		if (Time.timeScale < 1) 
			gameObject.renderer.material = x0;
		else if (Time.timeScale > 1) 
			gameObject.renderer.material = x2;
		else gameObject.renderer.material = x1;

		if (screenshotButton)
			screenshotButton.UpdateShow(false);
	}

    public void OnSteamOverlayActivatedEvent(bool active)
    {
        if (Player.IsInBaseOrTown() || MultiplayerGame.instance) return;
        if (active)
        {
            // If the game is already paused, nothing is saved, so closing the overlay leaves it
            // paused. A running speed of 2.5 is saved, set to 0, and restored to 2.5 when the
            // overlay closes.
            if (Time.timeScale > 0)
            {
                pausedBySteamOverlay = true;
                timeScaleBeforeSteamOverlay = Time.timeScale;
                Time.timeScale = 0;
            }
        }
        else if (pausedBySteamOverlay)
        {
            pausedBySteamOverlay = false;
            Time.timeScale = timeScaleBeforeSteamOverlay;
        }
        UpdateMaterial();
    }

}
