// Stands in for the screenshot asset's result events.
public class CaptureAndSaveEventListener
{
	public delegate void OnError(string error);

	public delegate void OnSuccess(string msg);

#pragma warning disable 67 // never raised: the stand-in capture does not fail
	public static event OnError onError;
#pragma warning restore 67

	public static event OnSuccess onSuccess;

	/// <summary>
	/// Reports success although no picture gets written.
	/// </summary>
	internal static void RaiseSuccess(string msg)
	{
		if (onSuccess != null)
			onSuccess(msg);
	}
}
