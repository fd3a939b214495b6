// The program's start: loads the first scene (or the one named), then turns typed commands into
// touches and shows what they bring, one command a line, until "quit" or the end of the input.
using System;

static class Program
{
	static int Main(string[] args)
	{
		string scene = "splash", prefs = "playerprefs.json";
		int? seed = null;
		for (int i = 0; i < args.Length; i++)
		{
			if (args[i] == "--seed" && i + 1 < args.Length) seed = int.Parse(args[++i]);
			else if (args[i] == "--prefs" && i + 1 < args.Length) prefs = args[++i];
			else scene = args[i];
		}
		Session session = new Session(prefs, seed, Console.WriteLine);
		session.Start(scene);
		string line;
		while ((line = Console.ReadLine()) != null)
			if (!session.Run(line)) break;
		return 0;
	}
}
