using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

// Plays the game as the player does (stubs/Player's scene table and commands), each test from a new install.
public static class Play
{
	/// <summary>
	/// Every settable static field of the game's assembly, with its value at first load.
	/// </summary>
	static readonly Dictionary<FieldInfo, object> statics = new Dictionary<FieldInfo, object>();
	static StringWriter errors;

	static Play()
	{
		// the game's static state as a fresh start has it, put back before each new game
		foreach (Type t in typeof(MainThread).Assembly.GetTypes())
			foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
				if (!f.IsLiteral && !f.IsInitOnly && !t.ContainsGenericParameters) statics[f] = f.GetValue(null);
	}

	// A new game, started and run until the room shows; saved data (PlayerPrefs) are kept when asked, and the
	// game's server when one is given.
	public static void NewGame(bool keepSave = false, Func<string, Dictionary<string, string>, string> server = null)
	{
		Engine.Clear();
		foreach (KeyValuePair<FieldInfo, object> s in statics) {
			s.Key.SetValue(null, s.Value);
			// The snapshot holds the same list object the game keeps using, so restoring the
			// reference alone would keep the last test's items; arrays are fixed-size and left as
			// they are.
			if (s.Value is IList l && !(s.Value is Array)) l.Clear();
		}
		// The file is named per process, so test processes never share saved data.
		string prefs = Path.Combine(Path.GetTempPath(), "game-tests-prefs-" + Environment.ProcessId + ".json");
		if (!keepSave) File.Delete(prefs);
		Environment.SetEnvironmentVariable("PLAYERPREFS_PATH", prefs);
		PlayerPrefs.Reload();
		errors = new StringWriter();
		// Errors the game prints are caught, so Do can fail on them.
		Console.SetError(errors);
		Player.Host.Start();
		if (server != null) WWW.handler = server;
		Do("wait 5");
	}

	// Runs one player command; fails the test on an exception, the command's or one the game printed.
	public static string Do(string command)
	{
		string r = Player.Host.Command(command);
		// A command may return null.
		Assert.DoesNotContain("Exception", r ?? "");
		Assert.Equal("", errors.ToString());
		return r;
	}

	public static string Show() { return Do("show"); }

	// From now on the server answers `reply` to the named endpoints and as before to the rest; the action returned
	// puts its own answers back.
	public static Action Answer(string reply, params string[] endpoints)
	{
		var server = WWW.handler;
		// Endpoints are matched on the URL's ending; every other request goes to the handler that
		// was current before.
		WWW.handler = (url, form) => Array.Exists(endpoints, e => url.EndsWith(e)) ? reply : server(url, form);
		// When answers are stacked, undo them in reverse order.
		return () => WWW.handler = server;
	}

	public static MainThread Main { get { return MainThread.GetInstance(); } }
}
