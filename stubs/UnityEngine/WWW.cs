// Stand-in for the Unity engine API: WWW and WWWForm, doing a real HTTP request in the background.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
	}

	// GET, or POST of the form's fields (url-encoded); a coroutine that yields it resumes when it is done.
	public class WWW : IDisposable
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
		volatile bool done;
		string resultText = "";
		string resultError;

		public WWW(string url) : this(url, null) { }

		public WWW(string url, WWWForm form)
		{
			this.url = url;
			Task.Run(async () =>
			{
				try
				{
					HttpResponseMessage response = form == null
						? await client.GetAsync(url)
						: await client.PostAsync(url, new FormUrlEncodedContent(form.fields));
					resultText = await response.Content.ReadAsStringAsync();
					if (!response.IsSuccessStatusCode) resultError = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
				catch (Exception e)
				{
					resultError = e.Message;
				}
				done = true;
			});
		}

		public string url { get; private set; }
		public bool isDone { get { return done; } }
		public string text { get { return done ? resultText : ""; } }
		public string error { get { return done ? resultError : null; } }

		public void Dispose() { }
	}
}
