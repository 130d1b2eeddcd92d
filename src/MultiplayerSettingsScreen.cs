/*
 * Lets the player change their multiplayer name and clear the banned-player list. A typed name is
 * trimmed and checked here for allowed characters, length limits and a bad-word filter. Only then
 * is one server request sent through MultiplayerWWW. Any rejection shows an info message through
 * the session and keeps the typed text in nameBeforeInfo, so the next OnEnable restores it instead
 * of the logged-in name.
 */
using UnityEngine;

public class MultiplayerSettingsScreen : MonoBehaviour {
	public MultiplayerSession session;
	public MUI_InputText playerNameInput;
	public GameObject resetBannedPlayersButton;
	
	/// <summary>
	/// Emptied once OnEnable uses it, so later enables fall back to the logged-in name.
	/// </summary>
	protected string nameBeforeInfo = "";
	protected MultiplayerWWW request;

	void OnEnable(){
		if(nameBeforeInfo.Length>0){
			playerNameInput.text = nameBeforeInfo;
			nameBeforeInfo = "";
		}else{
			playerNameInput.text = CloudSave_UserSession.logged_player_name;			
		}
		
		if(Player.netBannedPlayersIDs!=null && Player.netBannedPlayersIDs.Length>0){
			resetBannedPlayersButton.SetActive(true);
		}else{
			resetBannedPlayersButton.SetActive(false);			
		}
	}

	protected void OnDisable(){
		// Cancelling clears the request's callbacks, so a reply that arrives after the screen
		// closes never reaches this component.
		if(request){
			request.CancelRequest();
			request = null;
		}
	}
	
	public void OnBack(){
		if(CloudSave_UserSession.logged_player_name.Length==0){
			session.OnBackFromSettingsNoPlayerName();
		}else{
			session.OnBackToStartScreen();
		}
	}
	
	public void OnChangePlayerName(){
		// Ignores presses while a request is pending, so only one runs at a time.
		if(request) return;
		playerNameInput.text = playerNameInput.text.Trim();
		// An unchanged name leaves without a request. An empty name falls through to the checks
		// and fails the minimum-length test when that minimum is above zero.
		if(playerNameInput.text.Length>0 && playerNameInput.text==CloudSave_UserSession.logged_player_name){
			session.OnBackToStartScreen();
		}else{
			string invalidChars = CheckValidNameLetters(playerNameInput.text);
			if(invalidChars.Length>0){
				nameBeforeInfo = playerNameInput.text;
				session.ShowInfoPlayerNameMessage(Trl.Get ("tNetInvalidCharacterInPlayerNameMessage")+" "+invalidChars);
			}else if(playerNameInput.text.Length<MultiplayerConfig.minNameLength){
				nameBeforeInfo = playerNameInput.text;
				session.ShowInfoPlayerNameMessage(Trl.GetFormat("tNetTooShortPlayerNameMessageFormat", MultiplayerConfig.minNameLength.ToString()));
			}else if(playerNameInput.text.Length>MultiplayerConfig.maxNameLength){
				nameBeforeInfo = playerNameInput.text;
				session.ShowInfoPlayerNameMessage(Trl.GetFormat("tNetTooLongPlayerNameMessageFormat", MultiplayerConfig.maxNameLength.ToString()));
			}else if(!MultiplayerSession.FilterBadWordPlayerName(playerNameInput.text)){
				nameBeforeInfo = playerNameInput.text;
				session.ShowInfoPlayerNameMessage(Trl.Get("tNetInaapropriatePlayerNameMessage"));
			}else{
				request = MultiplayerWWW.ChangePlayerName(playerNameInput.text, new CallableAction<bool>(this.CallbackChangePlayerName), new CallableAction<MultiplayerWWWErrorCode>(this.CallbackChangePlayerNameError));
			}
		}			
	}
	
	public void CallbackChangePlayerName(bool changed){
		// Clearing the field first lets a new submission start.
		request = null;
		if(changed){
			session.OnBackToStartScreen();
		}else{
			nameBeforeInfo = playerNameInput.text;
			session.ShowInfoPlayerNameMessage(Trl.Get("tNetPlayerNameAlreadyUsed"));
		}
	}
	
	public void CallbackChangePlayerNameError(MultiplayerWWWErrorCode e){
		request = null;
		Debug.Log("CallbackGetScoreLeaderboardError: "+e);
	}
	
	/// <summary>
	/// Returns the rejected characters in input order, repeats included, or an empty string when
	/// all pass. For example, "a b!" gives " !" when neither space nor '!' is in
	/// allowedCharactersInNames.
	/// </summary>
	public string CheckValidNameLetters(string name){
		string invalidChars = "";
		for(int i=0;i<name.Length;++i){
			if(
					(name[i]>='a' && name[i]<='z') ||
				   	(name[i]>='A' && name[i]<='Z') ||
				   	(name[i]>='0' && name[i]<='9') ||
				   	(MultiplayerConfig.allowedCharactersInNames.IndexOf(name[i])>=0)
			){
				continue;
			}
			invalidChars += name[i];
		}
		return invalidChars;
	}

	public void OnResetBannedPlayers(){
		Player.ClearNetBannedPlayersIDs(true);
		resetBannedPlayersButton.SetActive(false);
	}
}
