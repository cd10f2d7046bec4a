// Stands in for the Unity player's start and for the player's hands: it loads the first scene, runs frames and
// carries out typed commands (a tap on a button is a call of the method the editor wired to it).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Player
{
	public static class Host
	{
		public const float SETTLE = 2f;

		public const string HELP = @"Commands, one a line:
  show                          the texts on screen, each as path: text
  do Type[#n] Method [args]     call a public method of the n-th component of that type (n from 0; counted
                                among components on active objects, or among all if none is active), as
                                the button wired to it does; then 2 s of game time pass
  set Type[#n] field text       type text into that component's InputField field
  wait seconds                  let the game run that long
  pause seconds                 send the app to the background for that many real seconds, then bring it back
                                (OnApplicationPause true, then false); then 2 s of game time pass
  help                          this text
  quit                          end (so does the end of input)
Lines starting with # are skipped.";

		// serverFile: where the game's server keeps its state between starts; null keeps it in memory only
		public static void Start(string serverFile = null)
		{
			Engine.Clear();
			SceneTable.Register();
			WWW.handler = new GameServer.Server(serverFile).Handle;
			SceneManager.LoadScene("LoadingScene");
			Engine.Frame();
			Engine.Frame();
		}

		// Runs one command line and returns what it shows; null for quit.
		public static string Command(string line)
		{
			string[] w = line.Trim().Split((char[])null, 4, StringSplitOptions.RemoveEmptyEntries);
			if (w.Length == 0 || w[0].StartsWith("#")) return "";
			try
			{
				switch (w[0])
				{
					case "quit": return null;
					case "help": return HELP;
					case "show": return Show();
					case "wait":
						Engine.Run(float.Parse(w[1], CultureInfo.InvariantCulture));
						return "";
					case "pause":
						Engine.Pause(true);
						Thread.Sleep(TimeSpan.FromSeconds(double.Parse(w[1], CultureInfo.InvariantCulture)));
						Engine.Pause(false);
						Engine.Run(SETTLE);
						return "";
					case "set":
						Component c = Find(w[1]);
						((InputField)c.GetType().GetField(w[2]).GetValue(c)).text = w.Length > 3 ? w[3] : "";
						return "";
					case "do":
						string r = Do(Find(w[1]), w[2], w.Length > 3 ? w[3] : "");
						Engine.Run(SETTLE);
						return r;
				}
				return "unknown command: " + w[0] + " (help lists them)";
			}
			catch (Exception e)
			{
				if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
				return e.GetType().FullName + ": " + e.Message + "\n" + e.StackTrace;
			}
		}

		static string Show()
		{
			StringBuilder sb = new StringBuilder();
			foreach (Component c in Engine.Live())
			{
				Text t = c as Text;
				if (t == null || !t.gameObject.activeInHierarchy || string.IsNullOrEmpty(t.text)) continue;
				string path = t.name;
				Transform r = t.transform;
				for (Transform p = t.transform.parent; p != null; p = p.parent) { path = p.name + "/" + path; r = p; }
				if (r.GetComponent<Canvas>() == null) continue; // Unity draws UI only under a Canvas
				sb.Append(path).Append(": ").Append(t.text.Replace("\n", "\\n")).Append('\n');
			}
			return sb.ToString().TrimEnd('\n');
		}

		static Component Find(string spec)
		{
			string[] s = spec.Split('#');
			int n = s.Length > 1 ? int.Parse(s[1]) : 0;
			List<Component> all = Engine.Live().FindAll(c => c.GetType().Name == s[0]);
			List<Component> shown = all.FindAll(c => c.gameObject.activeInHierarchy);
			List<Component> list = shown.Count > 0 ? shown : all;
			if (n >= list.Count) throw new ArgumentException("no " + s[0] + "#" + n + " (there are " + list.Count + ")");
			return list[n];
		}

		static string Do(Component c, string method, string rest)
		{
			string[] a = rest.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			foreach (MethodInfo m in c.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static))
			{
				ParameterInfo[] ps = m.GetParameters();
				bool restInLast = ps.Length > 0 && ps.Length < a.Length && ps[ps.Length - 1].ParameterType == typeof(string);
				if (m.Name != method || ps.Length != a.Length && !restInLast) continue;
				object[] args = new object[ps.Length];
				for (int i = 0; i < ps.Length; i++)
				{
					Type t = ps[i].ParameterType;
					string v = i == ps.Length - 1 ? string.Join(" ", a, i, a.Length - i) : a[i];
					args[i] = t.IsEnum ? Enum.Parse(t, v) : Convert.ChangeType(v, t, CultureInfo.InvariantCulture);
				}
				object r = m.Invoke(m.IsStatic ? null : c, args);
				return m.ReturnType == typeof(void) || r == null ? "" : r.ToString();
			}
			throw new MissingMethodException(c.GetType().Name + " has no public method " + method + " taking " + a.Length + " argument(s)");
		}
	}
}
