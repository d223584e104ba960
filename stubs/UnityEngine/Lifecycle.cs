// Stand-in for the Unity engine's player loop (with OnMouse events on 2D colliders and UI drags), Time,
// coroutines and Invoke, plus the Headless hooks that drive it from tests and the runner (headless,
// written from the game's calls); not the engine's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class Time
	{
		/// <summary>
		/// deltaTime is always the fixed 1/60 second, unlike Unity, where it is the measured length
		/// of the last frame; Time.time moves only in Frame, by that step for each frame counted
		/// (frame 3 gives 0.05).
		/// </summary>
		public static float deltaTime { get { return Headless.FrameTime; } }
		public static float time { get; internal set; }
		public static int frameCount { get; internal set; }
	}

	public class YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal bool done;
		object waitOn;
		int yieldFrame;
		float resumeAt;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			this.owner = owner;
			stack.Push(routine);
		}

		internal bool Ready
		{
			get
			{
				if (Time.frameCount <= yieldFrame) return false;
				if (waitOn is WaitForSeconds) return Time.time >= resumeAt - 1e-4f;
				if (waitOn is AsyncOperation op) return op.isDone;
				if (waitOn is Coroutine c) return c.done;
				return true;
			}
		}

		// Runs until the next yield; nested enumerators start at once, as in the engine.
		internal void Step()
		{
			while (stack.Count > 0)
			{
				IEnumerator top = stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e)
				{
					Headless.Report(e);
					done = true;
					return;
				}
				if (!moved)
				{
					stack.Pop();
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator nested)
				{
					stack.Push(nested);
					continue;
				}
				waitOn = y;
				yieldFrame = Time.frameCount;
				if (y is WaitForSeconds w) resumeAt = Time.time + w.seconds;
				return;
			}
			done = true;
		}
	}

	public static class Headless
	{
		public const float FrameTime = 1f / 60f;
		public static bool quitRequested;
		public static Exception lastException;

		static List<Object> objects = new List<Object>();
		static List<Object> pendingDestroy = new List<Object>();
		static List<Coroutine> coroutines = new List<Coroutine>();
		static List<(MonoBehaviour owner, string method, float due)> invokes = new List<(MonoBehaviour, string, float)>();
		internal static bool building;
		internal static string pendingScene;
		internal static AsyncOperation pendingOp;

		internal static int RootIndex(GameObject go) { return objects.IndexOf(go); }
		static List<Component> loopers = new List<Component>(); // components with Start or a per-frame method
		internal static void Register(Object o)
		{
			if (o is GameObject || o is Component) objects.Add(o);
			if (o is Component c && new[] { "Start", "Update", "FixedUpdate", "LateUpdate" }.Any(m => Method(c.GetType(), m) != null)) loopers.Add(c);
		}

		public static IEnumerable<Object> LiveObjects()
		{
			return objects.Where(o => !o.dead && !GameObjectOf(o).inAsset).ToList();
		}
		static GameObject GameObjectOf(Object o) { return o as GameObject ?? ((Component)o).gameObject; }
		internal static bool ActiveLive(Object o) { return GameObjectOf(o).activeInHierarchy; }

		// Lifecycle messages, found by reflection and cached per type.
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		internal static MethodInfo Method(Type t, string name)
		{
			if (methods.TryGetValue((t, name), out MethodInfo m)) return m;
			for (Type k = t; m == null && k != null && k != typeof(MonoBehaviour); k = k.BaseType)
				m = k.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
			return methods[(t, name)] = m;
		}
		internal static void Send(Component c, string name)
		{
			MethodInfo m = Method(c.GetType(), name);
			if (m == null) return;
			try { m.Invoke(c, null); }
			catch (TargetInvocationException e) { Report(e.InnerException); }
		}
		internal static void Report(Exception e)
		{
			lastException = e;
			Debug.LogException(e);
		}

		static bool Wanted(Component c) { return !(c is Behaviour b) || b.enabled; }

		// Brings one component's Awake/OnEnable/OnDisable in line with its object's state.
		internal static void UpdateState(Component c)
		{
			if (building || c.dead || c.gameObject.inAsset) return;
			bool active = c.gameObject.activeInHierarchy;
			if (active && !c.awoken)
			{
				c.awoken = true;
				Send(c, "Awake");
			}
			bool on = c.gameObject.activeInHierarchy && Wanted(c) && !c.dead;
			if (on && !c.enabledCalled)
			{
				c.enabledCalled = true;
				Send(c, "OnEnable");
			}
			else if (!on && c.enabledCalled)
			{
				c.enabledCalled = false;
				Send(c, "OnDisable");
			}
			if (!c.gameObject.activeInHierarchy) StopCoroutines(c);
		}
		internal static void Refresh(GameObject go)
		{
			if (building) return;
			foreach (Component c in go.components.ToArray()) UpdateState(c);
			foreach (Transform t in go.transform.children.ToArray()) Refresh(t.gameObject);
		}

		internal static void MarkDestroy(Object o)
		{
			if (ReferenceEquals(o, null) || o.dead || o.pendingDestroy) return;
			o.pendingDestroy = true;
			pendingDestroy.Add(o);
		}
		static void DestroyNow(Object o)
		{
			if (o.dead) return;
			if (o is GameObject go)
			{
				foreach (Transform t in go.transform.children.ToArray()) DestroyNow(t.gameObject);
				foreach (Component c in go.components.ToArray()) DestroyNow(c);
				go.transform.parentT?.children.Remove(go.transform);
				go.dead = true;
				return;
			}
			Component comp = (Component)o;
			if (comp.enabledCalled)
			{
				comp.enabledCalled = false;
				Send(comp, "OnDisable");
			}
			if (comp.awoken) Send(comp, "OnDestroy");
			StopCoroutines(comp);
			CancelInvokes(comp);
			if (!(comp is Transform)) comp.gameObject.components.Remove(comp);
			comp.dead = true;
		}
		static void FlushDestroys()
		{
			while (pendingDestroy.Count > 0)
			{
				Object[] batch = pendingDestroy.ToArray();
				pendingDestroy.Clear();
				foreach (Object o in batch) DestroyNow(o);
			}
			objects.RemoveAll(o => o.dead);
			loopers.RemoveAll(o => o.dead);
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("StartCoroutine on " + owner.name + ": the object is not active, so the routine does not run");
				return null;
			}
			Coroutine co = new Coroutine(owner, routine);
			co.Step();
			if (!co.done) coroutines.Add(co);
			return co;
		}
		internal static void StopCoroutines(Component owner)
		{
			foreach (Coroutine co in coroutines) if (co.owner == (object)owner) co.done = true;
		}
		internal static void AddInvoke(MonoBehaviour owner, string method, float delay) { invokes.Add((owner, method, Time.time + delay)); }
		internal static void CancelInvokes(Component owner) { invokes.RemoveAll(i => i.owner == (object)owner); }

		public static void Frame()
		{
			Time.frameCount++;
			Time.time = Time.frameCount * FrameTime;
			Input.NextFrame();
			for (int pass = 0; pass < 10; pass++)
			{
				Component[] toStart = loopers.Where(c => !c.started && c.enabledCalled && !c.dead && !c.gameObject.inAsset).ToArray();
				if (toStart.Length == 0) break;
				foreach (Component c in toStart)
					if (!c.started && c.enabledCalled)
					{
						c.started = true;
						Send(c, "Start");
					}
			}
			// FixedUpdate runs exactly once per frame here, unlike Unity, which runs it zero or
			// more times per frame to keep its own fixed timestep.
			Broadcast("FixedUpdate");
			MouseEvents();
			Broadcast("Update");
			foreach (Coroutine co in coroutines.ToArray())
				if (!co.done && co.Ready)
				{
					if (co.owner.dead || !co.owner.gameObject.activeInHierarchy) co.done = true;
					else co.Step();
				}
			coroutines.RemoveAll(co => co.done);
			foreach (var inv in invokes.Where(i => i.due <= Time.time + 1e-4f).ToList())
			{
				invokes.Remove(inv);
				if (inv.owner.dead) continue;
				MethodInfo m = Method(inv.owner.GetType(), inv.method);
				// A name that matches no method is skipped without a word here, while Unity logs
				// an error that the method couldn't be called.
				try { m?.Invoke(inv.owner, null); }
				catch (TargetInvocationException e) { Report(e.InnerException); }
			}
			Broadcast("LateUpdate");
			FlushDestroys();
			if (pendingScene != null) LoadPendingScene();
		}
		// OnMouseDown to the behaviours of the 2D collider under the pointer when the left button goes
		// down, OnMouseDrag to them while it is held, OnMouseUp when it is released.
		static GameObject mouseTarget;
		/// <summary>
		/// Only down, drag and up are sent; Unity also sends OnMouseEnter, OnMouseOver, OnMouseExit
		/// and OnMouseUpAsButton, which this stub never calls.
		/// </summary>
		static void MouseEvents()
		{
			if (UIDrag()) return;
			string message = null;
			if (Input.GetMouseButtonDown(0))
			{
				mouseTarget = ColliderUnderMouse();
				message = "OnMouseDown";
			}
			else if (Input.GetMouseButton(0)) message = "OnMouseDrag";
			else if (Input.GetMouseButtonUp(0)) message = "OnMouseUp";
			if (mouseTarget == null || message == null) return;
			foreach (MonoBehaviour b in mouseTarget.GetComponents<MonoBehaviour>())
				if (b.enabled) Send(b, message);
			if (message == "OnMouseUp") mouseTarget = null;
		}
		// The UI takes the press first: the drag handler on or above the topmost graphic under the pointer
		// gets OnBeginDrag once the held pointer has moved, OnDrag each frame while held, OnEndDrag on release.
		static MonoBehaviour dragTarget;
		static bool dragStarted;
		static Vector3 pressedAt;
		static bool UIDrag()
		{
			if (dragTarget == null && !Input.GetMouseButtonDown(0)) return false;
			var data = new PointerEventData(null) { position = Input.mousePosition };
			if (Input.GetMouseButtonDown(0))
			{
				var hits = new List<RaycastResult>();
				EventSystem.current.RaycastAll(data, hits);
				dragTarget = null;
				for (Transform t = hits.Count > 0 ? hits[0].gameObject.transform : null; t != null && dragTarget == null; t = t.parent)
					dragTarget = t.GetComponents<MonoBehaviour>().FirstOrDefault(b => b is IBeginDragHandler && b.isActiveAndEnabled);
				dragStarted = false;
				pressedAt = Input.mousePosition;
				return dragTarget != null;
			}
			if (dragTarget == null) return false;
			try
			{
				if (!Input.GetMouseButton(0))
				{
					if (dragStarted) (dragTarget as IEndDragHandler)?.OnEndDrag(data);
					dragTarget = null;
				}
				else if (dragStarted || Input.mousePosition != pressedAt)
				{
					if (!dragStarted) ((IBeginDragHandler)dragTarget).OnBeginDrag(data);
					dragStarted = true;
					(dragTarget as IDragHandler)?.OnDrag(data);
				}
			}
			catch (Exception e)
			{
				dragTarget = null;
				Report(e);
			}
			return true;
		}
		static GameObject ColliderUnderMouse()
		{
			Camera cam = Camera.main;
			if (cam == null) return null;
			Vector3 p = cam.ScreenToWorldPoint(Input.mousePosition);
			// Only BoxCollider2D counts here, tested as an axis-aligned box of its size at its
			// transform's position, with no offset, rotation or scale as Unity would apply; the
			// first hit in registration order wins, not the front-most.
			foreach (BoxCollider2D box in LiveObjects().OfType<BoxCollider2D>())
			{
				Vector3 c = box.transform.position;
				if (box.enabled && box.gameObject.activeInHierarchy && Mathf.Abs(p.x - c.x) <= box.size.x / 2 && Mathf.Abs(p.y - c.y) <= box.size.y / 2)
					return box.gameObject;
			}
			return null;
		}

		// As in Unity, a behaviour enabled during a pass gets that message from the next pass on.
		static void Broadcast(string message)
		{
			foreach (Component c in loopers.Where(c => c.started && c.enabledCalled).ToArray())
				if (c.enabledCalled && !c.dead && Method(c.GetType(), message) != null) Send(c, message);
		}

		public static void Wait(float seconds)
		{
			float end = Time.time + seconds - 1e-4f;
			while (Time.time < end) Frame();
		}

		public static void Reset()
		{
			foreach (Object o in objects.ToArray()) if (o is GameObject go && go.transform.parentT == null) DestroyNow(o);
			objects.Clear();
			loopers.Clear();
			pendingDestroy.Clear();
			coroutines.Clear();
			invokes.Clear();
			mouseTarget = null;
			dragTarget = null;
			building = false;
			pendingScene = null;
			Time.time = 0f;
			Time.frameCount = 0;
			Input.Clear();
			quitRequested = false;
			lastException = null;
			PlayerPrefs.Reload();
		}

		public static void Prefab(GameObject go) { go.asset = true; }

		internal static void Quit()
		{
			foreach (Component c in objects.OfType<Component>().Where(c => c.awoken && !c.dead).ToArray()) Send(c, "OnApplicationQuit");
			quitRequested = true;
		}

		static void LoadPendingScene()
		{
			string name = pendingScene;
			AsyncOperation op = pendingOp;
			pendingScene = null;
			foreach (Object o in objects.ToArray())
				if (o is GameObject go && !go.dead && go.transform.parentT == null && !go.keepOnLoad) DestroyNow(go);
			objects.RemoveAll(o => o.dead);
			int first = objects.Count;
			building = true;
			try
			{
				SceneManager.scenes[name]();
				Cloner.FillBlanks(objects.Skip(first).OfType<Component>().ToList());
			}
			catch (Exception e) { Report(e); }
			finally { building = false; }
			var built = new HashSet<GameObject>(objects.Skip(first).OfType<GameObject>());
			foreach (GameObject go in objects.Skip(first).OfType<GameObject>().ToList())
				if (!go.dead && (go.transform.parentT == null || !built.Contains(go.transform.parentT.gameObject))) Refresh(go);
			op.isDone = true;
		}
	}
}

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public static class SceneManager
	{
		internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		public static void Register(string name, Action build) { scenes[name] = build; }
		// The scene is built at the end of the current frame; the operation is done afterwards.
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			// The mode is ignored: the load always destroys every root object not kept on load,
			// even for Additive, where Unity keeps the scenes already loaded; the whole scene is
			// built at once at the end of the frame.
			Headless.pendingOp = new AsyncOperation();
			Headless.pendingScene = sceneName;
			return Headless.pendingOp;
		}
	}
}
