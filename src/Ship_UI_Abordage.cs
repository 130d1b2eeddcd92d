/*
 * Runs the boarding screen between the player's ship and a nearby ship or floating cargo. Update
 * polls for a boardable target, places a range circle over it and shows the board button when
 * close and slow enough; Abordage then opens the screen with both holds. Crew, cannon and cargo
 * transfers share one flow: a direction method sets from, to and cargoType and starts the
 * CargoHelper, whose callback CargoHelperEnd dispatches to the matching Move method.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Ship_UI_Abordage : MonoBehaviour {

public GameObject noSpaceWondow;
/// <summary>
/// Static so other scripts can read whether the boarding screen is open; Update clears it once the
/// screen is hidden.
/// </summary>
public static    bool abordage;
public static    bool buttonVisible;

public        Transform circle;

public        TextMesh title;

public        TextMesh name1;
public        TextMesh name2;

public        TextMesh weight1;
public        TextMesh weight2;

public        TextMesh crew1;
public        TextMesh crew2;

public        TextMesh cannon1;
public        TextMesh cannon2;

public        Transform cargo1;
public        Transform cargo2;

public       GameObject takeAllButton;

public       GameObject captureShipButton;
public       GameObject noCaptureShipButton;

public       GameObject floatingCargoButton;

public       GameObject arrowDown;
public       GameObject arrowUp;

public   GameObject mainScreen;
public   GameObject abordageScreen;

public    CargoHelper helper;

public    Renderer bkg1;
public    Renderer bkg2;

public    Material matCargo;
public    Material matShip;
public    Material matEnemy;

/// <summary>
/// The boarded ship found by Update and our own ship taken when the screen opens; both must be set
/// before any transfer or text update.
/// </summary>
private   Ship aShip;
private   Ship myShip;

private   float time;

/// <summary>
/// Pending transfer kind read by CargoHelperEnd: -1 for crew, -2 for cannons, any other value is an
/// eCargo index.
/// </summary>
private   int cargoType;

private   Manifest from;
private   Manifest to;

public virtual void Awake() {
  buttonVisible = false;
  floatingCargoButton.SetActive(false);

  abordageScreen.SetActive(false);
  cargo1.gameObject.SetActive(false);
  cargo2.gameObject.SetActive(false);

  // The first target search waits five seconds after the component wakes.
  time            = Time.time + 5.0f;
  circle.gameObject.SetActive(false);
  if (MultiplayerGame.instance) {
    // Removes only this component, so boarding is unavailable in multiplayer games.
    Destroy(this);
    }
  }

public virtual void AbordageTakeAll() {
  // Copies every cargo type from the other hold into ours, then clears
  // the other hold.
  for (int i = 0; i < (int)eCargo.num; i++) myShip.manifest.hold.Add((eCargo)i, aShip.manifest.hold.GetCount((eCargo)i));
  aShip.manifest.hold.Clear();
  aShip.manifest.hold.ResetButtons();
  myShip.manifest.hold.ResetButtons();
  takeAllButton.SetActive(false);

  UpdateText();
  }

/// <summary>
/// Capture needs our spare crew above our minimum to cover the crew the target lacks to reach its
/// own minimum. Example: 30 crew with minimum 20 gives 10 spare; a target with minimum 15 and 8
/// crew lacks 7, and 10 &gt;= 7 allows capture.
/// </summary>
public virtual bool CanCaptureShip() {
  bool res = false;

  if (ShipData.IsCargo(aShip.manifest.typeID))
    return false;
  else
  if (aShip.party == eParty.player)
    return false;
  else {
    Manifest m = myShip.manifest;
    Manifest am = aShip.manifest;
    int me = m.crew - ShipData.GetMinCrew(m.typeID);
    int enemy = ShipData.GetMinCrew(am.typeID) - am.crew;
    res = me >= enemy;
    }

  return res;
  }

  /// <summary>
  /// Rechecks the same crew balance and moves exactly the missing crew, which lets MoveCrew hand
  /// the target ship to the player.
  /// </summary>
  public virtual void AbordageCaptureShip() {
  Manifest m  = myShip.manifest;
  Manifest am = aShip.manifest;
  int me      = m.crew - ShipData.GetMinCrew(m.typeID);
  int enemy   = ShipData.GetMinCrew(am.typeID) - am.crew;

  if (me >= enemy) {
    MoveCrew(m, am, enemy);
    }

  captureShipButton.SetActive(false);
  noCaptureShipButton.SetActive(false);
  UpdateText();
  }

public virtual void Update() {
  // Searching runs only while not boarding and after the timer expires, then reschedules itself
  // half a second later.
  if ( !abordage && time < Time.time ) {
    time = Time.time + 0.5f;                                                    // boarding check interval
    if ( Player.IsInBaseOrTown() ) return;

    Ship s = ShipControl.GetShip();

    buttonVisible = false;
    floatingCargoButton.SetActive(false);
    circle.gameObject.SetActive(false);
    if (s && s.IsAlive()) {
      aShip = ShipsManager.FindShipToBoard(s, 90.0f);                           // find ship to board
      if (aShip) {
        // Range is 1.2 times the longer of the two hull lengths; with lengths 20 and 25 it is 30,
        // and the circle scale becomes 30 / 30 = 1.
        float size     = Mathf.Max( aShip.sizeV.z, s.sizeV.z ) * 1.2f;
        float distance = Vector3.Magnitude( aShip.transform.position - s.transform.position );

        circle.gameObject.SetActive(true);
        float circleScale = size / 30.0f;
        circle.position   = aShip.transform.position;
        circle.localScale = new Vector3( circleScale, 1.0f, circleScale );                  // update abordage circle

        if (distance < size && s.GetSpeed() < 3) {
          buttonVisible = true;
          floatingCargoButton.SetActive(true);
          }
        }
      }
    }

  // Runs every frame: a hidden screen clears the flag, while an open screen closes at once if
  // either ship is missing or dead.
  if ( !abordageScreen.activeSelf ) abordage = false; else
  if ( !aShip || !myShip || !aShip.IsAlive() || !myShip.IsAlive() ) EndAbordageNow();
  }

public virtual void Abordage() {
  floatingCargoButton.SetActive(false);
  buttonVisible = false;

  abordageScreen.SetActive(true);
  mainScreen.SetActive(false);

  myShip        = ShipControl.GetShip();                                        // get our ship

  myShip.Stop();

  // The strings name this component's PutCargo and GetCargo handlers, so clicks on our hold send
  // cargo out and clicks on the other hold bring it in.
  myShip.manifest.hold.Show(cargo1.transform.position, gameObject, "PutCargo", false);
  aShip.manifest.hold.Show(cargo2.transform.position, gameObject,  "GetCargo", false);

  if (ShipData.IsCargo(aShip.manifest.typeID))
    title.text = Trl.Get("tPickupCargo");
  else
  if (aShip.party == myShip.party)
    title.text = Trl.Get("tExchangeCargo");
  else
    title.text = Trl.Get("tBoarding");

  abordage = true;

  // Order matters: capture buttons follow CanCaptureShip, are then hidden for cargo and player
  // ships, and take-all overrides both when the whole floating load fits our free space.
  captureShipButton.SetActive(CanCaptureShip());
  noCaptureShipButton.SetActive(!captureShipButton.activeSelf);

  if ( ShipData.IsCargo(aShip.manifest.typeID) || aShip.party == eParty.player ) {
    noCaptureShipButton.SetActive( false );
    captureShipButton.SetActive( false );
    }

  if ( ShipData.IsCargo(aShip.manifest.typeID) && aShip.manifest.hold.GetTotalWeight() <= myShip.manifest.hold.GetFreeSpace() ) {
    takeAllButton.SetActive(true);
    noCaptureShipButton.SetActive(false);
    captureShipButton.SetActive(false);
    }
  else takeAllButton.SetActive(false);

  weight2.transform.parent.gameObject.SetActive(!ShipData.IsCargo(aShip.manifest.typeID));
  UpdateText();

  if (CanCaptureShip() && aShip.party == eParty.whiteFlag) // капиутируем пиратский корабль
  if (aShip.party == eParty.whiteFlag)
  if (Party.IsPirate(aShip.GetPartyBeforWhiteFlag()))
  if (!aShip.DidCheckedFindTreasureMapInCapturedShip()) {
    string s;
    // The flag is set before the search, so the treasure-map check happens once per ship even when
    // nothing is found.
    aShip.SetCheckedFindTreasureMapInCapturedShip();

    if (Player.FoundNextTreasureMap_FromCapturedPirateShip()) {
      s = Trl.Get("tFoundTreasureMapInPirateShip");
      Mission_UI.MessageBoxNoTranslate(s, false, null, false, false);
      }
    }
  }

/// <summary>
/// Fills the left panel from our ship and the right from the boarded one; crew and cannon labels
/// hide at zero, and the background material marks player, other or cargo.
/// </summary>
public virtual void UpdateText() {
  Manifest m = myShip.manifest;
  if (myShip.party == eParty.player) {
    name1.text = "" + Trl.Get("tYourShip") + ": " + StatusText(m);
    bkg1.material = matShip;
    }
  else {
    name1.text = Trl.Get("tOtherShip") + ": " + StatusText(m);
    bkg1.material = matEnemy;
    }
  name1.gameObject.SendMessage("TextChanged");

  weight1.text = WeightText(m);

  crew1.gameObject.SetActive(m.crew > 0);
  crew1.text = CrewText(m);

  int cc = m.ship.GetGunsTotalCount();
  cannon1.gameObject.SetActive(cc > 0);
  cannon1.text = "" + cc;


  m = aShip.manifest;
  weight2.text = WeightText(m);

  crew2.gameObject.SetActive(m.crew > 0);
  crew2.text = CrewText(m);

  cc = m.ship.GetGunsTotalCount();
  cannon2.gameObject.SetActive( cc > 0 );
  cannon2.text = ""+cc;

  if (ShipData.IsCargo(m.typeID)) {
    name2.text = Trl.Get("tCargoFloating");
    bkg2.material = matCargo;
    }
  else
  if (aShip.party == eParty.player) {
    name2.text = "" + Trl.Get("tYourShip") + ": " + StatusText(m);
    bkg2.material = matShip;
    }
  else {
    name2.text = Trl.Get("tOtherShip") + ": " + StatusText(m);
    bkg2.material = matEnemy;
    }
  name2.gameObject.SendMessage("TextChanged");
  }

/// <summary>
/// Below the minimum crew the count is shown against that minimum, otherwise against full capacity;
/// with minimum 8, five sailors read "5/8".
/// </summary>
public virtual string CrewText(Manifest m) {
  return m.crew < ShipData.GetMinCrew(m.typeID) ? ""+m.crew+"/"+ShipData.GetMinCrew(m.typeID) : ""+m.crew+"/"+ShipData.GetCrew(m);
  }

public virtual string StatusText(Manifest m) {
  return m.myName;
  }

public virtual string WeightText(Manifest m) {
  return ""+m.hold.GetTotalWeight()+"/"+m.hold.GetSize();
  }

/// <summary>
/// Direction from our ship to the other one; arrowUp always shows the opposite of arrowDown.
/// </summary>
public virtual void AbordageMoveCrew1() {
  from = myShip.manifest;
  to = aShip.manifest;

  arrowDown.SetActive(true);
  arrowUp.SetActive(!arrowDown.activeSelf);

  AbordageMoveCrew();
  }

public virtual void AbordageMoveCrew2() {
  from = aShip.manifest;
  to = myShip.manifest;

  arrowDown.SetActive(false);
  arrowUp.SetActive(!arrowDown.activeSelf);

  AbordageMoveCrew();
  }

public virtual void AbordageMoveCrew() {
  cargoType = -1;

  // The picker's limit is one less than the smaller of the available crew and the free berths on
  // the receiving ship.
  int max = Mathf.Min(from.crew, ShipData.GetCrew(to) - to.crew) - 1;
  helper.StartHelper(max, 0, Trl.Get("tCrew"), (Material)Resources.Load("cargo/crew"), gameObject);
  }

/// <summary>
/// Transfers only while the source has crew and the destination is below full crew. A non-player
/// ship reaching its minimum crew joins the player's fleet and stops; a player ship falling below
/// its minimum surrenders under a white flag and leaves the fleet.
/// </summary>
public virtual void MoveCrew( Manifest from, Manifest to, int amount ) {
  if(  from.crew > 0 && to.crew < ShipData.GetCrew(to)  ) {
    from.crew -= amount;
    to.crew += amount;

    if( to.ship.party != eParty.player && to.crew >= ShipData.GetMinCrew(to.typeID) ) {
      Player.captureExp = 20;
      TaskManager.SolveAbordage();
      to.activeShip = true;
      to.area = Player.area;
      to.ship.SetParty(eParty.player);
      to.ship.gameObject.SendMessage("SetBehaviour", eAI.stay);
      to.ship.Stop();
      Player.AddManifest(to);
      ShipControl.UpdateShips();
      }

    if( from.ship.party == eParty.player && from.crew < ShipData.GetMinCrew(from.typeID) ) {
      from.activeShip = false;
      from.ship.SetParty(eParty.whiteFlag);
      from.ship.gameObject.SendMessage("SetBehaviour", eAI.stay);
      Player.RemoveManifest(from);
      ShipControl.UpdateShips();
      }

    UpdateText();
    }
  }



public virtual void AbordageMoveCannon1() {
  from = myShip.manifest;
  to = aShip.manifest;

  arrowDown.SetActive(true);
  arrowUp.SetActive(!arrowDown.activeSelf);

  AbordageMoveCannon();
  }

public virtual void AbordageMoveCannon2() {
  from = aShip.manifest;
  to = myShip.manifest;

  arrowDown.SetActive(false);
  arrowUp.SetActive(!arrowDown.activeSelf);

  AbordageMoveCannon();
  }

public virtual void AbordageMoveCannon() {
  cargoType = -2;

  // Limited by the guns mounted on the source and the cannon room in the destination hold, again
  // minus one.
  int max = Mathf.Min( from.ship.GetGunsTotalCount(), to.hold.GetFreeSpaceFor(eCargo.cannon) ) - 1;
  helper.StartHelper( max, Cargo.GetWeight(eCargo.cannon, 1), Trl.Get("tCannon"), (Material)Resources.Load("cargo/cannon"), gameObject );
  }



/// <summary>
/// Each cannon is unmounted from the source ship and stored as cargo in the destination hold, so
/// cannons arrive as cargo rather than mounted guns.
/// </summary>
public virtual void MoveCannon( Manifest from, Manifest to, int amount ) {
  for (int i = 0; i < amount; i++ ) {
    from.ship.RemoveOneCannon();
    to.hold.Add(eCargo.cannon, 1);

    UpdateText();

    from.hold.ResetButtons();
    to.hold.ResetButtons();
    }
  }

public virtual void EndAbordage()           {
  // Closing is refused while the player has no ship in the current area.
  if (Player.GetNumberOfShipsInArea(Player.area) < 1) return;
  EndAbordageNow(); }

public virtual void EndAbordageNow()        {
  ShipControl.UpdateUI();
  floatingCargoButton.SetActive(false);
  buttonVisible = false;

    abordageScreen.SetActive(false);
    mainScreen.SetActive(true);

    myShip.manifest.hold.Hide();
    aShip.manifest.hold.Hide();

    if (ShipData.IsCargo(aShip.manifest.typeID) && aShip.manifest.hold.GetTotalWeight() < 1)     // Увозим пустой карго - чтобы не мусорить в списке кораблей и на карте ( унаследованый с релиза баг )
      aShip.Remove();
    abordage = false;
  }

public virtual void GetCargo(int i) {
  from = aShip.manifest;
  to = myShip.manifest;

  arrowDown.SetActive(false);
  arrowUp.SetActive(!arrowDown.activeSelf);

  AbordageMoveCargo(i);
  }

public virtual void PutCargo(int i) {
  from = myShip.manifest;
  to = aShip.manifest;

  arrowDown.SetActive(true);
  arrowUp.SetActive(!arrowDown.activeSelf);

  AbordageMoveCargo(i);
  }

public virtual void AbordageMoveCargo(int i){
  cargoType = i;

  // Needs room for at least one unit; otherwise the no-space window appears and no transfer
  // starts.
  if (to.hold.GetFreeSpaceFor((eCargo)cargoType) < 1) noSpaceWondow.SetActive(true);
  else {
    int max = Mathf.Min( to.hold.GetFreeSpaceFor( (eCargo)cargoType ), from.hold.GetCount( (eCargo)cargoType ) ) - 1;
    helper.StartHelper( max, Cargo.GetWeight( (eCargo)i, 1 ), Cargo.GetName( (eCargo)i ), Cargo.GetIcon( (eCargo)i ), gameObject );
    }
  }

/// <summary>
/// Removal uses Add with a negative amount on the source hold, then both holds redraw their
/// buttons.
/// </summary>
public virtual void MoveCargo( CargoHold from, CargoHold to, int amount ) {
  from.Add((eCargo)cargoType, -amount);
  to.Add((eCargo)cargoType, amount);

  from.ResetButtons();
  to.ResetButtons();
  UpdateText();
  }

/// <summary>
/// Callback from the CargoHelper with the chosen amount; it relies on from, to and cargoType set by
/// whichever direction method started the helper.
/// </summary>
public virtual void CargoHelperEnd( int amount ) {
  if (cargoType == -1) MoveCrew( from, to, amount ); else      // Move crew
  if (cargoType == -2) MoveCannon( from, to, amount );         // Move cannon
  else MoveCargo( from.hold, to.hold, amount );                // Move cargo
  }

public virtual void Main() {}
}
