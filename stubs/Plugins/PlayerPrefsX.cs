// Stand-in for PlayerPrefsX (the PlayerPrefs array extension): arrays and vectors are stored in
// PlayerPrefs, each under its own key, as a string of their values.
using System;
using System.Globalization;
using UnityEngine;

public static class PlayerPrefsX
{
	/// <summary>
	/// Values are stored as text joined by "|" and this always returns true. The library packs them
	/// into base64-encoded bytes, so prefs it saved do not read back here.
	/// </summary>
	static bool Store<T>(string key, T[] values, Func<T, string> text)
	{
		PlayerPrefs.SetString(key, string.Join("|", Array.ConvertAll(values, v => text(v))));
		return true;
	}
	static T[] Read<T>(string key, Func<string, T> parse)
	{
		string s = PlayerPrefs.GetString(key);
		return s.Length == 0 ? new T[0] : Array.ConvertAll(s.Split('|'), v => parse(v));
	}
	static string F(float f) { return f.ToString("R", CultureInfo.InvariantCulture); }
	static float P(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

	public static bool SetIntArray(string key, int[] intArray) { return Store(key, intArray, v => v.ToString(CultureInfo.InvariantCulture)); }
	public static int[] GetIntArray(string key) { return Read(key, int.Parse); }
	public static bool SetBoolArray(string key, bool[] boolArray) { return Store(key, boolArray, v => v ? "1" : "0"); }
	public static bool[] GetBoolArray(string key) { return Read(key, v => v == "1"); }
	public static bool SetQuaternionArray(string key, Quaternion[] quaternionArray)
	{
		return Store(key, quaternionArray, q => F(q.x) + "," + F(q.y) + "," + F(q.z) + "," + F(q.w));
	}
	public static Quaternion[] GetQuaternionArray(string key)
	{
		return Read(key, v => { string[] p = v.Split(','); return new Quaternion(P(p[0]), P(p[1]), P(p[2]), P(p[3])); });
	}
	public static bool SetVector2(string key, Vector2 vector) { PlayerPrefs.SetString(key, F(vector.x) + "," + F(vector.y)); return true; }
	public static Vector2 GetVector2(string key, Vector2 defaultValue)
	{
		if (!PlayerPrefs.HasKey(key)) return defaultValue;
		string[] p = PlayerPrefs.GetString(key).Split(',');
		return new Vector2(P(p[0]), P(p[1]));
	}
}
