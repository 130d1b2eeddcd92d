using UnityEngine;
using System.Collections;

public class Ship_UI_Shop : MonoBehaviour {
	public GameObject noSpaceWondow;
	public GameObject noShopText;
	public GameObject[] nextButton;
	public TextMesh shipName;
	public Transform cargo1;
	public Transform cargo2;
	public Renderer ramka;
	public Material matShip;
	public Material matWarehouse;
	
	public GameObject helper;
	public TextMesh sliderText, sliderWeightText, goldText, weightText, description;
	public GameObject[] button;
	private int moveAmount = 1;
	private eCargo cargoType = eCargo.ball;
	private bool moveDown = true;
	
	private int transactionValue;

	bool manage;
	Manifest manifest;
	/// <summary>
	/// Static, so the shop's manifest is created once and kept across every opening of this screen.
	/// </summary>
	static Manifest m2;
	
	public GameObject[] cargoButton;
	bool madeTransaction;

	/// <summary>
	/// Manifest switching is offered only in single player, and only when more than one manifest
	/// can use the shop.
	/// </summary>
	public void OnEnable () {
		bool b;
		if (MultiplayerSession.instance || MultiplayerGame.instance)
			b = false;
		else
			b = (Player.GetNumberOfManifestsForShop () > 1);
		for (int i = 0; i < nextButton.Length; i++)		
			nextButton[i].SetActive(b);
		
		
		
		helper.SetActive(false);
		cargo1.gameObject.SetActive(false);
		cargo2.gameObject.SetActive(false);
		
		StartCoroutine(ShopStart());
		madeTransaction = false;
	}
	
	public void OnDisable () {
		// The multiplayer callback runs only after a buy or sell. Reputation is granted only
		// outside multiplayer, from the town total gathered since opening.
		if (madeTransaction)
			if (MultiplayerSession.instance || MultiplayerGame.instance)
				Player.AfterTransationInMultiplayerShop();
			
		if (!MultiplayerSession.instance && !MultiplayerGame.instance)
			Player.AddReputationFromShopTransaction(transactionValue);
		
		transactionValue = 0;
		
		CameraMovement.moveEnabled = true;
		if (manifest != null) manifest.hold.Hide();
		if (m2 != null) m2.hold.Hide();
	}
	
	public IEnumerator ShopStart() {
		yield return null;
		transactionValue = 0;
		
		{
			bool b;
			if (MultiplayerSession.instance || MultiplayerGame.instance)
				b = false;
			else
				b = (Player.GetNumberOfManifestsInThisArea () > 1);
			for (int i = 0; i < cargoButton.Length; i++)		
				cargoButton[i].SetActive(b);
		}
		 
		if (MultiplayerSession.instance)
			manifest = MultiplayerSession.instance.GetSelectedShipManifestForShop();
		else if (MultiplayerGame.instance)
			manifest = MultiplayerGame.instance.GetSelectedShipManifestForShop();
		else if (ShipControl.GetShip() != null)
			manifest = ShipControl.GetShip().manifest;
		else
			manifest = Player.GetNextManifestInThisBase(null, null);
		
		// With no manifest the screen stays empty and the slider refresh never starts.
		if (manifest == null) { shipName.text = string.Empty; yield break; }
		ShowManifestName();
		
		bool isShop = (Player.IsInTown(false) || (Player.IsInBase(false) && Player.IsShopInThisBase()));
		noShopText.SetActive(!isShop);
		if (isShop) {
			if (m2 == null) {
				m2 = new Manifest();
				m2.Init(eManifest.building, (int)eBuilding.Warehouse);
			}
			
			m2.hold.StartShop();
			m2.hold.Show(cargo2.position, gameObject, "BuyCargo", true);
			m2.hold.ResetShopButtons();
		}
		
		manifest.hold.Show(cargo1.position, gameObject, "SellCargo", true);
		
		StartCoroutine (SliderTextCo());
	}
	
	public void NextManifest() {
		if (MultiplayerSession.instance || MultiplayerGame.instance) return;
		manifest.hold.Hide();
		manifest = Player.GetNextManifestInThisBase(manifest, null);
		manifest.hold.Show(cargo1.position, gameObject, "SellCargo", true);
		if (manifest.ship != null)
			ShipControl.SelectShip(manifest.ship);
		ShowManifestName();
	}
	
	public void PrevManifest() {
		if (MultiplayerSession.instance || MultiplayerGame.instance) return;
		manifest.hold.Hide();
		manifest = Player.GetPrevManifestInThisBase(manifest, null);
		manifest.hold.Show(cargo1.position, gameObject, "SellCargo", true);
		if (manifest.ship != null)
			ShipControl.SelectShip(manifest.ship);
		ShowManifestName();
	}
	
	public void ShowManifestName() {
		shipName.text = string.Empty;
		if (manifest.IsShip()) ramka.material = matShip;
		else ramka.material = matWarehouse;
		shipName.text += (manifest.myName);
		shipName.gameObject.SendMessage("TextChanged");
		weightText.text = string.Empty + manifest.hold.GetTotalWeight() + "/" + manifest.hold.GetSize();
	}
	
	public void BuyCargo(int type) {
		if (manifest == null || m2 == null) return;
		StartHelper((eCargo)type, false);
	}
	
	public void SellCargo(int type) {
		if (manifest == null || m2 == null) return;
		StartHelper((eCargo)type, true);
	}
	
	private int maxCargoAmount = 1;
	
	public void StartHelper(eCargo type, bool sell) {
		// The static shop manifest outlives the town it was stocked in: no trade where there is no shop.
		if (m2 == null || noShopText.activeSelf) return;
		// True means selling: cargo moves from manifest to the shop manifest m2.
		moveDown = sell;
		 
		cargoType = type;
		
		Manifest source, destination;
		if (moveDown) {
			source = manifest;
			destination = m2;
		} else {
			source = m2;
			destination = manifest;
		}
		
		// If there is no room for even one unit, the no-space window opens instead of the slider.
		if (destination.hold.GetFreeSpaceFor(cargoType) < 1) {
			noSpaceWondow.SetActive (true);
		} else {
			if (sell)
				maxCargoAmount = source.hold.GetCount(cargoType);
			else {
				// Integer division rounds the affordable count down, e.g. 250 gold at price 60
				// allows 4.
				maxCargoAmount = Mathf.Min(destination.hold.GetFreeSpaceFor(cargoType), Player.GetGold() / Cargo.BuyPrice(cargoType));
				maxCargoAmount = Mathf.Min(maxCargoAmount, source.hold.GetCount(cargoType));
			}
			
			
			// With nothing to move, the slider stays closed.
			if (maxCargoAmount < 1) return;
			// Stored one lower because Print adds 1 back, so the slider spans 1 to the full count.
			maxCargoAmount--;
			
			button[0].SetActive(moveDown);
			button[1].SetActive(!moveDown);
			button[2].renderer.material = Cargo.GetIcon(type);
			
			Print();

			helper.SetActive(true);
			CameraMovement.moveEnabled = false;
			
			description.text = Cargo.GetDescription(cargoType);
			description.gameObject.SendMessage("TextChanged");
		}
	}

	/// <summary>
	/// Polls the slider every 0.3 seconds so the quantity, price and weight follow it.
	/// </summary>
	public IEnumerator SliderTextCo(){
		while (true) {
			Print();
			yield return new WaitForSeconds(0.3f);
		}
	}

	public void Print(){
		// Example: maxCargoAmount 9 with slider 0.5 gives 1 + 4 = 5; slider 1 gives 10.
		moveAmount = 1 + (int)(MUI_data.GetFloat(eSlider.quantity) * maxCargoAmount);
		sliderText.text = Cargo.GetName(cargoType) + "    " + moveAmount + "x ";
		if (!moveDown) goldText.text = string.Empty + moveAmount*Cargo.BuyPrice(cargoType);
		else goldText.text = string.Empty + moveAmount*Cargo.SellPrice((int)cargoType);
		sliderWeightText.text = string.Empty + Cargo.GetWeight (cargoType, moveAmount);
	}
	
	public void ProceedBuy() {
		
		// The dialog closes before the gold check, so an unaffordable buy still closes it without
		// changing anything.
		helper.SetActive(false);
		CameraMovement.moveEnabled = true;
		int g = Cargo.BuyPrice(cargoType)*moveAmount;
		if (Player.GetGold() < g) return;
		Player.AddGold(-g);
		// Only town trades count toward reputation; base trades add nothing.
		if (Player.IsInTown(false)) transactionValue += g;
		
		Player.RaiseChangesCounter();
		
		manifest.hold.Add(cargoType, moveAmount);
		manifest.hold.ResetButtons(true);
		m2.hold.Add(cargoType, -moveAmount);
		m2.hold.ResetShopButtons();
		
		ShowManifestName();
		
		madeTransaction = true;
	}
	
	public void ProceedSell() {
		
		if (Player.task == 16) TaskManager.SolveTownsTask();
		
		helper.SetActive(false);
		CameraMovement.moveEnabled = true;
		
		int g = Cargo.SellPrice((int)cargoType)*moveAmount;
		if (Player.IsInTown(false)) transactionValue += g;
		
		manifest.hold.Add(cargoType, -moveAmount);
		
		Player.AddGold(g);
		
		manifest.hold.ResetButtons(true);
		
		m2.hold.Add(cargoType, moveAmount);
		m2.hold.ResetShopButtons();
		
		ShowManifestName();
		
		
		Player.RaiseChangesCounter();
		
		madeTransaction = true;
	}

	public void Main () {
		
	}
}
