// The player's entry point: starts the game, then runs the commands read from standard input until quit or its end.
using System;

namespace Player
{
	public static class Program
	{
		public static void Main()
		{
			Host.Start();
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
