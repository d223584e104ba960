// Stand-in for the Unity engine's serialization as Instantiate and scene loading use it: deep copies of
// object trees and the blank objects a scene file would have bound (headless, written from the game's
// calls); not the engine's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;

#pragma warning disable SYSLIB0050 // the serializable marks are what the engine's serializer reads

namespace UnityEngine
{
	internal static class Cloner
	{
		static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

		static bool Engine(Type t) { return t.Namespace != null && t.Namespace.StartsWith("UnityEngine"); }

		// Fields the engine would serialize: the game's public or [SerializeField] ones of a serializable
		// type, and every field of the stand-in's own types that is not [NonSerialized].
		internal static FieldInfo[] Fields(Type type)
		{
			if (fieldCache.TryGetValue(type, out FieldInfo[] found)) return found;
			var list = new List<FieldInfo>();
			for (Type k = type; k != null && k != typeof(object); k = k.BaseType)
				foreach (FieldInfo f in k.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if ((f.Attributes & FieldAttributes.NotSerialized) != 0 || f.IsInitOnly) continue;
					if (Engine(k) || ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && Serializable(f.FieldType))) list.Add(f);
				}
			return fieldCache[type] = list.ToArray();
		}

		static bool Marked(Type t) { return (t.Attributes & TypeAttributes.Serializable) != 0; }

		static bool Serializable(Type t)
		{
			if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
			return t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
				|| (Marked(t) && !t.IsAbstract && !t.IsInterface && !typeof(Delegate).IsAssignableFrom(t) && !t.IsGenericType)
				|| typeof(UnityEventBase).IsAssignableFrom(t);
		}

		internal static Object Clone(Object original)
		{
			GameObject root = original as GameObject ?? (original as Component)?.gameObject;
			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			if (root == null)
			{
				Object asset = (Object)Activator.CreateInstance(original.GetType(), true);
				CopyFields(original, asset, map, 0);
				asset.name = original.name + "(Clone)";
				return asset;
			}
			var pairs = new List<(Component, Component)>();
			bool wasBuilding = Headless.building;
			Headless.building = true;
			GameObject copy;
			try
			{
				copy = CopyTree(root, null, map, pairs);
				copy.name = root.name + "(Clone)";
				foreach (var (from, to) in pairs)
				{
					CopyFields(from, to, map, 0);
					if (from is Behaviour b) ((Behaviour)to).enabledFlag = b.enabledFlag;
				}
			}
			finally { Headless.building = wasBuilding; }
			Headless.Refresh(copy);
			return map[original];
		}

		static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
		{
			GameObject go = new GameObject(src.name);
			go.activeSelfFlag = src.activeSelfFlag;
			map[src] = go;
			if (src.transform is RectTransform) go.transform.ReplaceBy(new RectTransform());
			if (parent != null) { go.transform.parentT = parent; parent.children.Add(go.transform); }
			foreach (Component c in src.components)
			{
				if (c.dead) continue;
				Component n = c is Transform ? go.transform : (Component)Activator.CreateInstance(c.GetType(), true);
				if (!(c is Transform)) go.Attach(n);
				map[c] = n;
				pairs.Add((c, n));
			}
			foreach (Transform child in src.transform.children) CopyTree(child.gameObject, go.transform, map, pairs);
			return go;
		}

		static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth)
		{
			foreach (FieldInfo f in Fields(from.GetType())) f.SetValue(to, CopyValue(f.GetValue(from), f.FieldType, map, depth));
		}

		// What the engine's serializer gives for a null: "" for strings, empty lists and arrays, a default
		// instance of a [Serializable] class (its own nulls filled the same way, ten levels deep at most).
		static object Blank(Type t, int depth)
		{
			if (t == typeof(string)) return "";
			if (t.IsArray) return Serializable(t) ? Array.CreateInstance(t.GetElementType(), 0) : null;
			if (typeof(Object).IsAssignableFrom(t) || !Serializable(t) || t.IsValueType || depth >= 10) return null;
			object o = New(t);
			FillDefaults(o, depth + 1);
			return o;
		}
		static object New(Type t)
		{
			return t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
		}
		static void FillDefaults(object obj, int depth)
		{
			foreach (FieldInfo f in Fields(obj.GetType()))
				if (f.GetValue(obj) == null) f.SetValue(obj, Blank(f.FieldType, depth));
		}

		static object CopyValue(object v, Type declared, Dictionary<Object, Object> map, int depth)
		{
			if (v == null) return Blank(declared, depth);
			if (v is string) return v;
			if (v is Object o) return map.TryGetValue(o, out Object n) ? n : o;
			Type t = v.GetType();
			if (t.IsValueType) return v;
			if (v is UnityEventBase e) return e.Fresh();
			if (v is Array a)
			{
				Array r = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) r.SetValue(CopyValue(a.GetValue(i), t.GetElementType(), map, depth), i);
				return r;
			}
			if (v is IList list && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList r = (IList)Activator.CreateInstance(t);
				foreach (object item in list) r.Add(CopyValue(item, t.GetGenericArguments()[0], map, depth));
				return r;
			}
			if (!Marked(t) || depth >= 10) return v;
			object copy = New(t);
			CopyFields(v, copy, map, depth + 1);
			return copy;
		}

		// After a scene is built, as if read from a scene file: each unset serialized reference of an engine
		// type gets a blank object of its own (references to the game's own classes are the scene's
		// business), and other nulls get the serializer's defaults.
		internal static void FillBlanks(List<Component> built)
		{
			foreach (Component owner in built)
			{
				if (owner.dead || Engine(owner.GetType())) continue;
				foreach (FieldInfo f in Fields(owner.GetType()))
				{
					Type ft = f.FieldType;
					if (!typeof(Object).IsAssignableFrom(ft))
					{
						if (f.GetValue(owner) == null) f.SetValue(owner, Blank(ft, 0));
						continue;
					}
					if (!typeof(Object).IsAssignableFrom(ft) || ft.IsAbstract || !(ft == typeof(GameObject) || Engine(ft)) || Engine(f.DeclaringType) || !((f.GetValue(owner) as Object) is null)) continue;
					Object blank;
					if (ft == typeof(GameObject) || typeof(Component).IsAssignableFrom(ft))
					{
						GameObject go = new GameObject(f.Name);
						if (owner.transform is RectTransform) go.AddComponent<RectTransform>();
						go.transform.SetParent(owner.transform, false);
						blank = ft == typeof(GameObject) ? go : go.GetComponent(ft) ?? go.AddComponent(ft);
					}
					else
					{
						if (ft.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null) continue;
						blank = (Object)Activator.CreateInstance(ft, true);
						blank.name = f.Name;
					}
					f.SetValue(owner, blank);
				}
			}
		}
	}
}
