// Stand-in for iTween (the tweening plug-in): MoveTo, ScaleTo, ScaleFrom and ShakePosition run as real
// tweens over the simulated clock. The end value is exact, and when a tween ends its "oncomplete"
// message goes to "oncompletetarget" (by default the tweened object). Keys are read without regard
// to case; a newer tween of the same kind on an object replaces a running one.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween
{
	/// <summary>
	/// Only these ease curves exist here. iTween also has others, such as spring, punch and the
	/// quart and quint curves.
	/// </summary>
	public enum EaseType { easeInQuad, easeOutQuad, easeInOutQuad, easeInCubic, easeOutCubic, easeInOutCubic, easeInSine, easeOutSine, easeInOutSine, easeInExpo, easeOutExpo, easeInOutExpo, linear, easeInElastic, easeOutElastic }

	internal sealed class Tween
	{
		public GameObject target;
		public string kind;
		public Hashtable args;
		public bool local, started;
		public float time, delay, elapsed;
		public EaseType ease = EaseType.easeOutExpo;
		public Vector3 from, to, amount;
	}
	internal static readonly List<Tween> tweens = new List<Tween>();

	public static Hashtable Hash(params object[] args)
	{
		Hashtable h = new Hashtable();
		// A trailing key with no value is dropped. iTween instead logs an error and returns null
		// when given an odd count.
		for (int i = 0; i + 1 < args.Length; i += 2) h[args[i]] = args[i + 1];
		return h;
	}

	public static void MoveTo(GameObject target, Hashtable args) { Add(target, "move", args); }
	public static void MoveTo(GameObject target, Vector3 position, float time) { MoveTo(target, Hash("position", position, "time", time)); }
	public static void ScaleTo(GameObject target, Hashtable args) { Add(target, "scaleto", args); }
	public static void ScaleTo(GameObject target, Vector3 scale, float time) { ScaleTo(target, Hash("scale", scale, "time", time)); }
	public static void ScaleFrom(GameObject target, Hashtable args) { Add(target, "scalefrom", args); }
	public static void ScaleFrom(GameObject target, Vector3 scale, float time) { ScaleFrom(target, Hash("scale", scale, "time", time)); }
	public static void ShakePosition(GameObject target, Vector3 amount, float time) { Add(target, "shake", Hash("amount", amount, "time", time)); }

	static void Add(GameObject target, string kind, Hashtable args)
	{
		if (!target) return;
		Hashtable a = new Hashtable();
		foreach (DictionaryEntry e in args) a[e.Key.ToString().ToLowerInvariant()] = e.Value;
		Tween t = new Tween { target = target, kind = kind, args = a, local = a["islocal"] is bool && (bool)a["islocal"] };
		// A "speed" key is never read, so a tween given no "time" lasts 1 second. In iTween, speed
		// sets the duration from the distance to cover.
		t.time = a.ContainsKey("time") ? Convert.ToSingle(a["time"]) : 1f;
		t.delay = a.ContainsKey("delay") ? Convert.ToSingle(a["delay"]) : 0f;
		object ease = a["easetype"];
		if (ease is EaseType) t.ease = (EaseType)ease;
		else if (ease is string) Enum.TryParse((string)ease, out t.ease);
		tweens.Add(t);
	}

	static Vector3 Value(Tween t, string key, Vector3 current)
	{
		object v = t.args[key];
		if (v is Transform) return t.local ? ((Transform)v).localPosition : ((Transform)v).position;
		if (v is Vector3) return (Vector3)v;
		if (t.args.ContainsKey("x")) current.x = Convert.ToSingle(t.args["x"]);
		if (t.args.ContainsKey("y")) current.y = Convert.ToSingle(t.args["y"]);
		if (t.args.ContainsKey("z")) current.z = Convert.ToSingle(t.args["z"]);
		return current;
	}

	static Vector3 Position(Tween t) { return t.local ? t.target.transform.localPosition : t.target.transform.position; }
	static void SetPosition(Tween t, Vector3 p) { if (t.local) t.target.transform.localPosition = p; else t.target.transform.position = p; }

	static bool SameArgs(Hashtable a, Hashtable b)
	{
		if (a.Count != b.Count) return false;
		foreach (DictionaryEntry e in a)
			if (!b.ContainsKey(e.Key) || !Equals(e.Value, b[e.Key])) return false;
		return true;
	}

	static void Begin(Tween t)
	{
		t.started = true;
		foreach (Tween o in tweens.ToArray())
			if (o != t && o.started && o.target == t.target && o.kind == t.kind)
			{
				if (SameArgs(o.args, t.args)) { tweens.Remove(t); return; }
				tweens.Remove(o);
			}
		Transform tr = t.target.transform;
		switch (t.kind)
		{
			case "move": t.from = Position(t); t.to = Value(t, "position", t.from); break;
			case "scaleto": t.from = tr.localScale; t.to = Value(t, "scale", t.from); break;
			// The start scale is applied only when the tween begins, after any delay. iTween's
			// ScaleFrom sets it at once, when it is called.
			case "scalefrom": t.to = tr.localScale; t.from = Value(t, "scale", t.to); tr.localScale = t.from; break;
			case "shake": t.from = t.to = Position(t); t.amount = (Vector3)t.args["amount"]; break;
		}
	}

	internal static void Tick(float dt)
	{
		foreach (Tween t in tweens.ToArray())
		{
			if (!tweens.Contains(t)) continue;
			if (!t.target) { tweens.Remove(t); continue; }
			t.elapsed += dt;
			if (!t.started)
			{
				if (t.elapsed < t.delay - 1e-5f) continue;
				t.elapsed -= t.delay;
				Begin(t);
				if (!tweens.Contains(t)) continue;
			}
			float p = t.time <= 0 ? 1f : Mathf.Clamp01(t.elapsed / t.time);
			bool end = p >= 1f - 1e-5f;
			Transform tr = t.target.transform;
			if (t.kind == "shake")
			{
				Vector3 a = t.amount * (1 - p);
				SetPosition(t, end ? t.to : t.from + new Vector3(UnityEngine.Random.Range(-a.x, a.x), UnityEngine.Random.Range(-a.y, a.y), UnityEngine.Random.Range(-a.z, a.z)));
			}
			else
			{
				float e = end ? 1f : Ease(t.ease, p);
				Vector3 v = end ? t.to : t.from + (t.to - t.from) * e;
				if (t.kind == "move") SetPosition(t, v); else tr.localScale = v;
			}
			if (!end) continue;
			tweens.Remove(t);
			string message = t.args["oncomplete"] as string;
			if (message == null) continue;
			GameObject receiver = t.args["oncompletetarget"] as GameObject ?? t.target;
			if (receiver) Engine.Call(receiver, message, t.args["oncompleteparams"]);
		}
	}

	static float Ease(EaseType e, float x)
	{
		switch (e)
		{
			case EaseType.linear: return x;
			case EaseType.easeInQuad: return x * x;
			case EaseType.easeOutQuad: return 1 - (1 - x) * (1 - x);
			case EaseType.easeInOutQuad: return x < 0.5f ? 2 * x * x : 1 - 2 * (1 - x) * (1 - x);
			case EaseType.easeInCubic: return x * x * x;
			case EaseType.easeOutCubic: return 1 - (1 - x) * (1 - x) * (1 - x);
			case EaseType.easeInOutCubic: return x < 0.5f ? 4 * x * x * x : 1 - 4 * (1 - x) * (1 - x) * (1 - x);
			case EaseType.easeInSine: return 1 - (float)Math.Cos(x * Math.PI / 2);
			case EaseType.easeOutSine: return (float)Math.Sin(x * Math.PI / 2);
			case EaseType.easeInOutSine: return (float)(1 - Math.Cos(x * Math.PI)) / 2;
			case EaseType.easeInExpo: return (float)Math.Pow(2, 10 * (x - 1));
			case EaseType.easeInOutExpo: return x < 0.5f ? (float)Math.Pow(2, 20 * x - 10) / 2 : (2 - (float)Math.Pow(2, -20 * x + 10)) / 2;
			case EaseType.easeInElastic: return -(float)(Math.Pow(2, 10 * x - 10) * Math.Sin((x * 10 - 10.75) * 2 * Math.PI / 3));
			case EaseType.easeOutElastic: return (float)(Math.Pow(2, -10 * x) * Math.Sin((x * 10 - 0.75) * 2 * Math.PI / 3) + 1);
			default: return 1 - (float)Math.Pow(2, -10 * x);
		}
	}
}
