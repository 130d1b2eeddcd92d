/*
 * Checks once, on Start, whether an Android app with bundleID is installed by asking the package
 * manager for its launch intent, reports the result through resultCallback with this component as
 * the argument, and then destroys its GameObject.
 */
using UnityEngine;

[System.Serializable]
public class CheckAppInstalled : MonoBehaviour
{
    public string bundleID = string.Empty;
    public string customParam = string.Empty;

    [System.NonSerialized]
    [HideInInspector]
    public bool isInstalled;

    /// <summary>
    /// Must be assigned before Start runs, because the check and the callback happen only once.
    /// </summary>
    [System.NonSerialized]
    [HideInInspector]
    public Boo.Lang.ICallable resultCallback;


    public virtual void Start()
    {
        isInstalled = false;

        AndroidJavaObject appIntent = null;
        try
        {
            AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
            AndroidJavaObject packManager = activity.Call<AndroidJavaObject>("getPackageManager");

            appIntent = packManager.Call<AndroidJavaObject>("getLaunchIntentForPackage", bundleID);
        }
        catch (System.Exception)
        {
        }

        // Any exception from the Java calls is swallowed, so a failure reads as not installed.
        if (appIntent != null)
            isInstalled = true;

        if (resultCallback != null)
            resultCallback.Call(new object[] { this });

        // Unity defers destruction to the end of the frame, so the component remains readable for
        // the rest of the frame.
        Object.Destroy(gameObject);
    }
}
