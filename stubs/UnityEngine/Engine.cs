// Stand-in for the Unity engine's player loop: the scene registry and loading, the lifecycle calls
// (Awake, OnEnable, Start, Update, OnDisable), coroutines, Invoke, delayed destruction, trigger
// contacts and copies of objects (Instantiate), on a simulated clock. The host (host/) registers the
// scenes and steps the frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public sealed class Coroutine
	{
		internal MonoBehaviour owner;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal bool done;
		internal int waitKind; // 0 next frame, 1 seconds, 2 end of frame, 3 another coroutine
		internal double resumeAt;
		internal Coroutine waitFor;
		internal int lastFrame;
	}

	public static class Engine
	{
		public const float FrameTime = 1f / 30f;
		internal static int frame;
		internal static double time, levelLoadTime;

		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<Behaviour> behaviours = new List<Behaviour>();
		static readonly List<Collider> colliders = new List<Collider>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<KeyValuePair<MonoBehaviour, KeyValuePair<string, double>>> invokes = new List<KeyValuePair<MonoBehaviour, KeyValuePair<string, double>>>();
		static readonly List<KeyValuePair<Object, double>> destroys = new List<KeyValuePair<Object, double>>();
		static readonly HashSet<KeyValuePair<Collider, Collider>> contacts = new HashSet<KeyValuePair<Collider, Collider>>();
		static readonly Stack<List<Component>> deferred = new Stack<List<Component>>();
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>(StringComparer.OrdinalIgnoreCase);
		static readonly Dictionary<string, string> sceneNames = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		static string pendingLoad;

		/// <summary>Each line the engine shows: scene loads, log lines, opened addresses, script errors.</summary>
		public static Action<string> Output = Console.WriteLine;
		public static string LoadedScene { get; private set; }

		public static void RegisterScene(string name, Action setup) { scenes[name] = setup; sceneNames[name] = name; }

		/// <summary>Marks an object built by a scene setup as an asset (a prefab): out of the scene, no lifecycle.</summary>
		public static GameObject MakePrefab(GameObject go) { go.isAsset = true; return go; }

		internal static void RequestLoad(string name) { pendingLoad = name; }

		/// <summary>Unloads the scene and loads the one registered under that name, at once.</summary>
		public static void LoadScene(string name)
		{
			pendingLoad = null;
			foreach (GameObject go in objects.ToArray())
				if (!go.destroyed && go.transform.m_Parent == null) DestroyNow(go);
			objects.Clear(); behaviours.Clear(); colliders.Clear(); coroutines.Clear(); invokes.Clear();
			destroys.Clear(); contacts.Clear(); iTween.tweens.Clear(); Animation.playing.Clear(); Resources.registry.Clear();
			levelLoadTime = time;
			Action setup;
			// An unregistered name still unloads the scene and counts as loaded here; Unity logs
			// an error and keeps the current scene.
			if (!scenes.TryGetValue(name, out setup))
			{
				LoadedScene = name;
				Output("scene " + name);
				Output("not built yet: " + name);
				return;
			}
			LoadedScene = sceneNames[name];
			Output("scene " + LoadedScene);
			List<Component> list = new List<Component>();
			deferred.Push(list);
			try { setup(); }
			finally { deferred.Pop(); }
			Awaken(list);
		}

		/// <summary>True while something moves on the clock: a tween, a timed wait, a delayed call or destruction, an animation, a scene load, a Start still to run.</summary>
		public static bool Busy
		{
			get
			{
				if (pendingLoad != null || iTween.tweens.Count > 0 || invokes.Count > 0 || destroys.Count > 0) return true;
				foreach (Behaviour b in behaviours)
					if (!b.started && b.awoken && b.isActiveAndEnabled) return true;
				foreach (Coroutine co in coroutines)
					if (!co.done && co.waitKind == 1) return true;
				foreach (AnimationState s in Animation.playing)
					if (s.speed != 0) return true;
				return false;
			}
		}

		/// <summary>Runs one frame.</summary>
		public static void Step()
		{
			frame++;
			time = frame * (double)FrameTime;
			foreach (Behaviour b in behaviours.ToArray())
				if (!b.started && b.awoken && b.isActiveAndEnabled)
				{
					b.started = true;
					CallLifecycle(b, "Start");
				}
			// FixedUpdate runs exactly once per frame here; Unity runs it on its own fixed step,
			// so zero, one or several times in a frame.
			CallAll("FixedUpdate");
			Contacts();
			CallAll("Update");
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (co.done || co.lastFrame == frame || co.waitKind == 2) continue;
				if (co.waitKind == 0 || (co.waitKind == 1 && time >= co.resumeAt - 1e-6) || (co.waitKind == 3 && co.waitFor.done)) Advance(co);
			}
			foreach (var inv in invokes.ToArray())
				if (time >= inv.Value.Value - 1e-6)
				{
					invokes.Remove(inv);
					if (inv.Key) Guard(inv.Key, delegate { inv.Key.Call(inv.Value.Key, null); });
				}
			Animation.Tick(FrameTime);
			iTween.Tick(FrameTime);
			CallAll("LateUpdate");
			foreach (Coroutine co in coroutines.ToArray())
				if (!co.done && co.waitKind == 2) Advance(co);
			coroutines.RemoveAll(c => c.done);
			foreach (var d in destroys.ToArray())
				if (time >= d.Value - 1e-6) { destroys.Remove(d); DestroyNow(d.Key); }
			behaviours.RemoveAll(b => b.destroyed);
			colliders.RemoveAll(c => c.destroyed);
			PlayerPrefs.Flush();
			if (pendingLoad != null) LoadScene(pendingLoad);
		}

		static void CallAll(string method)
		{
			foreach (Behaviour b in behaviours.ToArray())
				if (b.started && b.isActiveAndEnabled && Lifecycle(b.GetType(), method) != null) CallLifecycle(b, method);
		}

		// ---- lifecycle ----

		static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo> methods = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();
		const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		static MethodInfo Lifecycle(Type t, string name)
		{
			var key = new KeyValuePair<Type, string>(t, name);
			MethodInfo m;
			if (!methods.TryGetValue(key, out m))
			{
				for (Type s = t; s != null && s != typeof(MonoBehaviour) && m == null; s = s.BaseType)
					m = s.GetMethod(name, Any | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				methods[key] = m;
			}
			return m;
		}

		internal static MethodInfo FindMethod(Type t, string name, object value)
		{
			for (Type s = t; s != null && s != typeof(MonoBehaviour); s = s.BaseType)
				foreach (MethodInfo m in s.GetMethods(Any | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length <= 1 && (m.GetParameters().Length == 0 || value == null || m.GetParameters()[0].ParameterType.IsInstanceOfType(value)))
						return m;
			return null;
		}

		static void CallLifecycle(Behaviour b, string name)
		{
			MethodInfo m = Lifecycle(b.GetType(), name);
			if (m == null) return;
			Guard(b, delegate
			{
				object r = m.Invoke(b, null);
				if (r is IEnumerator && b is MonoBehaviour) StartCoroutine((MonoBehaviour)b, (IEnumerator)r);
			});
		}

		// A script's exception is shown and the frame goes on, as in the engine.
		internal static void Guard(Object where, Action a)
		{
			try { a(); }
			catch (Exception e)
			{
				while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
				Output("error " + e.GetType().Name + ": " + e.Message + " (" + where.name + ")" + TopFrame(e));
			}
		}
		static string TopFrame(Exception e)
		{
			string st = e.StackTrace ?? "";
			foreach (string line in st.Split('\n'))
				if (line.Contains(" in ")) return " at " + line.Trim();
			int nl = st.IndexOf('\n');
			return st.Length == 0 ? "" : " at " + (nl < 0 ? st : st.Substring(0, nl)).Trim();
		}

		internal static void Call(GameObject go, string message, object value) { Guard(go, delegate { go.SendMessage(message, value); }); }

		internal static void Register(GameObject go) { objects.Add(go); }

		internal static void ComponentAdded(Component c)
		{
			if (c is Behaviour) behaviours.Add((Behaviour)c);
			if (c is Collider) colliders.Add((Collider)c);
			if (deferred.Count > 0) deferred.Peek().Add(c);
		}

		internal static void AddedAtRuntime(Component c)
		{
			if (deferred.Count == 0 && c.gameObject.InScene && c.gameObject.activeInHierarchy) Activate(c);
		}

		static void Awaken(List<Component> list)
		{
			foreach (Component c in list)
				if (!c.destroyed && c.gameObject.InScene && c.gameObject.activeInHierarchy) Activate(c);
		}

		static void Activate(Component c)
		{
			Behaviour b = c as Behaviour;
			if (b == null || b.destroyed) return;
			if (!b.awoken)
			{
				b.awoken = true;
				CallLifecycle(b, "Awake");
			}
			if (b.m_Enabled && !b.enableCalled && !b.destroyed && b.gameObject.activeInHierarchy)
			{
				b.enableCalled = true;
				CallLifecycle(b, "OnEnable");
			}
		}

		static void Deactivate(Component c)
		{
			Behaviour b = c as Behaviour;
			if (b == null) return;
			if (b.enableCalled)
			{
				b.enableCalled = false;
				CallLifecycle(b, "OnDisable");
			}
			foreach (Coroutine co in coroutines)
				if (co.owner == (object)b) co.done = true;
		}

		internal static void HierarchyActiveChanged(GameObject go, bool nowActive)
		{
			if (deferred.Count > 0 || !go.InScene) return;
			Walk(go, nowActive);
		}
		static void Walk(GameObject go, bool nowActive)
		{
			if (!go.m_Active) return;
			foreach (Component c in go.components.ToArray())
				if (nowActive) Activate(c); else Deactivate(c);
			foreach (Transform child in go.transform.children.ToArray())
				Walk(child.gameObject, nowActive);
		}

		internal static void EnabledChanged(Behaviour b)
		{
			if (deferred.Count > 0 || !b.gameObject.InScene || !b.awoken) return;
			if (b.m_Enabled && b.gameObject.activeInHierarchy && !b.enableCalled)
			{
				b.enableCalled = true;
				CallLifecycle(b, "OnEnable");
			}
			else if (!b.m_Enabled && b.enableCalled)
			{
				b.enableCalled = false;
				CallLifecycle(b, "OnDisable");
			}
		}

		// ---- finding ----

		internal static GameObject Find(string name)
		{
			// Only whole names match here; Unity reads a name containing '/' as a path down the
			// hierarchy.
			foreach (GameObject go in objects)
				if (!go.destroyed && go.name == name && go.InScene && go.activeInHierarchy) return go;
			return null;
		}

		internal static GameObject[] FindWithTag(string tag)
		{
			// A tag that is not defined gives an empty array here, unlike Unity, which throws.
			List<GameObject> found = new List<GameObject>();
			foreach (GameObject go in objects)
				if (!go.destroyed && go.tag == tag && go.InScene && go.activeInHierarchy) found.Add(go);
			return found.ToArray();
		}

		/// <summary>Every object of the scene, active or not, for the host's commands.</summary>
		public static IEnumerable<GameObject> SceneObjects
		{
			get
			{
				foreach (GameObject go in objects.ToArray())
					if (!go.destroyed && go.InScene) yield return go;
			}
		}

		internal static IEnumerable<Collider> LiveColliders
		{
			get
			{
				foreach (Collider c in colliders)
					if (!c.destroyed && c.enabled && c.gameObject.InScene && c.gameObject.activeInHierarchy) yield return c;
			}
		}

		// ---- coroutines, Invoke, Destroy ----

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null) return null;
			if (!owner.gameObject.activeInHierarchy)
			{
				Output("error Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine { owner = owner };
			co.stack.Push(routine);
			coroutines.Add(co);
			Advance(co);
			return co;
		}

		static void Advance(Coroutine co)
		{
			co.lastFrame = frame;
			while (true)
			{
				if (co.done) return;
				if (co.stack.Count == 0) { co.done = true; return; }
				IEnumerator e = co.stack.Peek();
				bool more = false;
				bool failed = true;
				Guard(co.owner, delegate { more = e.MoveNext(); failed = false; });
				if (failed) { co.done = true; return; }
				if (!more) { co.stack.Pop(); continue; }
				object y = e.Current;
				if (y is IEnumerator) { co.stack.Push((IEnumerator)y); continue; }
				co.waitFor = null;
				if (y is WaitForSeconds) { co.waitKind = 1; co.resumeAt = time + ((WaitForSeconds)y).seconds; }
				else if (y is WaitForEndOfFrame) co.waitKind = 2;
				else if (y is Coroutine && !((Coroutine)y).done && y != co) { co.waitKind = 3; co.waitFor = (Coroutine)y; }
				else co.waitKind = 0;
				return;
			}
		}

		internal static void QueueInvoke(MonoBehaviour b, string name, float t)
		{
			invokes.Add(new KeyValuePair<MonoBehaviour, KeyValuePair<string, double>>(b, new KeyValuePair<string, double>(name, time + t)));
		}

		internal static void QueueDestroy(Object obj, float t)
		{
			destroys.Add(new KeyValuePair<Object, double>(obj, time + t));
		}

		static void DestroyNow(Object o)
		{
			if (o.destroyed) return;
			if (o is GameObject)
			{
				GameObject go = (GameObject)o;
				foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
				foreach (Component c in go.components.ToArray()) DestroyComponent(c);
				go.destroyed = true;
				go.transform.destroyed = true;
				go.transform.SetParentRaw(null);
				objects.Remove(go);
			}
			else if (o is Component)
			{
				// Destroying a Transform does nothing here; Unity refuses as well, but logs an
				// error.
				if (!(o is Transform)) { DestroyComponent((Component)o); ((Component)o).gameObject.components.Remove((Component)o); }
			}
			else o.destroyed = true;
		}

		static void DestroyComponent(Component c)
		{
			if (c is Transform) return;
			if (c.gameObject.InScene)
			{
				Deactivate(c);
				if (c is Behaviour && ((Behaviour)c).awoken) CallLifecycle((Behaviour)c, "OnDestroy");
			}
			c.destroyed = true;
		}

		// ---- trigger contacts ----

		static void Contacts()
		{
			// A trigger meets any collider, static ones too: every live collider counts, and a pair needs a
			// trigger and a Rigidbody between its two.
			List<Collider> live = new List<Collider>(LiveColliders);
			List<bool> can = live.ConvertAll(c => c.isTrigger || c.attachedRigidbody);
			HashSet<KeyValuePair<Collider, Collider>> seen = new HashSet<KeyValuePair<Collider, Collider>>();
			for (int i = 0; i < live.Count; i++)
				for (int j = i + 1; j < live.Count; j++)
				{
					Collider a = live[i], b = live[j];
					if (!can[i] && !can[j]) continue;
					if (a.gameObject == b.gameObject || !(a.isTrigger || b.isTrigger) || !(a.attachedRigidbody || b.attachedRigidbody)) continue;
					if (!a.WorldBounds.Intersects(b.WorldBounds)) continue;
					var key = new KeyValuePair<Collider, Collider>(a, b);
					seen.Add(key);
					Send(a, b, contacts.Add(key) ? "OnTriggerEnter" : "OnTriggerStay");
				}
			foreach (var key in new List<KeyValuePair<Collider, Collider>>(contacts))
				if (!seen.Contains(key))
				{
					contacts.Remove(key);
					if (live.Contains(key.Key) && live.Contains(key.Value)) Send(key.Key, key.Value, "OnTriggerExit");
				}
		}

		static void Send(Collider a, Collider b, string message)
		{
			Guard(a, delegate { a.gameObject.SendMessage(message, b); });
			Guard(b, delegate { b.gameObject.SendMessage(message, a); });
		}

		// ---- Instantiate ----

		internal static Object Clone(Object original)
		{
			if (original is GameObject || original is Component)
			{
				GameObject src = original is GameObject ? (GameObject)original : ((Component)original).gameObject;
				Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
				List<Component> list = new List<Component>();
				deferred.Push(list);
				GameObject root;
				try
				{
					root = CopyObject(src, null, map);
					foreach (var pair in map)
						if (pair.Key is Component) CopyFields(pair.Key, pair.Value, map, 0);
				}
				finally { deferred.Pop(); }
				root.name = src.name + "(Clone)";
				if (deferred.Count > 0) deferred.Peek().AddRange(list); else Awaken(list);
				return (Object)map[original];
			}
			Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
			CopyFields(original, copy, new Dictionary<object, object>(ReferenceEqualityComparer.Instance), 0);
			copy.name = original.name + "(Clone)";
			return copy;
		}

		static GameObject CopyObject(GameObject s, Transform parent, Dictionary<object, object> map)
		{
			GameObject d = new GameObject(s.name);
			d.tag = s.tag;
			d.layer = s.layer;
			d.m_Active = s.m_Active;
			map[s] = d;
			map[s.transform] = d.transform;
			d.transform.SetParentRaw(parent);
			foreach (Component c in s.components)
			{
				if (c is Transform || c.destroyed) continue;
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				d.Attach(n);
				map[c] = n;
			}
			foreach (Transform child in s.transform.children) CopyObject(child.gameObject, d.transform, map);
			return d;
		}

		static readonly Dictionary<Type, List<FieldInfo>> serialised = new Dictionary<Type, List<FieldInfo>>();

		// The fields the engine keeps for an object: public ones not marked NonSerialized, and those
		// marked SerializeField, of serialisable types.
		static List<FieldInfo> Serialised(Type t)
		{
			List<FieldInfo> list;
			if (serialised.TryGetValue(t, out list)) return list;
			list = new List<FieldInfo>();
			for (Type s = t; s != null && s != typeof(object); s = s.BaseType)
				foreach (FieldInfo f in s.GetFields(Any | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) continue;
					if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
					if (IsSerialisable(f.FieldType)) list.Add(f);
				}
			serialised[t] = list;
			return list;
		}

		static bool IsSerialisable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return t.GetArrayRank() == 1 && IsSerialisable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerialisable(t.GetGenericArguments()[0]);
			if (t.IsValueType) return t.Namespace == "UnityEngine" || t.IsSerializable;
			return t.IsSerializable && !typeof(Delegate).IsAssignableFrom(t) && !typeof(IEnumerable).IsAssignableFrom(t) && t.GetConstructor(Any, null, Type.EmptyTypes, null) != null;
		}

		static void CopyFields(object from, object to, Dictionary<object, object> map, int depth)
		{
			foreach (FieldInfo f in Serialised(from.GetType()))
				f.SetValue(to, CopyValue(f.GetValue(from), f.FieldType, map, depth));
		}

		static object CopyValue(object v, Type t, Dictionary<object, object> map, int depth)
		{
			if (v == null || t.IsPrimitive || t.IsEnum || v is string || t.IsValueType) return v;
			object mapped;
			if (v is Object) return map.TryGetValue(v, out mapped) ? mapped : v;
			if (depth > 7) return null;
			if (v is Array)
			{
				Array a = (Array)v;
				Type et = t.GetElementType();
				Array n = Array.CreateInstance(et, a.Length);
				for (int i = 0; i < a.Length; i++) n.SetValue(CopyValue(a.GetValue(i), et, map, depth + 1), i);
				return n;
			}
			if (v is IList)
			{
				IList n = (IList)Activator.CreateInstance(v.GetType());
				Type et = t.GetGenericArguments()[0];
				foreach (object e in (IList)v) n.Add(CopyValue(e, et, map, depth + 1));
				return n;
			}
			object copy = Activator.CreateInstance(v.GetType(), true);
			CopyFields(v, copy, map, depth + 1);
			return copy;
		}
	}
}
