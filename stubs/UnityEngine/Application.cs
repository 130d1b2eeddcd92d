// Stand-in for the Unity engine API: UnityEngine.Application and Screen.
namespace UnityEngine
{
	public static class Application
	{
		public static string loadedLevelName { get; internal set; } = "";
		public static bool runInBackground { get; set; }
		public static int targetFrameRate { get; set; } = -1;

		// Loads at the end of the current frame, or right away when no frame is running.
		public static void LoadLevel(string name) { Engine.LoadLevel(name); }

		// Nothing is rendered, so no picture is written.
		public static void CaptureScreenshot(string filename) { Debug.Log("CaptureScreenshot " + filename + " (nothing rendered)"); }
	}

	public static class Screen
	{
		public static int width { get; private set; } = 1280;
		public static int height { get; private set; } = 720;
		public static int sleepTimeout { get; set; }

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			Screen.width = width;
			Screen.height = height;
		}
	}
}
