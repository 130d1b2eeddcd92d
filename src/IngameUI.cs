using UnityEngine;

/// <summary>
/// The in-game HUD window. It is visible while its window is active; windows and screens hide it
/// and show it again.
/// </summary>
[System.Serializable]
public class IngameUI : MonoBehaviour
{
	// The HUD root; this object when not set.
	public GameObject window;

	static IngameUI instance;

	public virtual void Awake()
	{
		instance = this;
		if (!window)
			window = gameObject;
	}

	public virtual void OnDestroy()
	{
		if (instance == this)
			instance = null;
	}

	public static GameObject GetWindow()
	{
		return instance ? instance.window : null;
	}

	public static bool IsVisible()
	{
		GameObject w = GetWindow();
		return w && w.activeInHierarchy;
	}

	public static void Show()
	{
		GameObject w = GetWindow();
		if (w)
			w.SetActive(true);
	}

	public static void Hide()
	{
		GameObject w = GetWindow();
		if (w)
			w.SetActive(false);
	}
}
