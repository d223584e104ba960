// Stand-in for the Unity engine's UnityEngine.EventSystems (EventSystem, pointer event data, EventTrigger,
// the handler interfaces): the runner calls handlers directly, raycasts test each graphic's
// rectangle (headless, written from the game's calls); not the engine's code.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
	public class UIBehaviour : MonoBehaviour { }

	public class BaseEventData
	{
		public BaseEventData(EventSystem eventSystem) { }
	}

	public class PointerEventData : BaseEventData
	{
		public Vector2 position;
		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
	}

	public struct RaycastResult
	{
		public GameObject gameObject;
	}

	public class EventSystem : UIBehaviour
	{
		public GameObject currentSelectedGameObject;

		public static EventSystem current
		{
			get { return FindObjectOfType<EventSystem>() ?? new GameObject("EventSystem").AddComponent<EventSystem>(); }
		}

		// The mouse is the only pointer: it is over the UI when some graphic there takes the raycast.
		public bool IsPointerOverGameObject(int pointerId)
		{
			var hits = new List<RaycastResult>();
			RaycastAll(new PointerEventData(this) { position = Input.mousePosition }, hits);
			return hits.Count > 0;
		}

		// Every live graphic whose rectangle holds the point and whose groups block raycasts, topmost
		// (last in tree order) first.
		public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
		{
			raycastResults.Clear();
			var hits = new List<GameObject>();
			foreach (Object o in Headless.LiveObjects())
				if (o is UI.Graphic g && g.isActiveAndEnabled && g.transform is RectTransform rt && Blocks(rt)
					&& RectTransformUtility.RectangleContainsScreenPoint(rt, eventData.position, null)
					&& !hits.Contains(g.gameObject)) hits.Add(g.gameObject);
			hits.Sort((a, b) => Compare(b.transform, a.transform));
			raycastResults.AddRange(hits.Select(go => new RaycastResult { gameObject = go }));
		}

		static bool Blocks(Transform t)
		{
			for (; t != null; t = t.parent)
				if (t.gameObject.GetComponent<CanvasGroup>() is CanvasGroup cg && !cg.blocksRaycasts) return false;
			return true;
		}

		// Tree order: compares the paths of sibling indexes from the root.
		static int Compare(Transform a, Transform b)
		{
			List<int> pa = Path(a), pb = Path(b);
			for (int i = 0; i < Math.Min(pa.Count, pb.Count); i++) if (pa[i] != pb[i]) return pa[i].CompareTo(pb[i]);
			return pa.Count.CompareTo(pb.Count);
		}
		static List<int> Path(Transform t)
		{
			var path = new List<int>();
			for (; t != null; t = t.parent) path.Insert(0, t.parent == null ? Headless.RootIndex(t.gameObject) : t.GetSiblingIndex());
			return path;
		}
	}

	public enum EventTriggerType { PointerEnter, PointerExit, PointerDown, PointerUp, PointerClick, Drag, Drop, BeginDrag, EndDrag }

	public class EventTrigger : MonoBehaviour
	{
		[Serializable] public class TriggerEvent : UnityEvent<BaseEventData> { }
		[Serializable]
		public class Entry
		{
			public EventTriggerType eventID = EventTriggerType.PointerClick;
			public TriggerEvent callback = new TriggerEvent();
		}
		public List<Entry> triggers = new List<Entry>();
	}

	public interface IEventSystemHandler { }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
	public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
	public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
	public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
}
