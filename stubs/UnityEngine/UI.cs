// Stand-in for the Unity engine's UnityEngine.Events and UnityEngine.UI (events, Graphic, Text, Image,
// Selectable and its controls, ScrollRect, VerticalLayoutGroup, CanvasScaler): state and change events,
// no drawing (headless, written from the game's calls); not the engine's code.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	[Serializable]
	public abstract class UnityEventBase
	{
		internal List<Delegate> listeners = new List<Delegate>();

		// Listeners added at run time are not copied: an instantiated object gets an empty event.
		internal UnityEventBase Fresh() { return (UnityEventBase)Activator.CreateInstance(GetType(), true); }
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) { listeners.Add(call); }
		/// <summary>
		/// Runs only the listeners added in code; Unity's Invoke also runs those saved with the
		/// scene in the editor.
		/// </summary>
		public void Invoke() { foreach (UnityAction a in listeners.ToArray()) a(); }
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
		public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in listeners.ToArray()) a(arg0); }
	}
}

namespace UnityEngine.UI
{
	using UnityEngine.Events;

	public class Graphic : UIBehaviour
	{
		public Color color = Color.white;
	}
	public class MaskableGraphic : Graphic { }

	[RequireComponent(typeof(RectTransform))]
	public class Text : MaskableGraphic
	{
		public string text = "";
		public FontStyle fontStyle;
	}

	[RequireComponent(typeof(RectTransform))]
	public class Image : MaskableGraphic
	{
		public enum Type { Simple, Sliced, Tiled, Filled }
		public Sprite sprite;
		public Type type;
	}

	[Serializable]
	public struct ColorBlock
	{
		public Color normalColor, pressedColor;
	}
	[Serializable]
	public struct SpriteState
	{
		public Sprite pressedSprite, disabledSprite;
	}

	public class Selectable : UIBehaviour
	{
		public bool interactable = true;
		public ColorBlock colors = new ColorBlock { normalColor = Color.white, pressedColor = Color.white };
		public SpriteState spriteState;
	}

	public class Button : Selectable
	{
		[Serializable] public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick = new ButtonClickedEvent();
	}

	public class Toggle : Selectable
	{
		[Serializable] public class ToggleEvent : UnityEvent<bool> { }
		public ToggleEvent onValueChanged = new ToggleEvent();
		[SerializeField] bool on;
		public bool isOn
		{
			get { return on; }
			set { if (on == value) return; on = value; onValueChanged.Invoke(value); }
		}
	}

	public class Slider : Selectable
	{
		[Serializable] public class SliderEvent : UnityEvent<float> { }
		public SliderEvent onValueChanged = new SliderEvent();
		[SerializeField] float low, high = 1f, current;
		public bool wholeNumbers;
		public float minValue { get { return low; } set { low = value; this.value = current; } }
		public float maxValue { get { return high; } set { high = value; this.value = current; } }
		public float value
		{
			get { return current; }
			set
			{
				float v = Mathf.Clamp(wholeNumbers ? Mathf.Round(value) : value, low, high);
				if (v == current) return;
				current = v;
				onValueChanged.Invoke(v);
			}
		}
	}

	public class InputField : Selectable
	{
		[Serializable] public class OnChangeEvent : UnityEvent<string> { }
		public OnChangeEvent onValueChanged = new OnChangeEvent();
		public int characterLimit;
		[SerializeField] string content = "";
		public string text
		{
			get { return content; }
			set
			{
				string v = value ?? "";
				if (characterLimit > 0 && v.Length > characterLimit) v = v.Substring(0, characterLimit);
				if (v == content) return;
				content = v;
				onValueChanged.Invoke(v);
			}
		}
	}

	public class Dropdown : Selectable
	{
		[Serializable]
		public class OptionData
		{
			public string text;
			public OptionData() { }
			public OptionData(string text) { this.text = text; }
		}
		[Serializable] public class DropdownEvent : UnityEvent<int> { }
		public DropdownEvent onValueChanged = new DropdownEvent();
		public List<OptionData> options = new List<OptionData>();
		[SerializeField] Text caption;
		[SerializeField] int current;

		// The label showing the chosen option; a child of its own when the scene gave none.
		public Text captionText
		{
			get
			{
				// Unity returns null here when no caption was assigned; this stub makes a child
				// named Label and keeps it.
				if (caption == null)
				{
					var go = new GameObject("Label");
					go.transform.SetParent(transform, false);
					caption = go.AddComponent<Text>();
				}
				return caption;
			}
			set { caption = value; }
		}
		public int value
		{
			get { return current; }
			set
			{
				int v = Mathf.Clamp(value, 0, Math.Max(0, options.Count - 1));
				if (v == current) return;
				current = v;
				RefreshShownValue();
				onValueChanged.Invoke(v);
			}
		}
		public void RefreshShownValue() { if (current < options.Count) captionText.text = options[current].text; }
	}

	/// <summary>
	/// Empty: there is no content, viewport or scroll position as Unity's ScrollRect has, and
	/// nothing scrolls.
	/// </summary>
	public class ScrollRect : UIBehaviour { }

	// Stacks its active children from its top edge down, each frame (no padding, no child sizing).
	public class VerticalLayoutGroup : UIBehaviour
	{
		public float spacing;
		void LateUpdate()
		{
			float y = ((RectTransform)transform).sizeDelta.y / 2f;
			foreach (Transform child in transform)
				if (child.gameObject.activeSelf && child is RectTransform rt)
				{
					rt.localPosition = new Vector3(0f, y - rt.sizeDelta.y / 2f, 0f);
					y -= rt.sizeDelta.y + spacing;
				}
		}
	}

	public class CanvasScaler : UIBehaviour
	{
		/// <summary>
		/// Holds values only; nothing here rescales the canvas as Unity's CanvasScaler does.
		/// </summary>
		public float scaleFactor = 1f, referencePixelsPerUnit = 100f, dynamicPixelsPerUnit = 1f;
	}
}
