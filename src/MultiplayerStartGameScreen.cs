/*
 * Builds the MultiplayerGameConfig that the session starts a game with and keeps the on-screen
 * labels matching it. The config is created once from saved PlayerPrefs choices, a random map,
 * hour and storm, and the player's ships available for multiplayer. Later enables refresh only a
 * few fields. Scroll, switch and ship-selection handlers change the config, then call
 * UpdateItemsFromGameConfig to redraw. OnStartGame writes the choices back to PlayerPrefs before
 * handing the config to the session.
 */
using UnityEngine;

public class MultiplayerStartGameScreen : MonoBehaviour {
	public MultiplayerSession session;
	public GameObject selectedShipButton;
	public TextMesh selectedShipName;
	public GameObject playersCntPrev;
	public GameObject playersCntNext;
	public TextMesh playersCntValue;
	public GameObject gameTypePrev;
	public GameObject gameTypeNext;
	public TextMesh gameTypeValue;
	public CloudSave_Checkbox lanOnlyCheckbox;
	public TextMesh startButtonText;
	
	/// <summary>
	/// Null until the first InitGameConfig. In Unity that call comes from OnEnable before Start, so
	/// the call from Start takes the refresh branch.
	/// </summary>
	protected MultiplayerGameConfig gameConfig;
	protected string shipName = "";
	
	void Start(){
		InitGameConfig();
	}
	
	void OnEnable(){
		InitGameConfig();
		UpdateItemsFromGameConfig();
		if(session.IsCurrQuickStartGameMode()){
			startButtonText.text = Trl.Get("tNetStartGame");
			lanOnlyCheckbox.gameObject.SetActive(true);
		}else{
			startButtonText.text = Trl.Get("tNetCreateSession");
			lanOnlyCheckbox.gameObject.SetActive(false);
			lanOnlyCheckbox.isChecked = false;
		}
	}
	
	protected void Update(){
	}
	
	/// <summary>
	/// Integer Random.Range excludes its upper bound. Half the time the hour is 8..19, otherwise
	/// 0..23, so daytime hours come up more often. Storm is on with a one-in-four chance.
	/// </summary>
	protected void InitGameConfigHour(){
		if(Random.Range(0,2)>0){
			gameConfig.hour = Random.Range(8,20);
		}else{
			gameConfig.hour = Random.Range(0,24);
		}
		gameConfig.allowStorm = (Random.Range(0,4)==0);
	}
	
	/// <summary>
	/// After the first run only the player name, hour, storm and the local-network flag are
	/// refreshed; other choices persist while the component lives.
	/// </summary>
	protected void InitGameConfig(){
		int i;
		if(gameConfig!=null){
			gameConfig.localPlayerName = CloudSave_UserSession.logged_player_name;
			if(!session.IsCurrQuickStartGameMode()) gameConfig.onlyLANSession = false;
			InitGameConfigHour();
		}else{
			gameConfig = new MultiplayerGameConfig();
			gameConfig.localPlayerName = CloudSave_UserSession.logged_player_name;
			// A non-negative test map overrides the random pick. The random pick uses maxMap+1 so
			// that maxMap itself can be chosen.
			if(MultiplayerConfig.useTestMap>=0){
				gameConfig.map = MultiplayerConfig.useTestMap;
			}else{
				gameConfig.map = Random.Range(MultiplayerConfig.minMap,MultiplayerConfig.maxMap+1);
			}
			InitGameConfigHour();
			if(PlayerPrefs.HasKey("NetConfig_PlayersCount")){
				gameConfig.playersCount = PlayerPrefs.GetInt("NetConfig_PlayersCount");
				// A saved count is kept only if it is still listed in
				// MultiplayerConfig.playersCount. When nothing matches, the loop leaves i equal to
				// the array length, and that selects the default.
				for(i=0;i<MultiplayerConfig.playersCount.Length;++i) if(gameConfig.playersCount==MultiplayerConfig.playersCount[i]) break;
				if(i>=MultiplayerConfig.playersCount.Length) gameConfig.playersCount = MultiplayerConfig.defaultPlayersCount;
			}else{
				gameConfig.playersCount = MultiplayerConfig.defaultPlayersCount;
			}	
			if(PlayerPrefs.HasKey("NetConfig_GameType")){
				gameConfig.gameType = (eMultiGameType)PlayerPrefs.GetInt("NetConfig_GameType");
				for(i=0;i<MultiplayerConfig.gameTypes.Length;++i) if(gameConfig.gameType==MultiplayerConfig.gameTypes[i]) break;
				if(i>=MultiplayerConfig.gameTypes.Length) gameConfig.gameType = MultiplayerConfig.defaultGameType;
			}else{
				gameConfig.gameType = MultiplayerConfig.defaultGameType;
			}

			// The local-network flag is read from prefs only in quick-start mode; other modes
			// force it off.
			if(session.IsCurrQuickStartGameMode() && PlayerPrefs.HasKey("NetConfig_OnlyLANSession")){
				gameConfig.onlyLANSession = (PlayerPrefs.GetInt("NetConfig_OnlyLANSession")==0)?false:true;
			}else{
				gameConfig.onlyLANSession = false;
			}

			// Overwrites the name set above, using a translated default when no player name is
			// stored.
			if(CloudSave_UserSession.logged_player_name.Length>0){
				gameConfig.localPlayerName = CloudSave_UserSession.logged_player_name;
			}else{
				gameConfig.localPlayerName = Trl.Get("tNetDefaultPlayerName");
			}
			gameConfig.localPlayerShip = new MultiplayerShipInfo();
			Manifest[] manifests = Player.GetShipsManifestsAvailableForMultiplayer();
			int selectedShip = -1;
			int manifestIdx = -1;
			// Picks the saved ship uid if it is still among the available manifests, else the
			// first manifest flagged activeShip, else the first manifest. With no manifests, a uid
			// of -1 marks that no ship is chosen.
			if(PlayerPrefs.HasKey("NetConfig_SelectedShip")){
				selectedShip = PlayerPrefs.GetInt("NetConfig_SelectedShip");
				for(i=0;i<manifests.Length;++i) if(manifests[i].uid==selectedShip){
					manifestIdx = i;
					break;
				}
			}
			if(manifestIdx<0){
				for(i=0;i<manifests.Length;++i){
					// Keeps the first index as a fallback in case no manifest is active.
					if(manifestIdx<0) manifestIdx = i;
					if(manifests[i].activeShip){
						manifestIdx = i;
						break;
					}
				}
			}
			if(manifestIdx>=0){
				Manifest m = manifests[manifestIdx];
				gameConfig.localPlayerShip.type = ShipData.Get(m.typeID).type;
				gameConfig.localPlayerShip.localIndex = manifestIdx;
				gameConfig.localPlayerShip.uid = m.uid;
				gameConfig.localPlayerShip.save = m.GetSaveString();
				
				shipName = m.myName;
			}else{
				gameConfig.localPlayerShip.uid = -1;
				shipName = "";
			}
			
		}
	}
	
	protected void StoreSelectedShip(){
		if(gameConfig==null) return;
		PlayerPrefs.SetInt("NetConfig_PlayersCount",gameConfig.playersCount);
		PlayerPrefs.SetInt("NetConfig_GameType",((int)gameConfig.gameType));
		PlayerPrefs.SetInt("NetConfig_OnlyLANSession",(gameConfig.onlyLANSession)?1:0);
		// Only a positive uid is saved, so the -1 no-ship marker never overwrites a stored ship.
		if(gameConfig.localPlayerShip!=null && gameConfig.localPlayerShip.uid>0){
			PlayerPrefs.SetInt("NetConfig_SelectedShip",gameConfig.localPlayerShip.uid);
		}
	}
	
	protected void UpdateItemsFromGameConfig(){
		if(gameConfig.localPlayerShip.uid<0){
			selectedShipName.text = "";
		}else{
			selectedShipName.text = shipName+" - "+Trl.Get("tShipType_"+System.Enum.GetName(typeof(eShipType),gameConfig.localPlayerShip.type));
		}
		if(this.gameObject.activeSelf) selectedShipName.gameObject.SendMessage("TextChanged");
		// PvE shows the player count and the AI ship count derived from it. Other types split
		// playersCount into two equal sides by integer division: 6 shows 3 and 3, and 5 would show
		// 2 and 2.
		if(gameConfig.gameType==eMultiGameType.eMultiGameTypePvE){
			playersCntValue.text = Trl.GetFormat("tNetPlayerCountFormat", gameConfig.playersCount.ToString(), PlayerMulti.GetAIShipsCountForPlayersCount(gameConfig.playersCount).ToString());
		}else{
			playersCntValue.text = Trl.GetFormat("tNetPlayerCountFormat", (gameConfig.playersCount/2).ToString(), (gameConfig.playersCount/2).ToString());
		}
		gameTypeValue.text = Trl.Get("tNetGameType_"+System.Enum.GetName(typeof(eMultiGameType),gameConfig.gameType));
		if(session.IsCurrQuickStartGameMode()) lanOnlyCheckbox.isChecked = gameConfig.onlyLANSession; else lanOnlyCheckbox.isChecked = false;
	}

	public void OnSelectShip(){
		session.OnSelectShip();
	}
	
	public void OnSelectCargoShop(){
		session.OnSelectCargoShop();
	}
	
	/// <summary>
	/// Matches on type and local index, not on uid.
	/// </summary>
	public bool IsShipSelected(eShipType type, int localIndex){
		return (type==gameConfig.localPlayerShip.type && localIndex==gameConfig.localPlayerShip.localIndex);
	}
	
	public void SetSelectedShip(bool selected, Manifest m, int idx){
		// Deselect events are ignored, so the current ship stays chosen until another one is
		// selected.
		if(!selected) return;
		gameConfig.localPlayerShip.type = ShipData.Get(m.typeID).type;
		gameConfig.localPlayerShip.localIndex = idx;
		gameConfig.localPlayerShip.uid = m.uid;
		gameConfig.localPlayerShip.save = m.GetSaveString();
		
		shipName = m.myName;
		UpdateItemsFromGameConfig();
	}
	
	public Manifest GetSelectedShipManifestForShop(){
		// A uid of 0 returns null without searching the player's manifests.
		if(gameConfig.localPlayerShip.uid==0) return null;
		return Player.FindManifestByUID(gameConfig.localPlayerShip.uid);
	}
	
	public void OnScrollPlayersCount(int dir){
		int i;
		// Finds the current index, steps by dir and wraps at both ends. With three counts, dir -1
		// from index 0 goes to 2. An unknown current value leaves i at the length, so +1 wraps to
		// 0 and -1 gives the last entry.
		for(i=0;i<MultiplayerConfig.playersCount.Length;++i) if(gameConfig.playersCount==MultiplayerConfig.playersCount[i]) break;
		i+=dir;
		if(i<0) i = MultiplayerConfig.playersCount.Length-1;
		if(i>=MultiplayerConfig.playersCount.Length) i=0;
		gameConfig.playersCount = MultiplayerConfig.playersCount[i];
		UpdateItemsFromGameConfig();
	}
	
	public void OnScrollGameType(int dir){
		int i;
		// Same wrap-around stepping as for the player count, over gameTypes.
		for(i=0;i<MultiplayerConfig.gameTypes.Length;++i) if(gameConfig.gameType==MultiplayerConfig.gameTypes[i]) break;
		i+=dir;
		if(i<0) i = MultiplayerConfig.gameTypes.Length-1;
		if(i>=MultiplayerConfig.gameTypes.Length) i=0;
		gameConfig.gameType = MultiplayerConfig.gameTypes[i];
		UpdateItemsFromGameConfig();
	}

	public void OnSwitchLanOnlyGame(bool on){
		gameConfig.onlyLANSession = on;
		UpdateItemsFromGameConfig();
	}

	public void OnStartGame(){
		// Saving first means a config built fresh later starts from these choices.
		StoreSelectedShip();
		session.StartGame(gameConfig);
	}
	
	public void OnBack(){
		session.OnBackFromStartGameScreen();
	}
}
