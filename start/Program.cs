using System;
using UnityEngine;

/// <summary>
/// The console program: starts the game headless, then reads one command a line from standard
/// input (see README.md) until quit or the end of the input.
/// </summary>
public static class Program
{
	public static void Main()
	{
		Runner.Start();
		string line;
		while (!Headless.quitRequested && (line = Console.ReadLine()) != null)
		{
			// A session read from a file is echoed, so the output shows what each answer belongs to.
			if (Console.IsInputRedirected && line.Trim().Length > 0)
				Console.WriteLine("> " + line.Trim());
			var output = Runner.Execute(line);
			if (output.Length > 0)
				Console.WriteLine(output);
		}
		if (!Headless.quitRequested)
			Application.Quit();
		// The engine's quit takes every object down (OnDestroy), so the analytics send their last events.
		Headless.Reset();
	}
}
