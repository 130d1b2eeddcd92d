/*
 * Shows a one-time message on entering a base or town when one of the player's bases is under
 * siege. The siege is either the stored one or, on every 25th day once the player is far enough
 * along, a newly rolled one.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class Window_BaseUnderSiege : MonoBehaviour
{
	public virtual IEnumerator Start()
	{
		yield return 0;
		yield return 0;
		yield return 0;
		yield return 0;
		if(!Player.IsInBaseOrTown()) yield break;
		while(!IngameUI.IsVisible()) yield return 0;
		var under = Player.special.GetBaseUnderSiege();
		if(under<0)
		{
			if(Player.task < 29) yield break;
			if(Player.maxBaseArea < 4) yield break;
			if(Player.day % 25 != 0) yield break;
			// The upper bound is excluded. A draw equal to the current area is rerolled once, and
			// if it repeats, the check below exits.
			under = Random.Range(1,Player.maxBaseArea);
			if(under == Player.area) under = Random.Range(1,Player.maxBaseArea);
		}
		if(under == Player.area) yield break;
		var l = Map.GetLocation(under);
		if(!l)
		{
			Player.special.ClearBaseUnderSiege();
			yield break;
		}
		Player.special.SetBaseUnderSiege(under);
		var text = Trl.GetFormat("tBaseUnderSiege",l.GetName());
		Mission_UI.MessageBox(text, false, null);
	}
}
