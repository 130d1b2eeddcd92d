// Stands in for the cloud-save client's signed-in account.
public static class CloudSave_UserSession
{
	public static uint logged_account_id = 0;
	public static string logged_email = string.Empty;
	public static string logged_password = string.Empty;
	public static string logged_player_name = string.Empty;
	public static string session_id = string.Empty;
	// Purchased skus waiting to be added, separated by ';'.
	public static string add_sku_items = string.Empty;

	public static bool IsLoggedIn()
	{
		return logged_account_id != 0;
	}
}
