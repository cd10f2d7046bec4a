// The player's entry point: starts the game (its server's state kept in GameServer.json, or GAMESERVER_PATH), then runs
// the commands read from standard input until quit or its end.
using System;

namespace Player
{
	public static class Program
	{
		public static void Main()
		{
			string serverFile = Environment.GetEnvironmentVariable("GAMESERVER_PATH");
			Host.Start(string.IsNullOrEmpty(serverFile) ? "GameServer.json" : serverFile);
			Console.WriteLine("The game is running (type help for the commands).");
			string line;
			while ((line = Console.ReadLine()) != null)
			{
				if (Console.IsInputRedirected && line.Trim().Length > 0) Console.WriteLine("> " + line.Trim());
				string output = Host.Command(line);
				if (output == null) break;
				if (output.Length > 0) Console.WriteLine(output);
			}
		}
	}
}
