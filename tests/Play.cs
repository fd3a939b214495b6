using System;
using System.IO;
using System.Linq;
using UnityEngine;

// How the tests play: a session on a prefs file of its own, started at a scene with what a user's
// earlier runs left saved ("KEY=VALUE"), and the lines that typed commands bring.
static class Play
{
	public static Session Start(string scene, params string[] saved) { return Start(1, scene, saved); }

	// The same, on the level that SEED builds.
	public static Session Start(int seed, string scene, params string[] saved)
	{
		Session s = new Session(Path.GetTempFileName(), seed);
		foreach (string[] kv in saved.Select(p => p.Split('=')))
		{
			int n;
			if (int.TryParse(kv[1], out n)) PlayerPrefs.SetInt(kv[0], n); else PlayerPrefs.SetString(kv[0], kv[1]);
		}
		s.Start(scene);
		return s;
	}

	// A level started and played as PLAY plays it (which may also change what the save holds), then
	// left and continued as the menu's Continue starts it.
	public static Session Continued(Action<Session> play, params string[] saved)
	{
		play(Start("Level", saved));
		PlayerPrefs.SetInt("continueGame", 1);
		PlayerPrefs.Save();
		return Again("Level");
	}

	// The program started again on the same saved game.
	public static Session Again(string scene)
	{
		Session s = new Session(PlayerPrefs.FilePath, 1);
		s.Start(scene);
		return s;
	}

	public static string[] Type(this Session s, params string[] commands)
	{
		int from = s.Lines.Count;
		foreach (string c in commands) s.Run(c);
		return s.Lines.Skip(from).ToArray();
	}

	public static string[] Loads(string[] lines) { return lines.Where(l => l.StartsWith("scene ")).ToArray(); }

	// The value of a "key: value" line of the state command.
	public static string State(this Session s, string key)
	{
		return s.Type("state").First(l => l.StartsWith(key + ": ")).Substring(key.Length + 2);
	}
}
