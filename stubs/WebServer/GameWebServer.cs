// Stands in for the game's web server that MultiplayerWWW posts to: HTTP on 127.0.0.1, accounts (by their posted mail), player names, match scores and cloud saves kept in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Web;

public class GameWebServer
{
	// Rows of a leaderboard reply, besides the asking player's own row when it is further down.
	public const int leaderboardRows = 10;

	class Account
	{
		public uint id;
		public string name = "";
		// By board: "TOTAL" or the tier number.
		public Dictionary<string, int> games = new Dictionary<string, int>();
		public Dictionary<string, int> points = new Dictionary<string, int>();
		// The cloud copies of the game's saves, by save name.
		public Dictionary<string, string> saves = new Dictionary<string, string>();
	}

	static readonly HashSet<string> tried = new HashSet<string>();
	// Each server (port) keeps its own.
	readonly Dictionary<string, Account> accounts = new Dictionary<string, Account>();

	/// <summary>
	/// Listens at url (on this machine only) unless this process already tried, or something else
	/// listens there.
	/// </summary>
	public static void EnsureRunning(string url)
	{
		Uri uri = new Uri(url);
		if (!uri.IsLoopback)
			return;
		string prefix = "http://127.0.0.1:" + uri.Port + "/";
		lock (tried)
			if (!tried.Add(prefix))
				return;
		HttpListener listener = new HttpListener();
		listener.Prefixes.Add(prefix);
		try
		{
			listener.Start();
		}
		catch (HttpListenerException)
		{
			return;
		}
		GameWebServer server = new GameWebServer();
		Task.Run(async () =>
		{
			while (true)
			{
				HttpListenerContext context = await listener.GetContextAsync();
				string body = new StreamReader(context.Request.InputStream).ReadToEnd();
				byte[] reply = Encoding.UTF8.GetBytes(server.Answer(HttpUtility.ParseQueryString(body)));
				context.Response.ContentType = "text/plain; charset=utf-8";
				context.Response.OutputStream.Write(reply, 0, reply.Length);
				context.Response.Close();
			}
		});
	}

	// The reply to one posted form. Any mail signs in: an unknown one gets a new account.
	string Answer(System.Collections.Specialized.NameValueCollection form)
	{
		lock (accounts)
		{
			string mail = form["Mail"] ?? "";
			Account me;
			if (!accounts.TryGetValue(mail, out me))
				accounts[mail] = me = new Account { id = (uint)accounts.Count + 1 };
			switch (form["Action"])
			{
			case "Login":
				return "<LOGIN_OK><ACCOUNT_ID=" + me.id + "><SID=" + Guid.NewGuid().ToString("N") + "><PLAYER_NAME=" + me.name + ">";
			case "Multi_ChangePlayerName":
				string name = form["PlayerName"] ?? "";
				if (accounts.Values.Any(a => a != me && string.Equals(a.name, name, StringComparison.OrdinalIgnoreCase)))
					return "<CHANGENAME_USED>";
				me.name = name;
				return "<CHANGENAME_OK>";
			case "Multi_AddPlayerScore":
				int add = int.Parse(form["AddPoints"]);
				foreach (string board in new[] { "TOTAL", form["Type"] })
				{
					me.games[board] = Get(me.games, board) + 1;
					me.points[board] = Get(me.points, board) + add;
				}
				return "<ADDSCORE_OK>";
			case "Multi_GetPlayerScore":
				if (Get(me.games, "TOTAL") == 0)
					return "<NO_SCORE>";
				return "<SCORE_PLAYER>" + string.Join(",", me.games.Keys.Select(b => Score(me, b))) + "</SCORE_PLAYER>";
			case "Multi_GetScoreLeaderboard":
				string type = form["Type"];
				List<Account> ranked = Ranked(type);
				List<Account> rows = ranked.Take(leaderboardRows).ToList();
				if (form["IncludePlayerScore"] == "1" && ranked.Contains(me) && !rows.Contains(me))
					rows.Add(me);
				StringBuilder sb = new StringBuilder("<LEADERBOARD=" + type + ">");
				foreach (Account a in rows)
					sb.Append("<SCORE_PLAYER>ACCOUNT_ID=" + a.id + ",NAME=" + Convert.ToBase64String(Encoding.UTF8.GetBytes(a.name))
						+ "," + Score(a, type) + "</SCORE_PLAYER>");
				return sb.ToString();
			case "CloudSave_Upload":
				me.saves[form["SaveName"] ?? ""] = form["Save"] ?? "";
				return "<UPLOAD_OK>";
			case "CloudSave_Download":
				string save;
				if (!me.saves.TryGetValue(form["SaveName"] ?? "", out save))
					return "<NO_SAVE>";
				return "<SAVE>" + save + "</SAVE>";
			case "CloudSave_Delete":
				me.saves.Remove(form["SaveName"] ?? "");
				return "<DELETE_OK>";
			case "ResetAddSkuItems":
				return "<OK>";
			default:
				return "<ERROR=UNKNOWN_ACTION>";
			}
		}
	}

	static int Get(Dictionary<string, int> d, string key)
	{
		int v;
		return d.TryGetValue(key, out v) ? v : 0;
	}

	// The accounts that played on a board, best points first (the older account first on a tie).
	List<Account> Ranked(string board)
	{
		return accounts.Values.Where(a => Get(a.games, board) > 0).OrderByDescending(a => Get(a.points, board)).ThenBy(a => a.id).ToList();
	}

	string Score(Account a, string board)
	{
		return "GAMES_" + board + "=" + Get(a.games, board) + ",POINTS_" + board + "=" + Get(a.points, board)
			+ ",POSITION_" + board + "=" + (Ranked(board).IndexOf(a) + 1);
	}
}
