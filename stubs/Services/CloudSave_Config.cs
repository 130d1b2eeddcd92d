// Stands in for the cloud-save client's server settings.
using System;

public static class CloudSave_Config
{
	static string url = string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_SERVER_URL"))
		? "http://127.0.0.1:8765/" : Environment.GetEnvironmentVariable("GAME_SERVER_URL");

	// The game's web server (GAME_SERVER_URL). Reading it starts the stand-in server there
	// (GameWebServer) when this process has not yet and nothing else listens on it.
	public static string URLtoServer
	{
		get { GameWebServer.EnsureRunning(url); return url; }
		set { url = value; }
	}

	public static string gameHashCode = "local";
}
