/*
 * Fades the screen out and can show loading text that Trl.Get looks up from a key built on
 * MUI_Fade.hint. It may then show a full-screen trip ad before loading the scene. The load goes
 * through LoadingLevel when async is set and through Application.LoadLevel otherwise. Clicks made
 * while waiting are ignored.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class MUI_click_LoadScene_Progress_Fade : MonoBehaviour
{
    public string sceneName;
    public float fadeTime;
    public bool async;
    public bool showLoadingText;

    private bool busy;

    public virtual void Click()
    {
        StartCoroutine(LateLoad());
    }

    public virtual IEnumerator LateLoad()
    {
        if (busy)
            yield break;

        busy = true;

        MUI_Fade.Out(fadeTime);

        if (showLoadingText)
            MUI_Fade.SetText(Trl.Get("tHint" + MUI_Fade.hint));

        // Waits slightly less than fadeTime, so the ad and load steps start just before the fade's
        // nominal end.
        yield return new WaitForSeconds(fadeTime - 0.01f);
        busy = false;

        if (Player.canShowAdsInCurrentTrip)
        {
            DevConsole.Log("canShowAdsInCurrentTrip -> ShowTripFullScreen");
            GameAdsController.ShowTripFullScreen();
        }

        if (async)
            LoadingLevel.LoadLevel(sceneName, async);
        else
            Application.LoadLevel(sceneName);
    }

    public MUI_click_LoadScene_Progress_Fade()
    {
        sceneName = string.Empty;
        fadeTime = 1.0f;
        showLoadingText = true;
    }
}
