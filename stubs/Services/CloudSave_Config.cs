// Stands in for the cloud-save client's server settings.
using System;

public static class CloudSave_Config
{
	public static string URLtoServer = string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_SERVER_URL"))
		? "http://127.0.0.1:8765/" : Environment.GetEnvironmentVariable("GAME_SERVER_URL");

	public static string gameHashCode = "local";
}
