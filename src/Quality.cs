/*
 * Applies the quality slider to the sea on Start and again whenever Update sees the slider differ
 * from the cached value. Quality at or below 0.2 hides the sea surface and switches the global
 * water colour, above 0.5 enables specular and the high material, and above 0.8 uses the
 * high-detail mesh. For example, 0.6 shows the surface with the low mesh, specular and the high
 * material.
 */
using UnityEngine;

[System.Serializable] public class Quality : MonoBehaviour
{
	[System.NonSerialized] public static Color colorWater;
	[System.NonSerialized] public static Color colorWaterNoSurface;

	public GameObject sea;
	public GameObject seaSpecular;
	public Mesh seaMeshLo;
	public Mesh seaMeshHi;
	public Material seaMatLo;
	public Material seaMatHi;

	/// <summary>
	/// -1 means no setting has been applied yet; WaterWaves reads this static value, so it returns
	/// false until UpdateQuality runs.
	/// </summary>
	[System.NonSerialized] public static float quality = -1;

	public void Start()
	{
		sea.SetActive(true);
		sea.renderer.material = seaMatLo;
		UpdateQuality();
	}

	public void UpdateQuality()
	{
		quality = MUI_data.GetFloat(eSlider.quality);

		if(quality <= 0.2f)
		{
			sea.renderer.enabled = false;

			Shader.SetGlobalColor("_ColorWater", colorWaterNoSurface);
		}
		else
		{
			sea.renderer.enabled = true;

			Shader.SetGlobalColor("_ColorWater", colorWater);
		}

		if(WaterWaves())
		{
			// The mesh is only reassigned when it differs from the wanted one.
			if(sea.GetComponent<MeshFilter>().mesh != seaMeshHi)
				sea.GetComponent<MeshFilter>().mesh = seaMeshHi;
		}
		else
		{
			if(sea.GetComponent<MeshFilter>().mesh != seaMeshLo)
				sea.GetComponent<MeshFilter>().mesh = seaMeshLo;
		}

		if(quality <= 0.5f)
		{
			seaSpecular.SetActive(false);
			sea.renderer.material = seaMatLo;
		}
		else
		{
			seaSpecular.SetActive(true);
			sea.renderer.material = seaMatHi;
		}
	}

	public static bool WaterWaves()
	{
		return quality > 0.8f;
	}
	
	public void Update()
	{
		if(quality != MUI_data.GetFloat(eSlider.quality))
			UpdateQuality();
	}
}
