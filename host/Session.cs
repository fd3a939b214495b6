// The command interpreter of the host: it starts a scene, runs the frames, and turns each typed
// command into touches, gestures or a look at the game. Tests drive it in-process.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

/// <summary>
/// Everything the host shows goes through Show, so Lines holds script output and command replies
/// interleaved in the order they happened.
/// </summary>
public class Session
{
	public readonly List<string> Lines = new List<string>();
	readonly Action<string> echo;
	const float SettleLimit = 10f;

	public Session(string prefsPath, int? seed, Action<string> echo = null)
	{
		this.echo = echo;
		// Engine output is routed here so script messages land in Lines and the echo as well.
		Engine.Output = Show;
		PlayerPrefs.FilePath = prefsPath;
		// Without a seed, Random keeps whatever seed it already had.
		if (seed.HasValue) UnityEngine.Random.seed = seed.Value;
		// Scenes are registered before any Start, since LoadScene finds a scene's setup by its
		// name.
		Scenes.Register();
	}

	void Show(string line)
	{
		Lines.Add(line);
		if (echo != null) echo(line);
	}

	public void Start(string scene)
	{
		Engine.LoadScene(scene);
		Settle();
	}

	// Runs frames until nothing has moved on the clock for half a second (what scripts move frame
	// by frame comes to rest in that time), or ten simulated seconds pass.
	void Settle()
	{
		int quiet = 0;
		// quiet counts idle frames in a row; any frame where Engine.Busy is true resets it to 0,
		// so the loop ends after 15 idle frames or when the frame budget for SettleLimit seconds
		// runs out.
		for (int n = 0; n < SettleLimit / Engine.FrameTime && quiet < 15; n++)
		{
			Engine.Step();
			quiet = Engine.Busy ? 0 : quiet + 1;
		}
	}

	void Frames(float seconds)
	{
		// The count is rounded, so a wait shorter than half a frame runs no frame at all.
		for (int n = Mathf.RoundToInt(seconds / Engine.FrameTime); n > 0; n--) Engine.Step();
	}

	static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

	/// <summary>Runs one typed command; false once the command is "quit".</summary>
	public bool Run(string line)
	{
		// A null separator splits on any whitespace, and empty entries are dropped, so a blank or
		// all-space line gives zero words and is ignored.
		string[] w = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		if (w.Length == 0) return true;
		try
		{
			switch (w[0])
			{
				// quit returns before the shared Save at the end, so it saves on its own.
				case "quit": PlayerPrefs.Save(); return false;
				// The fixed frames run first, then Settle, so a wait can take longer than asked if
				// scripts are still busy.
				case "wait": Frames(F(w[1])); Settle(); break;
				case "prefs": Prefs(w.Length > 1 ? w[1] : null); break;
				case "find": Find(string.Join(" ", w.Skip(1))); break;
				case "state": State(); break;
				case "tap": Tap(Point(w.Skip(1).ToArray())); break;
				case "cell": Tap(Cell(F(w[1]), F(w[2]))); break;
				case "drag": Drag(w); break;
				// Both gestures use two fingers 200 pixels apart, level across the screen's
				// centre.
				case "pinch": float d = F(w[1]); Touch(() => FingerGestures.Pinch(Center(-100), Center(100), d)); Settle(); break;
				case "rotate": float r = F(w[1]); Touch(() => FingerGestures.Rotate(Center(-100), Center(100), r)); Settle(); break;
				case "pan":
					Vector2 delta = new Vector2(F(w[1]), F(w[2]));
					Touch(() => FingerGestures.TwoFingerDragMove(Center(0), delta));
					// One frame runs between the move and the end, so scripts see them in separate
					// frames.
					Engine.Step();
					Touch(() => FingerGestures.TwoFingerDragEnd(Center(0) + delta));
					Settle();
					break;
				default: Show("unknown command " + w[0]); break;
			}
		}
		catch (Exception e) when (e is ArgumentException || e is FormatException || e is IndexOutOfRangeException)
		{
			Show("cannot " + line + ": " + e.Message);
		}
		// Prefs are saved after every command, failed ones included.
		PlayerPrefs.Save();
		return true;
	}

	static Vector2 Center(float dx) { return new Vector2(Screen.width / 2f + dx, Screen.height / 2f); }

	// A touch reaches the scripts as the engine's gesture events do: a script's exception is shown
	// and the program goes on.
	void Touch(Action raise)
	{
		try { raise(); }
		catch (Exception e) { Show("error " + e.GetType().Name + ": " + e.Message + " at " + e.StackTrace.Split('\n')[0].Trim()); }
	}

	void Tap(Vector2 p)
	{
		Touch(() => FingerGestures.Tap(p));
		Settle();
	}

	void Drag(string[] w)
	{
		// drag NAME TARGET, where NAME and TARGET are object names or "X Y".
		string[] rest = w.Skip(1).ToArray();
		// Four words are two points; three words split after the first unless it is a number.
		// Example: "drag card 100 200" gives from "card" and to (100, 200); "drag 10 20 slot"
		// gives from (10, 20) and to "slot".
		int split = rest.Length == 4 ? 2 : (rest.Length == 3 ? (IsNumber(rest[0]) ? 2 : 1) : 1);
		Vector2 from = Point(rest.Take(split).ToArray()), to = Point(rest.Skip(split).ToArray());
		Touch(() => FingerGestures.DragBegin(from));
		Engine.Step();
		Vector2 last = from;
		const int steps = 10;
		for (int i = 1; i <= steps; i++)
		{
			// The path is cut into ten equal steps. Example: (0, 0) to (100, 0) moves 10 pixels a
			// step, and each DragMove gets both the new point and the step from the last.
			Vector2 p = new Vector2(from.x + (to.x - from.x) * i / steps, from.y + (to.y - from.y) * i / steps);
			Vector2 step = p - last;
			Touch(() => FingerGestures.DragMove(p, step));
			last = p;
			Engine.Step();
		}
		// An extra frame passes after the last move, so the end arrives in a frame of its own.
		Engine.Step();
		Touch(() => FingerGestures.DragEnd(to));
		Settle();
	}

	static bool IsNumber(string s) { float f; return float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out f); }

	Vector2 Point(string[] w)
	{
		// Two numbers are read as a screen point, so a name made of two numbers can't be tapped by
		// name.
		if (w.Length == 2 && IsNumber(w[0]) && IsNumber(w[1])) return new Vector2(F(w[0]), F(w[1]));
		string name = string.Join(" ", w);
		GameObject go = Active(name).FirstOrDefault();
		if (go == null) throw new ArgumentException("no active object named " + name);
		Vector2? p = SeenAt(go);
		if (p == null) throw new ArgumentException(name + " is not seen by a camera");
		return p.Value;
	}

	static Vector2 Cell(float x, float z)
	{
		Camera main = Camera.main;
		if (main == null) throw new ArgumentException("no main camera");
		return main.WorldToScreenPoint(new Vector3(x, 0, z));
	}

	static IEnumerable<GameObject> Active(string name)
	{
		return Engine.SceneObjects.Where(g => g.name == name && g.activeInHierarchy);
	}

	// The screen point where a camera sees the object: UI cameras first, then the main camera.
	static Vector2? SeenAt(GameObject go)
	{
		Camera main = Camera.main;
		IEnumerable<Camera> cameras = Engine.SceneObjects.Where(g => g.activeInHierarchy)
			.Select(g => g.GetComponent<Camera>()).Where(c => c != null && c.enabled)
			.OrderBy(c => c == main ? 1 : 0);
		foreach (Camera cam in cameras)
		{
			Vector3 s = cam.WorldToScreenPoint(go.transform.position);
			// z above 0 means in front of the camera; a point exactly on a screen edge still
			// counts.
			if (s.z > 0 && s.x >= 0 && s.x <= Screen.width && s.y >= 0 && s.y <= Screen.height)
				return new Vector2(s.x, s.y);
		}
		return null;
	}

	static string Path(Transform t)
	{
		// Built from the root down. Example: "loc3" under "map" gives "/map/loc3".
		return t.parent == null ? "/" + t.name : Path(t.parent) + "/" + t.name;
	}

	void Find(string name)
	{
		bool any = false;
		foreach (GameObject go in Active(name))
		{
			any = true;
			Vector3 p = go.transform.position;
			// Invariant culture with up to two decimals, so output is the same on every locale.
			string line = string.Format(CultureInfo.InvariantCulture, "found {0} at ({1:0.##}, {2:0.##}, {3:0.##})", Path(go.transform), p.x, p.y, p.z);
			TextMesh text = go.GetComponent<TextMesh>();
			if (text != null) line += " text \"" + text.text.Replace("\n", "\\n") + "\"";
			tk2dTextMesh tkText = go.GetComponent<tk2dTextMesh>();
			if (tkText != null) line += " text \"" + tkText.text.Replace("\n", "\\n") + "\"";
			tk2dBaseSprite sprite = go.GetComponent<tk2dBaseSprite>();
			if (sprite != null) line += " sprite " + sprite.spriteName;
			if (sprite != null && sprite.collection != null) line += " of " + sprite.collection.name;
			SpriteRenderer sr = go.GetComponent<SpriteRenderer>();
			if (sr != null && sr.sprite != null) line += " sprite " + sr.sprite.name;
			Show(line);
		}
		if (!any) Show("found no active " + name);
	}

	void Prefs(string key)
	{
		// With no key given, every pair is listed.
		foreach (var pair in PlayerPrefs.All)
			if (key == null || pair.Key == key) Show(pair.Key + " = " + pair.Value);
	}

	void State()
	{
		Show("scene: " + Engine.LoadedScene);
		Scenes.State(Show);
	}
}
