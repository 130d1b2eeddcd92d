// Stands in for the screenshot-to-album asset: the engine stand-in takes the screenshot.
using System;
using UnityEngine;

public class CaptureAndSave : MonoBehaviour
{
	public string FILENAME_PREFIX = "Screenshot";

	public virtual void CaptureAndSaveToAlbum()
	{
		string path = FILENAME_PREFIX + "_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".png";
		Application.CaptureScreenshot(path);
		CaptureAndSaveEventListener.RaiseSuccess(path);
	}
}
