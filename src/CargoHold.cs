/*
 * Tracks a ship's cargo as a weight capacity plus one count per eCargo type, and derives total
 * weight, free space and sale value from those counts using Cargo's per-type weights and prices.
 * Add is where capacity is enforced: each Fill method clears the hold and then calls Add to stock
 * a ship or a floating wreck, so later lots are trimmed once space runs out. StartShop
 * reinitialises the hold as a port's stock whenever the player's area changes. Show builds a grid
 * of icon buttons under the MUI camera and stores its arguments, so the ResetButtons methods can
 * rebuild the grid and Hide can destroy it.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// A ship's hold: a capacity in weight units and a count for each eCargo type, indexed by
/// the eCargo value. The same class also stocks port shops and draws the cargo icon grid.
/// </summary>
[System.Serializable]
public class CargoHold
{
    /// <summary>
    /// Used only by the Fill methods to size cannonball stocks, at 5, 6, 7 or 8 balls of each kind
    /// per gun.
    /// </summary>
    private int shipGuns = 5;

    /// <summary>
    /// Capacity in weight units rather than item count; it is compared against GetTotalWeight.
    /// </summary>
    private ObscuredInt size;
    /// <summary>
    /// Has length eCargo.num once allocated, and each index is an eCargo value cast to int.
    /// </summary>
    private ObscuredInt[] hold;

    /// <summary>
    /// Grid column and row for each cargo slot: slots 0-6 form the top row, 7-13 the second and
    /// 14-20 the third.
    /// </summary>
    [System.NonSerialized]
    public static int[] posx = new int[] { 0, 1, 2, 3, 4, 5, 6, 0, 1, 2, 3, 4, 5, 6, 0, 1, 2, 3, 4, 5, 6 };
    [System.NonSerialized]
    public static int[] posy = new int[] { 0, 0, 0, 0, 0, 0, 0, 1, 1, 1, 1, 1, 1, 1, 2, 2, 2, 2, 2, 2, 2 };

    /// <summary>
    /// Icons from the last Show, one per slot. An entry stays null for a slot that got no button,
    /// and ResetShopButtons skips those entries.
    /// </summary>
    private GameObject[] buttons;
    /// <summary>
    /// Set by StartShop and never cleared in this class; once it is true, Show gives every slot a
    /// button, even a slot at zero.
    /// </summary>
    private bool shop = false;
    /// <summary>
    /// Root of the icon grid; destroying it removes every icon at once.
    /// </summary>
    private GameObject display;
    [System.NonSerialized]
    private static GameObject icon;
    [System.NonSerialized]
    private static GameObject MUICamera;
    /// <summary>
    /// Arguments of the last Show, kept so ResetButtons can redraw without the caller passing them
    /// again.
    /// </summary>
    private Vector3 buttonPos;
    private GameObject buttonGO;
    private string buttonFun;

    /// <summary>
    /// Static, so it is shared by every CargoHold: StartShop restocks only when Player.area differs
    /// from the area of the last StartShop on any instance.
    /// </summary>
    [System.NonSerialized]
    private static int lastArea = -1;

    /// <summary>
    /// Resets all counts to zero. Until this or LoadFromStringTable runs, hold is null and most
    /// methods treat the hold as empty.
    /// </summary>
    public virtual void Init(int isize)
    {
        size = isize;
        hold = new ObscuredInt[(int)eCargo.num];
        for (int c = 0; c < hold.Length; c++) hold[c] = 0;
    }

    /// <summary>
    /// Copies guns and size, but copies counts only when both holds are already allocated;
    /// otherwise this hold keeps its own counts.
    /// </summary>
    public virtual void CopyCargoFromMultiplayer(CargoHold cargo)
    {
        shipGuns = cargo.shipGuns;
        size = cargo.size;

        if (hold != null && cargo.hold != null)
        {
            for (int c = 0; c < hold.Length; c++) hold[c] = cargo.hold[c];
        }
    }

    public virtual void SetGuns(int g)
    {
        shipGuns = g;
    }

    /// <summary>
    /// A negative amount shrinks the capacity without removing cargo, so free space can drop below
    /// zero.
    /// </summary>
    public virtual void ExpandBy(int amount)
    {
        SetSize(GetSize() + amount);
    }

    /// <summary>
    /// Assumes hold is allocated; unlike ClearSlot, it does not check for null.
    /// </summary>
    public virtual void Clear()
    {
        for (int c = 0; c < hold.Length; c++) hold[c] = 0;
    }

    public virtual void ClearCargo(eCargo i)
    {
        hold[(int)i] = 0;
    }

    public virtual int GetSize()
    {
        return size;
    }

    public virtual void SetSize(int i)
    {
        size = i;
    }

    /// <summary>
    /// These index accessors are where the implicit ObscuredInt/int conversions take place.
    /// </summary>
    private int GetHold(int i)
    {
        return hold[i];
    }

    private void SetHold(int i, int val)
    {
        hold[i] = val;
    }

    /// <summary>
    /// The format is the size followed by the eCargo.num counts, each with a trailing comma, for example
    /// "300,10,0,...,0,". LoadFromStringTable reads the values back in the same order.
    /// </summary>
    public virtual string GetSaveString()
    {
        // The comma after the last count means that splitting the string on commas yields one
        // extra empty entry after the counts.
        string s = size + ",";
        foreach (int i in hold)
            s += i + ",";
        return s;
    }

    /// <summary>
    /// i is the index of the size entry; the counts are read from the eCargo.num entries after it.
    /// </summary>
    public virtual void LoadFromStringTable(string[] s, int i)
    {
        // The method allocates a fresh array, so it also works on a hold that was never
        // initialised. If int.Parse throws on a later entry, size is already updated and the
        // counts are only partly filled.
        size = int.Parse(s[i]);
        hold = new ObscuredInt[(int)eCargo.num];
        for (int q = 0; q < (int)eCargo.num; q++)
        {
            // Because i advances on each pass, this reads entries i+1 through i+eCargo.num of the
            // original index.
            SetHold(q, int.Parse(s[i + 1]));
            i++;
        }
    }

    public virtual void ClearSlot(int i)
    {
        if (hold == null) return;
        SetHold(i, 0);
    }

    public virtual int GetCount(eCargo type)
    {
        // Returns 0 instead of throwing while the hold is unallocated.
        return (hold != null) ? GetHold((int)type) : 0;
    }

    public virtual int GetTotalWeight()
    {
        // The sum of each count times its type's weight: for example, 10 items of weight 3 plus 2
        // of weight 5 give 40. The hold must be allocated.
        int sum = 0;
        for (int c = 0; c < (int)eCargo.num; c++) sum += hold[c] * Cargo.weight[c];
        return sum;
    }

    public virtual int GetTotalSellCargoValue()
    {
        int sum = 0;
        for (int c = 0; c < (int)eCargo.num; c++) sum += hold[c] * Cargo.SellPrice(c);
        return sum;
    }

    public virtual int GetFreeSpaceFor(eCargo type)
    {
        if (hold == null) return 0;
        // Integer division rounds down: with size 100, 94 used and a type of weight 4, (100-94)/4
        // gives 1. An overfull hold gives a negative result, which Add clamps to zero.
        return (GetSize() - GetTotalWeight()) / Cargo.weight[(int)type];
    }

    public virtual int GetFreeSpace()
    {
        if (hold == null) return 0;
        return GetSize() - GetTotalWeight();
    }

    /// <summary>
    /// Stores as many of the i items as fit and returns how many did not fit; an unallocated hold
    /// stores nothing and returns i.
    /// </summary>
    public virtual int Add(eCargo type, int i)
    {
        int r;
        if (hold == null)
        {
            r = i;
        }
        else
        {
            // For example, with 5 free places and i = 8, this stores 5 and returns 3.
            int space_left = Mathf.Max(GetFreeSpaceFor(type), 0);
            if (space_left >= i)
            {
                SetHold((int)type, GetHold((int)type) + i);
                r = 0;
            }
            else
            {
                SetHold((int)type, GetHold((int)type) + space_left);
                r = i - space_left;
            }
        }
        return r;
    }

    /// <summary>
    /// Five of each ball type per gun, then one main civil lot and one smaller random lot. Both
    /// types are random, so the two lots can be the same type, and the second lot can be cut short
    /// by Add.
    /// </summary>
    public virtual void FillMerchant()
    {
        if (hold == null) return;
        Clear();
        int n = shipGuns * 5;
        Add(eCargo.ball, n); // balls
        Add(eCargo.chainball, n);
        eCargo cargoType = Cargo.GetRandomCivilCargo();
        int count = GetSize() / Cargo.weight[(int)cargoType];
        // Integer Random.Range excludes its upper bound: size 400 and weight 4 give count 100, so
        // the amount is 25 to 49.
        Add(cargoType, UnityEngine.Random.Range(count / 4, count / 2));
        cargoType = Cargo.GetRandomCivilCargo();
        count = GetSize() / Cargo.weight[(int)cargoType];
        Add(cargoType, UnityEngine.Random.Range(1, count / 4));
    }

    /// <summary>
    /// Follows the same pattern as FillMerchant, with six balls per gun and three smaller lots,
    /// each drawn from 1 up to a quarter of the capacity in that type.
    /// </summary>
    public virtual void FillEscortedMerchant()
    {
        if (hold == null) return;
        Clear();
        int n = shipGuns * 6;
        Add(eCargo.ball, n); // balls
        Add(eCargo.chainball, n);
        eCargo cargoType = Cargo.GetRandomCivilCargo();
        int count = GetSize() / Cargo.weight[(int)cargoType];
        Add(cargoType, UnityEngine.Random.Range(count / 4, count / 2));
        cargoType = Cargo.GetRandomCivilCargo();
        count = GetSize() / Cargo.weight[(int)cargoType];
        Add(cargoType, UnityEngine.Random.Range(1, count / 4));
        cargoType = Cargo.GetRandomCivilCargo();
        count = GetSize() / Cargo.weight[(int)cargoType];
        Add(cargoType, UnityEngine.Random.Range(1, count / 4));
        cargoType = Cargo.GetRandomCivilCargo();
        count = GetSize() / Cargo.weight[(int)cargoType];
        Add(cargoType, UnityEngine.Random.Range(1, count / 4));
    }

    /// <summary>
    /// Seven balls per gun and four civil lots, each a quarter to a half of capacity. Four such
    /// lots can exceed the size, so Add can trim the later ones.
    /// </summary>
    public virtual void FillTaxShip()
    {
        if (hold == null) return;
        Clear();

        int n = shipGuns * 7;
        Add(eCargo.ball, n); // balls
        Add(eCargo.chainball, n);

        eCargo cargoType = Cargo.GetRandomCivilCargo();
        int count = GetSize() / Cargo.weight[(int)cargoType];
        Add(cargoType, UnityEngine.Random.Range(count / 4, count / 2));
        cargoType = Cargo.GetRandomCivilCargo();
        count = GetSize() / Cargo.weight[(int)cargoType];
        Add(cargoType, UnityEngine.Random.Range(count / 4, count / 2));
        cargoType = Cargo.GetRandomCivilCargo();
        count = GetSize() / Cargo.weight[(int)cargoType];
        Add(cargoType, UnityEngine.Random.Range(count / 4, count / 2));
        cargoType = Cargo.GetRandomCivilCargo();
        count = GetSize() / Cargo.weight[(int)cargoType];
        Add(cargoType, UnityEngine.Random.Range(count / 4, count / 2));
    }

    public virtual string CargoText()
    {
        // Iterates from eCargo.ball up to eCargo.num and lists each non-zero type as its enum name
        // and count followed by ", ". The text ends with that separator, and an all-zero hold
        // gives an empty string. The hold must be allocated.
        string s = string.Empty;
        for (eCargo c = eCargo.ball; c < eCargo.num; c++)
            if (GetHold((int)c) > 0)
                s += c + " " + hold[(int)c] + ", ";
        return s;
    }


    public virtual void FillMilitary()
    {
        if (hold == null) return;
        Clear();

        // Adds eight of each of the three ball types per gun, then up to a fifth of capacity in
        // both wood and sail cloth. The float Range result is truncated, so size 500 and weight 5
        // give 0 to 20.
        int n = shipGuns * 8;
        Add(eCargo.ball, n); // balls
        Add(eCargo.chainball, n);
        Add(eCargo.crewball, n);
        eCargo cargoType = eCargo.wood;
        Add(cargoType, (int)UnityEngine.Random.Range(0, GetSize() * 0.2f / Cargo.weight[(int)cargoType]));
        cargoType = eCargo.sailCloth;
        Add(cargoType, (int)UnityEngine.Random.Range(0, GetSize() * 0.2f / Cargo.weight[(int)cargoType]));
    }

    public virtual void FillFloatingCargo()
    {
        // Three random civil lots, each up to half the capacity in that type; together they can
        // exceed the size, in which case Add trims the later ones.
        if (hold == null) return;
        Clear();

        eCargo cargoType = Cargo.GetRandomCivilCargo();
        Add(cargoType, (int)UnityEngine.Random.Range(1, GetSize() * 0.5f / Cargo.weight[(int)cargoType]));
        cargoType = Cargo.GetRandomCivilCargo();
        Add(cargoType, (int)UnityEngine.Random.Range(1, GetSize() * 0.5f / Cargo.weight[(int)cargoType]));
        cargoType = Cargo.GetRandomCivilCargo();
        Add(cargoType, (int)UnityEngine.Random.Range(2, GetSize() * 0.5f / Cargo.weight[(int)cargoType]));
    }

    public virtual void StartShop()
    {
        float mod = 1;
        shop = true;
        // Stock is regenerated only when the player enters a new area, so counts that the player
        // has bought down stay as they are while the player remains in that area.
        if (Player.area != lastArea)
        {
            Location loc = Map.GetLocation(Player.area);
            // Capacity and stock scale with location size: 0.5 for small, 2 for big, 3 for capital
            // and 1 otherwise, so a big port gets size 100000.
            if (loc.size == eLocSize.small) mod = 0.5f;
            if (loc.size == eLocSize.big) mod = 2;
            if (loc.size == eLocSize.capital) mod = 3;
            Init((int)(50000 * mod));
            for (int c = 0; c < (int)eCargo.num; c++)
            {
                // Expensive types and the event's expensive type start at zero, and cheap types
                // get double stock. The day term varies from 0 to 6 per type and day: on day 10,
                // cheap slot 2 adds (10+4)%7 = 0 and a normal slot 2 adds (10+6)%7 = 2.
                if (Cargo.IsExpensive(c)) SetHold(c, 0);
                else if ((int)Cargo.GetEventExpensiveCargo() == c) SetHold(c, 0);
                else if (Cargo.IsCheap(c))
                    SetHold(c, (int)((Cargo.shopCount[c] + (Player.day + c * 2) % 7) * mod * 2));
                else
                    SetHold(c, (int)((Cargo.shopCount[c] + (Player.day + c * 3) % 7) * mod));
            }
        }
        // Recorded even when no restock happened.
        lastArea = Player.area;
    }

    public virtual void Show(Vector3 v, GameObject callGO, string callFun, bool inShop)
    {
        buttonPos = v;
        buttonGO = callGO;
        buttonFun = callFun;
        if (display) Hide();
        if (!icon) icon = (GameObject)Resources.Load("cargo/cargo_icon");
        if (!MUICamera) MUICamera = GameObject.Find("MUI Camera");
        if (!MUICamera) MUICamera = GameObject.Find("MUI_Camera");
        display = new GameObject();
        // The grid root sits one unit in front of the MUI camera and is parented to it, so it
        // follows the camera.
        display.transform.position = MUICamera.transform.position + MUICamera.transform.forward;
        display.transform.parent = MUICamera.transform;
        buttons = new GameObject[hold.Length];
        for (int c = 0; c < hold.Length; c++)
        {
            float y = posy[c] * 1.7f * MUI_data.scale;
            float x = posx[c] * 1.5f * MUI_data.scale;
            GameObject go = (GameObject)UnityEngine.Object.Instantiate(icon, new Vector3(x, -y, 0) + v, Quaternion.identity);
            go.transform.localScale = go.transform.localScale * MUI_data.scale;
            go.transform.parent = display.transform;
            Transform t = go.transform.Find("Text");
            Transform p = go.transform.Find("Price");
            t.GetComponent<TextMesh>().text = "";
            // Only slots with stock, or every slot in a shop, get a material, a count and a MUI
            // callback that invokes callFun on callGO with the slot index. The other slots stay
            // blank and have no button.
            if (GetHold(c) > 0 || shop)
            {
                go.GetComponent<Renderer>().material = Cargo.GetIcon((eCargo)c);
                buttons[c] = go;
                go.SendMessage("MUI_SetGameObject", callGO);
                go.SendMessage("MUI_SetFunction", callFun);
                go.SendMessage("MUI_SetParam", c);
                // The price label uses Cargo.SellPrice and shows only when inShop. It is green for
                // cheap types, orange for expensive or event-expensive types and white otherwise.
                int cost = Cargo.SellPrice(c);
                t.GetComponent<TextMesh>().text = "" + hold[c];
                p.gameObject.SetActive(inShop);
                if (inShop) p.GetComponent<TextMesh>().text = "" + cost;
                p.gameObject.SetActive(inShop);
                if (Cargo.IsCheap(c)) p.GetComponent<TextMesh>().color = new Color(0, 1, 0, 1);
                else if (Cargo.IsExpensive(c) || (int)Cargo.GetEventExpensiveCargo() == c) p.GetComponent<TextMesh>().color = new Color(1, 0.45098f, 0.239216f, 1);
                else p.GetComponent<TextMesh>().color = new Color(1, 1, 1, 1);
            }
            else
                p.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Columns for l items: below 19 items the grid uses two rows (columns = l/2 rounded up), and
    /// from 19 items on it uses three (l/3 rounded up). For example, 7 items give 4 columns and 21
    /// give 7.
    /// </summary>
    public virtual int GetColumnCount(int l)
    {
        int r;
        if (l < 19)
        {
            int m = l / 2;
            r = 2 * m >= l ? m : m + 1;
        }
        else
        {
            int q = l / 3;
            r = 3 * q >= l ? q : q + 1;
        }
        return r;
    }

    public virtual float GetX(int i, int l)
    {
        // Column offsets are centred on zero: 7 items give 4 columns at -1.5, -0.5, 0.5 and 1.5,
        // while 5 items give 3 columns at -1, 0 and 1.
        l = GetColumnCount(l);
        if (l % 2 <= 0)
            return -l / 2 + i % l + 0.5f;
        else
            return -l / 2 + i % l;
    }

    public virtual float GetY(int i, int l)
    {
        // The row is found by integer division: with 7 items (4 columns), item 5 falls on row 1.
        return i / GetColumnCount(l);
    }

    public virtual void Hide()
    {
        // Does nothing when no grid exists. The buttons array keeps its references, which Unity's
        // object checks treat as false once the icons are destroyed.
        if (display)
        {
            GameObject.Destroy(display);
            display = null;
        }
    }

    public virtual void ResetButtons()
    {
        // Redraws with prices hidden, using the target and function from the last Show.
        Hide();
        Show(buttonPos, buttonGO, buttonFun, false);
    }

    public virtual void ResetButtons(bool inShop)
    {
        Hide();
        Show(buttonPos, buttonGO, buttonFun, inShop);
    }

    // try to reset shop buttons - items might be sold out
    public virtual void ResetShopButtons()
    {
        // Updates the existing icons in place instead of rebuilding them, so only slots that got a
        // button in the last Show are touched. Counts are re-read, and prices use Cargo.BuyPrice
        // and are always shown.
        if (!display) return;
        for (int c = 0; c < hold.Length; c++)
        {
            GameObject go = buttons[c];
            if (go)
            {
                go.GetComponent<Renderer>().material = Cargo.GetIcon((eCargo)c);
                Transform t = go.transform.Find("Text");
                Transform p = go.transform.Find("Price");
                int cost = Cargo.BuyPrice((eCargo)c);

                t.gameObject.GetComponent<TextMesh>().text = "" + GetCount((eCargo)c);
                p.GetComponent<TextMesh>().text = "" + cost;
                p.gameObject.SetActive(true);
                if (Cargo.IsCheap(c)) p.GetComponent<TextMesh>().color = new Color(0, 1, 0, 1);
                else if (Cargo.IsExpensive(c) || (int)Cargo.GetEventExpensiveCargo() == c) p.GetComponent<TextMesh>().color = new Color(1, 0.45098f, 0.239216f, 1);
                else p.GetComponent<TextMesh>().color = new Color(1, 1, 1, 1);
            }
        }
    }

    public virtual void OnDestroy()
    {
        // CargoHold is not a MonoBehaviour, so this runs only when an owner calls it.
        Hide();
    }
}
