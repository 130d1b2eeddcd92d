/*
 * Lists every ship type from sloop up to, but not including, num, with the player's count of each
 * type. Each type gets one line in nameText and shipsText, and the other columns are filled with
 * fixed texts from ShipData.
 */
using Boo.Lang;
using Boo.Lang.Runtime;
using UnityEngine;

[System.Serializable]
public class Window_ShipTypes : MonoBehaviour
{
    public TextMesh sailText;

    public TextMesh hullText;

    public TextMesh crewText;

    public TextMesh cannonText;

    public TextMesh cargoText;

    public TextMesh nameText;

    public TextMesh shipsText;

    public virtual void OnEnable()
    {
        nameText.text = string.Empty;
        shipsText.text = string.Empty;
        for (var shipType = eShipType.sloop; shipType < eShipType.num; shipType++)
        {
            nameText.text = RuntimeServices.op_Addition(nameText.text, RuntimeServices.op_Addition(ShipData.GetClassName(shipType), "\n"));
            var count = Player.CountShipOfType(shipType);
            // A zero count shows as a dash, so each type keeps its own line.
            if (count > 0)
            {
                shipsText.text = RuntimeServices.op_Addition(shipsText.text, RuntimeServices.op_Addition(count, "\n"));
            }
            else
            {
                shipsText.text = RuntimeServices.op_Addition(shipsText.text, "-\n");
            }
        }

        // These columns are not built per type; they take whole prepared texts straight from
        // ShipData.
        sailText.text = ShipData.sailText;
        hullText.text = ShipData.hullText;
        crewText.text = ShipData.crewText;
        cannonText.text = ShipData.cannonText;
        cargoText.text = ShipData.cargoText;
    }

    public virtual void Main()
    {
    }
}
