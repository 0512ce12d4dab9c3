// Stand-in for Unity's WWW and WWWForm: a real HTTP request (GET, or POST of the form,
// url-encoded) made with HttpClient in the background. isDone, text and error read as Unity gives
// them; a coroutine that yields the request sees the answer on a later frame.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine {

	public class WWWForm {
		internal List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }

		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
	}

	public class WWW : IDisposable {
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
		volatile bool done;
		string answer = string.Empty;
		string fault;

		public string url { get; private set; }

		public WWW(string url) : this(url, (WWWForm)null) { }

		public WWW(string url, WWWForm form) {
			this.url = url;
			Task.Run(async () => {
				try {
					HttpResponseMessage response = form == null
						? await client.GetAsync(url)
						: await client.PostAsync(url, new FormUrlEncodedContent(form.fields));
					answer = await response.Content.ReadAsStringAsync();
					if (!response.IsSuccessStatusCode)
						fault = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
				catch (Exception e) {
					fault = e.Message;
				}
				done = true;
			});
		}

		public bool isDone { get { return done; } }

		public string text { get { return done ? answer : string.Empty; } }

		public string error { get { return done ? fault : null; } }

		public float progress { get { return done ? 1f : 0f; } }

		public void Dispose() { }
	}
}
