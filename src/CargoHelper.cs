/*
 * Runs a popup where the player picks how much cargo to move with a slider. StartHelper stores the
 * limit, per-unit weight, label and caller, shows the object and locks camera movement. Update
 * calls Print, which turns the slider value into moveAmount and shows the count and total weight.
 * End must follow StartHelper: it sends moveAmount back to the stored parent as "CargoHelperEnd"
 * and hides the object, and OnDisable then unlocks the camera.
 */
using System;
using UnityEngine;

[System.Serializable]
public class CargoHelper : MonoBehaviour
{
	public TextMesh sliderText;
	public TextMesh weightText;
	public Renderer icon;
	int maxCargoAmount; // w sztukach (byæ mo¿e nie œwiadomy u¿ytkownik chce za³adowaæ ileœ za niego)
	string cargoName; // to z czym bêdzie wyœwietlane w kropce.
	int weight;
	int moveAmount; //resultat
	int time;
	GameObject parent;

	public CargoHelper ()
	{
		maxCargoAmount = 1;
	}

	public virtual void StartHelper (int max, int w, string cname, Material iconMaterial, GameObject parentGO)
	{
		// A negative limit leaves the helper hidden and its earlier state untouched.
		if (max < 0)
			return;
		gameObject.SetActive (true);
		parent = parentGO;
		weight = w;
		cargoName = cname;
		maxCargoAmount = max;
		icon.material = iconMaterial;
		CameraMovement.moveEnabled = false;
		// The weight label is hidden when the weight is zero or negative.
		weightText.transform.parent.gameObject.SetActive (w > 0);
	}

	public virtual void Update ()
	{
		if (time < Time.time) {
			time = (int)(Time.time + 0.30f);
			Print ();
		}
	}

	public virtual void Print ()
	{
		// Truncates, so a slider value of 0.5 with a limit of 10 gives 1 + 5 = 6.
		moveAmount = (int)(1 + MUI_data.GetFloat (eSlider.x1) * maxCargoAmount);
		sliderText.text = cargoName + "    " + moveAmount + "x";
		weightText.text = "" + weight * moveAmount;
	}

	public virtual void OnDisable ()
	{
		CameraMovement.moveEnabled = true;
	}

	public virtual void End ()
	{
		parent.SendMessage ("CargoHelperEnd", moveAmount);
		gameObject.SetActive (false);
	}
}
