/*
 * Shows one repaint color swatch on its own renderer and lights a sibling "Selection" object when
 * that color matches the parent Ship_UI_Repaint's current color for the same slot. SetType stores
 * the settings and refreshes both the color and the selection, while OnSetSelectedColor reruns
 * only the selection check.
 */
using UnityEngine;

[System.Serializable]
public class Ship_UI_Repaint_Color : MonoBehaviour {
	protected RepaintColorType type = RepaintColorType.Hull;
	protected Material material = null;
	protected Color color = new Color( 1.0f, 1.0f, 1.0f );
	protected int colorIndex = 1;
	protected Ship_UI_Repaint repaintScript = null;
	protected bool isSelected = false;
	protected GameObject selection = null;
	protected bool customized = false;
	public virtual void SetType( RepaintColorType t, Material m, int i, Color c , bool custom) {
		type = t;
		material = m;
		color = c;
		colorIndex = i;
		customized = custom;
		UpdateColor();
		UpdateSelected();
	}
	public virtual int GetColorIndex() {
		return colorIndex;
	}
	public virtual void OnSetSelectedColor() {
		UpdateSelected();
	}
	/// <summary>
	/// For Hull or Rig swatches that are not customized, the color comes from the material, so
	/// index 2 reads "_Color2"; other types keep the color passed in.
	/// </summary>
	public virtual void UpdateColor() {
		if( type == RepaintColorType.Hull || type == RepaintColorType.Rig) {
			if( customized == false )
				color = material.GetColor("_Color"+colorIndex);
		}
		this.renderer.material.color = color;
	}
	public virtual void UpdateSelected() {
		// Set this script's selected status based on the selected color & this color
		if( !repaintScript ) repaintScript = gameObject.GetComponentInParent( typeof(Ship_UI_Repaint) ) as Ship_UI_Repaint;
		if( !repaintScript || repaintScript.colors == null ) return;
		// Both colors go through Manifest.ColorToInt before comparing.
		SetSelected( Manifest.ColorToInt( color ) == Manifest.ColorToInt( repaintScript.colors[ Ship_UI_Repaint.GetManifestColorIndexFromType( type, colorIndex ) ] ) );
	}
	public virtual void SetSelected( bool sel ) {
		// Work happens only when the state changes; if no "Selection" sibling exists, isSelected
		// is left unchanged, so a later call tries again.
		if( sel != isSelected ) {
			if( !selection ) {
				Transform tempTrans = gameObject.transform.parent.Find("Selection");
				if( !tempTrans ) return;
				selection = tempTrans.gameObject;
			}
			isSelected = sel;
			selection.SetActive( isSelected );
		}
	}
}
