using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The host's part: starts the game as its first scene did and carries out the console commands
/// (call, click, set, key, mouse, hover, drag, wait, show, quit). The tests' harness goes through it too.
/// </summary>
public static class Runner
{
	const BindingFlags Members = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

	/// <summary>
	/// Registers the game scene, creates the loader of the first scene and runs frames until the
	/// main menu has faded in.
	/// </summary>
	public static void Start()
	{
		GameScene.Register();
		// A real pointer rests somewhere; the middle of the screen keeps the camera from edge scrolling.
		Input.SetMousePosition(new Vector3(Screen.width / 2f, Screen.height / 2f, 0));
		new GameObject("SceneLoader").AddComponent<SceneLoader>();
		for (int i = 0; i < 600 && !(UIManager.instance != null && UIManager.instance.menuView.isOn); i++)
			Headless.Frame();
		Headless.Wait(SettingsManager.fadeInOutSpeed + 0.1f);
	}

	/// <summary>
	/// Carries out one command line and returns what it prints; one frame runs after each command
	/// but show and quit. Exceptions of the game in that time are reported too.
	/// </summary>
	public static string Execute(string line)
	{
		var parts = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (parts.Length == 0 || parts[0].StartsWith("#"))
			return string.Empty;
		var lastError = Headless.lastException;
		string output = string.Empty;
		try
		{
			switch (parts[0])
			{
				case "call":
					var result = Call(parts[1], parts.Skip(2).ToArray());
					if (result != null) output = "=> " + result;
					break;
				case "click": output = Click(parts[1]); break;
				case "set": output = Set(parts[1], string.Join(" ", parts.Skip(2))); break;
				case "key":
					foreach (string key in parts[1].Split('+'))
						Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), key, true));
					break;
				case "mouse": Input.SetMousePosition(new Vector3(Number(parts[1]), Number(parts[2]), 0)); break;
				case "hover": Hover(parts.Length > 1 ? Widget(parts[1]) : null); break;
				case "drag": Drag(new Vector3(Number(parts[1]), Number(parts[2]), 0), new Vector3(Number(parts[3]), Number(parts[4]), 0)); break;
				case "wait": Headless.Wait(Number(parts[1])); break;
				case "show": return Show();
				case "quit": Application.Quit(); return string.Empty;
				default: return "unknown command: " + parts[0];
			}
			Headless.Frame();
		}
		catch (Exception e)
		{
			Console.Error.WriteLine(e);
			output = "error: " + e.Message;
		}
		if (Headless.lastException != lastError && Headless.lastException != null)
			output += (output.Length > 0 ? "\n" : string.Empty) + "error in the game: " + Headless.lastException.Message;
		return output;
	}

	/// <summary>
	/// Calls a method by name as a button bound to it would: "Type.Method" or "Type#n.Method", the
	/// arguments converted to the parameters' types. Exceptions of the method are passed on.
	/// </summary>
	public static object Call(string typeDotMethod, params string[] args)
	{
		int dot = typeDotMethod.IndexOf('.');
		Type type;
		var target = Target(typeDotMethod.Substring(0, dot), out type);
		var name = typeDotMethod.Substring(dot + 1);
		foreach (var method in type.GetMethods(Members).Where(m => m.Name == name))
		{
			var parameters = method.GetParameters();
			if (args.Length > parameters.Length || args.Length < parameters.Count(p => !p.IsOptional))
				continue;
			object[] values;
			try
			{
				values = parameters.Select((p, i) => i < args.Length ? Convert(args[i], p.ParameterType) : p.DefaultValue).ToArray();
			}
			catch (Exception)
			{
				continue;
			}
			if (!method.IsStatic && target == null)
				throw new Exception("no live " + type.Name);
			try
			{
				return method.Invoke(method.IsStatic ? null : target, values);
			}
			catch (TargetInvocationException e)
			{
				ExceptionDispatchInfo.Capture(e.InnerException).Throw();
			}
		}
		throw new Exception("no method " + typeDotMethod + " for " + args.Length + " argument(s)");
	}

	/// <summary>
	/// The GameObject named by "Type.field" (a field, or else a child or descendant, of the first or
	/// n-th live object of that type) or by a path of names from a root ("Canvas/MenuView/NewGame").
	/// </summary>
	public static GameObject Widget(string spec)
	{
		int dot = spec.IndexOf('.');
		int slash = spec.IndexOf('/');
		if (dot < 0 || (slash >= 0 && slash < dot))
		{
			var names = spec.Split('/');
			var roots = Headless.LiveObjects().OfType<GameObject>().Where(g => g.transform.parent == null).Select(g => g.transform);
			var found = Descend(Pick(roots, names[0]), names.Skip(1));
			if (found == null)
				throw new Exception("nothing at " + spec);
			return found.gameObject;
		}
		Type type;
		var target = Target(spec.Substring(0, dot), out type);
		if (target == null)
			throw new Exception("no live " + type.Name);
		var member = spec.Substring(dot + 1);
		FieldInfo field = null;
		for (var t = type; field == null && t != null; t = t.BaseType)
			field = t.GetField(member, Members);
		// Without such a field, a child of that path under the object, or else the first of that name below it.
		var child = field == null && target is Component ? Descend(((Component)target).transform, member.Split('/')) ?? Below(((Component)target).transform, member) : null;
		if (field == null && child == null)
			throw new Exception("no field or child " + spec);
		var value = field != null ? field.GetValue(target) : child.gameObject;
		var component = value as Component;
		var go = component != null ? component.gameObject : value as GameObject;
		if (go == null)
			throw new Exception(spec + " is empty");
		return go;
	}

	static string Click(string spec)
	{
		var button = Widget(spec).GetComponent<Button>();
		if (button == null)
			return "no button at " + spec;
		var why = WhyNotPressable(button);
		if (why != null)
			return "not pressed: " + why;
		button.onClick.Invoke();
		return string.Empty;
	}

	static GameObject hovered;

	/// <summary>
	/// The pointer leaves the object it was over and enters this one (none: it only leaves), as the
	/// pointer's enter and exit triggers see it.
	/// </summary>
	static void Hover(GameObject target)
	{
		foreach (var (go, type) in new[] { (hovered, EventTriggerType.PointerExit), (target, EventTriggerType.PointerEnter) })
			if (go != null)
				foreach (var trigger in go.GetComponents<EventTrigger>())
					foreach (var entry in trigger.triggers.Where(e => e.eventID == type))
						entry.callback.Invoke(new PointerEventData(EventSystem.current));
		hovered = target;
	}

	/// <summary>
	/// The left button held down at one screen point, the pointer moved to the other over ten frames,
	/// and the button released.
	/// </summary>
	static void Drag(Vector3 from, Vector3 to)
	{
		Input.SetMousePosition(from);
		Input.HoldMouseButton(0);
		for (int i = 0; i <= 10; i++)
		{
			Headless.Frame();
			Input.SetMousePosition(Vector3.Lerp(from, to, (i + 1) / 10f));
		}
		Input.ReleaseMouseButton(0);
	}

	static string Set(string spec, string value)
	{
		var go = Widget(spec);
		var input = go.GetComponent<InputField>();
		var slider = go.GetComponent<Slider>();
		var toggle = go.GetComponent<Toggle>();
		var dropdown = go.GetComponent<Dropdown>();
		if (input != null) input.text = value;
		else if (slider != null) slider.value = Number(value);
		else if (toggle != null) toggle.isOn = bool.Parse(value);
		else if (dropdown != null) dropdown.value = int.Parse(value);
		else return "no field at " + spec;
		return string.Empty;
	}

	/// <summary>
	/// The open windows, then every active view on the canvas with its texts, buttons and fields.
	/// </summary>
	static string Show()
	{
		var ui = UIManager.instance;
		var sb = new StringBuilder();
		var open = ui.DebugGetOpenWindows().Trim().Replace(Environment.NewLine, ", ");
		sb.AppendLine("open windows: " + (open.Length > 0 ? open : "none"));
		sb.AppendLine("ui state: " + ui.state + ", game state: " + GameManager.instance.state);
		// The board moves under the still camera: its offset is what the view shows.
		var board = GameManager.instance.transform.position;
		sb.AppendLine("board at " + board.x.ToString("0.##", CultureInfo.InvariantCulture) + " " + board.y.ToString("0.##", CultureInfo.InvariantCulture));
		foreach (Transform view in ui.canvas.transform)
		{
			if (!view.gameObject.activeInHierarchy)
				continue;
			sb.AppendLine("[" + view.name + "]");
			ShowTree(view, sb);
		}
		return sb.ToString().TrimEnd();
	}

	static void ShowTree(Transform node, StringBuilder sb)
	{
		var go = node.gameObject;
		var button = go.GetComponent<Button>();
		var input = go.GetComponent<InputField>();
		var slider = go.GetComponent<Slider>();
		var toggle = go.GetComponent<Toggle>();
		var dropdown = go.GetComponent<Dropdown>();
		var text = go.GetComponent<Text>();
		if (button != null)
		{
			var labels = new List<string>();
			Labels(node, labels);
			sb.AppendLine("  button " + PathOf(node) + (labels.Count > 0 ? " \"" + string.Join(" | ", labels) + "\"" : string.Empty)
				+ ": " + (WhyNotPressable(button) ?? "pressable") + At(node));
		}
		else if (go.GetComponent<Draggable>() is Draggable drag && drag.isActiveAndEnabled && At(node).Length > 0)
			sb.AppendLine("  draggable " + PathOf(node) + At(node));
		else if (input != null) sb.AppendLine("  field " + PathOf(node) + " = \"" + input.text + "\"");
		else if (slider != null) sb.AppendLine("  slider " + PathOf(node) + " = " + slider.value + " (" + slider.minValue + ".." + slider.maxValue + ")");
		else if (toggle != null) sb.AppendLine("  toggle " + PathOf(node) + " = " + toggle.isOn);
		else if (dropdown != null) sb.AppendLine("  dropdown " + PathOf(node) + " = " + dropdown.value + " of " + dropdown.options.Count);
		else if (text != null && text.enabled && !string.IsNullOrEmpty(text.text)) sb.AppendLine("  text " + node.name + ": " + text.text.Replace("\n", " / "));
		// A button's label is already shown with the button.
		if (button != null)
			return;
		foreach (Transform child in node)
			if (child.gameObject.activeSelf)
				ShowTree(child, sb);
	}

	/// <summary>
	/// " at x,y": the screen point of a rectangle's middle, for `drag`; nothing for an object of no size.
	/// </summary>
	static string At(Transform node)
	{
		var rect = node as RectTransform;
		if (rect == null || rect.sizeDelta.x == 0)
			return string.Empty;
		return " at " + Mathf.RoundToInt(rect.position.x + Screen.width / 2f) + "," + Mathf.RoundToInt(rect.position.y + Screen.height / 2f);
	}

	static void Labels(Transform node, List<string> labels)
	{
		var text = node.GetComponent<Text>();
		if (text != null && text.enabled && !string.IsNullOrEmpty(text.text))
			labels.Add(text.text.Replace("\n", " / "));
		foreach (Transform child in node)
			if (child.gameObject.activeSelf)
				Labels(child, labels);
	}

	static string WhyNotPressable(Button button)
	{
		if (!button.gameObject.activeInHierarchy) return "hidden";
		if (!button.enabled) return "disabled";
		if (!button.interactable) return "not interactable";
		for (var t = button.transform; t != null; t = t.parent)
		{
			var group = t.GetComponent<CanvasGroup>();
			if (group != null && !group.blocksRaycasts) return "its window is closing";
		}
		return null;
	}

	/// <summary>
	/// Names from the root; "name#k" marks the k-th of children sharing a name.
	/// </summary>
	static string PathOf(Transform node)
	{
		if (node.parent == null)
			return node.name;
		var same = node.parent.Cast<Transform>().Where(c => c.name == node.name).ToList();
		return PathOf(node.parent) + "/" + node.name + (same.Count > 1 ? "#" + same.IndexOf(node) : string.Empty);
	}

	static Transform Descend(Transform node, IEnumerable<string> names)
	{
		foreach (var name in names)
			if (node != null)
				node = Pick(node.Cast<Transform>(), name);
		return node;
	}

	static Transform Below(Transform node, string name)
	{
		foreach (Transform child in node)
		{
			var found = child.name == name ? child : Below(child, name);
			if (found != null)
				return found;
		}
		return null;
	}

	static Transform Pick(IEnumerable<Transform> nodes, string name)
	{
		var parts = name.Split('#');
		return nodes.Where(t => t.name == parts[0]).ElementAtOrDefault(parts.Length > 1 ? int.Parse(parts[1]) : 0);
	}

	static object Target(string typeSpec, out Type type)
	{
		var parts = typeSpec.Split('#');
		var name = parts[0];
		type = typeof(Runner).Assembly.GetTypes().OrderBy(t => t.IsNested).FirstOrDefault(t => t.Name == name || t.FullName == name);
		if (type == null)
			throw new Exception("no type " + name);
		int index = parts.Length > 1 ? int.Parse(parts[1]) : 0;
		var found = type;
		return Headless.LiveObjects().Where(o => found.IsInstanceOfType(o)).ElementAtOrDefault(index);
	}

	static object Convert(string value, Type type)
	{
		if (type == typeof(string)) return value;
		if (type.IsEnum) return Enum.Parse(type, value, true);
		if (type == typeof(bool)) return bool.Parse(value);
		return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
	}

	static float Number(string value)
	{
		return float.Parse(value, CultureInfo.InvariantCulture);
	}
}
