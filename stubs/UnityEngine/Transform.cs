// Stand-in for the Unity engine's Transform, RectTransform and RectTransformUtility (headless, flat maths:
// position = parent's position + localPosition, no rotation or scale; on the canvas a unit is a pixel and
// (0, 0) the middle of the screen), written from the game's calls; not the engine's code.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		[NonSerialized] internal Transform parentT;
		[NonSerialized] internal List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Vector3 localScale = new Vector3(1f, 1f, 1f);
		public Vector3 eulerAngles;

		public Vector3 position
		{
			get { return parentT == null ? localPosition : parentT.position + localPosition; }
			set { localPosition = parentT == null ? value : value - parentT.position; }
		}
		public Transform parent { get { return parentT; } set { SetParent(value, true); } }
		public Transform root { get { return parentT == null ? this : parentT.root; } }
		public Transform GetChild(int index) { return children[index]; }

		public void SetParent(Transform p) { SetParent(p, true); }
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (ReferenceEquals(p, parentT)) return;
			Vector3 world = position;
			parentT?.children.Remove(this);
			parentT = p;
			p?.children.Add(this);
			if (worldPositionStays) position = world;
			Headless.Refresh(gameObject);
		}

		public Transform Find(string path)
		{
			Transform t = this;
			foreach (string part in path.Split('/'))
			{
				t = t.children.Find(c => c.name == part);
				if (t == null) return null;
			}
			return t;
		}

		/// <summary>
		/// A transform without a parent gives 0 here, and SetSiblingIndex leaves it alone, while
		/// Unity orders root objects within their scene.
		/// </summary>
		public int GetSiblingIndex() { return parentT == null ? 0 : parentT.children.IndexOf(this); }
		public void SetSiblingIndex(int index)
		{
			if (parentT == null) return;
			parentT.children.Remove(this);
			parentT.children.Insert(Math.Max(0, Math.Min(index, parentT.children.Count)), this);
		}
		public void DetachChildren() { foreach (Transform c in children.ToArray()) c.SetParent(null); }
		public void SetAsFirstSibling() { SetSiblingIndex(0); }
		public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

		/// <summary>
		/// Adds the angles axis by axis, where Unity composes the turn with the current rotation
		/// about the transform's own axes, so the angles can differ once more than one axis has
		/// turned.
		/// </summary>
		public void Rotate(Vector3 eulers) { eulerAngles += eulers; }
		public Vector3 TransformPoint(Vector3 point) { return position + point; }

		public IEnumerator GetEnumerator() { return new List<Transform>(children).GetEnumerator(); }

		// Swaps this transform for another (AddComponent<RectTransform>), keeping place, parent and children.
		internal void ReplaceBy(Transform t)
		{
			t.parentT = parentT;
			if (parentT != null) parentT.children[parentT.children.IndexOf(this)] = t;
			t.children = children;
			foreach (Transform c in children) c.parentT = t;
			t.localPosition = localPosition;
			t.localScale = localScale;
			t.eulerAngles = eulerAngles;
			GameObject go = gameObject;
			go.components[0] = t;
			t.gameObject = go;
			dead = true;
		}
	}

	public class RectTransform : Transform
	{
		public Vector2 anchoredPosition
		{
			get { return localPosition; }
			set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
		}
		public Vector2 sizeDelta;
		public Vector2 anchorMin, anchorMax, pivot = new Vector2(0.5f, 0.5f);

		/// <summary>
		/// Always centred, whatever the pivot or anchors; Unity's rect starts at minus pivot times
		/// size, and its size equals sizeDelta only when the anchors meet.
		/// </summary>
		public Rect rect { get { return new Rect(-sizeDelta.x / 2f, -sizeDelta.y / 2f, sizeDelta.x, sizeDelta.y); } }
		// Offsets of the corners from the anchors; with the anchors kept together they follow size and place.
		public Vector2 offsetMin
		{
			get { return anchoredPosition - new Vector2(sizeDelta.x * pivot.x, sizeDelta.y * pivot.y); }
			set { Vector2 d = value - offsetMin; sizeDelta = sizeDelta - d; anchoredPosition = anchoredPosition + new Vector2(d.x * (1f - pivot.x), d.y * (1f - pivot.y)); }
		}
		public Vector2 offsetMax
		{
			get { return anchoredPosition + new Vector2(sizeDelta.x * (1f - pivot.x), sizeDelta.y * (1f - pivot.y)); }
			set { Vector2 d = value - offsetMax; sizeDelta = sizeDelta + d; anchoredPosition = anchoredPosition + new Vector2(d.x * pivot.x, d.y * pivot.y); }
		}
	}

	public static class RectTransformUtility
	{
		public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
		{
			Vector3 p = rect.position;
			Rect r = rect.rect;
			float dx = screenPoint.x - Screen.width / 2f - p.x, dy = screenPoint.y - Screen.height / 2f - p.y;
			return dx >= r.x && dx < r.x + r.width && dy >= r.y && dy < r.y + r.height;
		}
		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
		{
			Vector3 p = rect.position;
			localPoint = new Vector2(screenPoint.x - Screen.width / 2f - p.x, screenPoint.y - Screen.height / 2f - p.y);
			return true;
		}
	}
}
