// Stand-in for UnityEngine.WWW and WWWForm: no network; each request goes to the in-process WWW.handler.
using System;
using System.Collections.Generic;
using System.Net;

namespace UnityEngine
{
	public class WWWForm
	{
		internal readonly Dictionary<string, string> fields = new Dictionary<string, string>();
		public void AddField(string fieldName, string value) { fields[fieldName] = value; }
	}

	public class WWW
	{
		// Host hook: (url, form fields) -> answer text; null (or a throw) means the request failed.
		public static Func<string, Dictionary<string, string>, string> handler;

		public string text { get; private set; }
		public string error { get; private set; }

		public WWW(string url) : this(url, new WWWForm()) { } // a GET: the fields are in the URL's query

		public WWW(string url, WWWForm form)
		{
			string answer = null;
			// The real WWW loads asynchronously; this one has finished once constructed.
			try { if (handler != null) answer = handler(url, form.fields); } catch (Exception e) { Engine.Report(e); }
			if (answer == null) error = "Cannot connect to destination host";
			text = answer ?? "";
		}

		public static string EscapeURL(string s) { return WebUtility.UrlEncode(s); }
	}
}
