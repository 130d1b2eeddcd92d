/*
 * Fills a label with the current location's name at Start, prefixed for hidden ports and towns,
 * then resizes and centres a background plane behind the text.
 */
using UnityEngine;

[System.Serializable] public class PortName : MonoBehaviour
{
	public TextMesh text;
	public Transform bkg;

	private string[] monthText;

	public PortName()
	{
		monthText = new string[]{"I","II","III","IV","V","VI","VII","VIII","IX","X","XI","XII"};
	}
	
	public void Start()
	{
		text.text = "";
		
		Location l = Map.GetLocation(Player.area);
		// When the location is missing, an error is logged and the label stays empty.
		if(!l) Debug.LogError("Cant find area "+Player.area);
		if (l)
		if(l.hiddenTown) text.text += Trl.Get("tHiddenPort")+" "+l.GetName();
		else if(l.type == eLoc.town) text.text += Trl.Get("tPortOf")+" "+l.GetName();
		else text.text += l.GetName();
		
		// Text bounds are divided by MUI_data.scale before being used as the background scale,
		// padded by 0.5 in width and 0.2 in height.
		Vector3 size = text.renderer.bounds.size / MUI_data.scale;
		bkg.localScale = new Vector3(size.x + 0.5f, size.y + 0.2f, 1);
		
		// The background's centre is placed half the text width to the right of this object's x.
		float cx = transform.position.x + text.renderer.bounds.size.x/2;
		Vector3 p = bkg.position;
		p.x = cx;
		bkg.position = p;
	}
}
