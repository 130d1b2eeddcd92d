/*
 * Fills a shipyard window with one text row per ship plan the player holds and, for each plan that
 * can be built here and now, clones a hidden template button that carries the ship id. The clones
 * are kept in planButtons until OnDisable destroys them. BuildShip repeats the same price formula,
 * so the gold charged matches the listed price.
 */
using System;
using Boo.Lang;
using Boo.Lang.Runtime;
using UnityEngine;

[System.Serializable]
public class Window_ShipPlans : MonoBehaviour
{
    public TextMesh sailText;

    public TextMesh hullText;

    public TextMesh crewText;

    public TextMesh cannonText;

    public TextMesh cargoText;

    public TextMesh nameText;

    public TextMesh shipsText;

    public UnityEngine.GameObject button;

    public UnityEngine.GameObject scroller;

    public float spaceY;

    /// <summary>
    /// Clones made in OnEnable, indexed like the plans array, so only even slots can be filled and
    /// the rest stay null.
    /// </summary>
    private UnityEngine.GameObject[] planButtons;

    public Window_ShipPlans() => spaceY = 0.9f;

    public virtual void OnEnable()
    {
        nameText.text = string.Empty;
        shipsText.text = string.Empty;
        sailText.text = string.Empty;
        hullText.text = string.Empty;
        crewText.text = string.Empty;
        cannonText.text = string.Empty;
        cargoText.text = string.Empty;
        // Plans come as pairs: an even slot holds the ship id and the next slot a percentage,
        // which counts as complete at 100 or more.
        var plans = Player.GetShipPlans();
        if (plans == null || plans.Length < 2)
        {
            // Fewer than two entries means not even one pair, so the template is hidden and no
            // rows are written.
            button.SetActive(false);
            return;
        }

        var manifest = Player.GetShipyardManifestInThisBase();
        float priceFactor;
        bool canBuild;
        if (manifest != null)
        {
            // A higher shipyard level lowers the price: level 1 gives 1.0, level 3 gives 0.95 and
            // level 0 gives 1.05. Without a shipyard, list prices still show but no button is
            // made.
            priceFactor = 1.05f - (manifest.b_level * 0.05f);
            canBuild = true;
        }
        else
        {
            priceFactor = 1f;
            canBuild = false;
        }

        var position = button.transform.position;
        // Each row moves down by spaceY times the UI scale, so 0.9 at scale 1 gives -0.9 per row.
        var stepY = -1f * spaceY * MUI_data.scale;
        // The template is switched on so that clones come out active, and switched off again after
        // the loop.
        button.SetActive(true);
        planButtons = new GameObject[plans.Length];
        for (var i = 0; i < plans.Length; i +=2)
        {
            var shipDataElement = ShipData.Get(plans[i]);
            if (!shipDataElement)
            {
                // An unknown id still takes up vertical space but adds no text line.
                position.y += stepY;
                continue;
            }

            nameText.text = RuntimeServices.op_Addition(nameText.text, RuntimeServices.op_Addition(ShipData.GetClassName(shipDataElement.type), "\n"));
            var price = (int) (shipDataElement.GetBuildPrice() * priceFactor);
            // A button needs a shipyard, enough gold and a complete plan. Otherwise the ships
            // column shows the plan's percentage instead.
            if (canBuild && Player.GetGold() >= price && plans[i + 1] >= 100)
            {
                planButtons[i] = (GameObject)Instantiate(button, position, button.transform.rotation);
                // Hands the ship id to the clone's own scripts.
                planButtons[i].SendMessage("MUI_SetParam", plans[i]);
                planButtons[i].transform.localScale *= MUI_data.scale;
                planButtons[i].transform.parent = scroller.transform;
                // An empty line keeps the ships column aligned with the other columns.
                shipsText.text = RuntimeServices.op_Addition(shipsText.text, "\n");
            }
            else
            {
                shipsText.text = RuntimeServices.op_Addition(shipsText.text, RuntimeServices.op_Addition(plans[i + 1], "%\n"));
            }

            position.y += stepY;
            // The build price, not a crew value, goes into the crew column.
            crewText.text = RuntimeServices.op_Addition(crewText.text, RuntimeServices.op_Addition(price, "\n"));
            hullText.text = RuntimeServices.op_Addition(hullText.text, RuntimeServices.op_Addition(shipDataElement.hull, "\n"));
            cannonText.text = RuntimeServices.op_Addition(cannonText.text, RuntimeServices.op_Addition(shipDataElement.GetTotalGunsCount(true, true), "\n"));
            cargoText.text = RuntimeServices.op_Addition(cargoText.text, RuntimeServices.op_Addition(shipDataElement.cargo, "\n"));
        }

        button.SetActive(false);
    }

    public virtual void OnDisable()
    {
        // Nothing to remove if OnEnable returned before creating the array.
        if (planButtons == null) return;
        foreach (var gameObject in planButtons)
        {
            // Null slots, from odd indices or unbuildable plans, are skipped.
            if (gameObject) Destroy(gameObject);
        }
    }

    public virtual void BuildShip(int id)
    {
        Debug.Log(RuntimeServices.op_Addition("Build ship ", id));
        var shipDataElement = ShipData.Get(id);
        if (!shipDataElement) return;
        var manifest = Player.GetShipyardManifestInThisBase();
        // Without a shipyard in this base, nothing is charged or built.
        if (manifest == null) return;
        var priceFactor = 1.05f - (manifest.b_level * 0.05f);
        var price = (int) (shipDataElement.GetBuildPrice() * priceFactor);
        Player.AddGold(-price);
        Player.CreateBoughtShip(id);
    }

    public virtual void Main()
    {
    }
}
