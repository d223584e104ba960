// Stand-in for the Unity engine's built-in components and assets (Camera, Canvas, CanvasGroup, renderers,
// colliders, audio, Animator, Sprite, Texture2D, TextAsset, Material) and Resources loading from the
// folder beside the build (headless, written from the game's calls); not the engine's code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float orthographicSize = 5f;
		public static Camera main { get { return FindObjectOfType<Camera>(); } }

		float Scale { get { return orthographicSize * 2f / Screen.height; } }
		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3((p.x - Screen.width / 2f) * Scale + c.x, (p.y - Screen.height / 2f) * Scale + c.y, p.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3((p.x - c.x) / Scale + Screen.width / 2f, (p.y - c.y) / Scale + Screen.height / 2f, p.z - c.z);
		}
	}

	public class Canvas : Behaviour
	{
		public Camera worldCamera { get; set; }
		public Rect pixelRect { get { return new Rect(0f, 0f, Screen.width, Screen.height); } }
	}

	public class CanvasGroup : Behaviour
	{
		public float alpha = 1f;
		public bool blocksRaycasts = true;
	}

	public class Material : Object
	{
		public Color color = Color.white;
	}

	public class Renderer : Component
	{
		public Material material = new Material();
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
	}

	public class Collider2D : Behaviour { }
	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = new Vector2(1f, 1f);
	}

	public class Animator : Behaviour
	{
		public string state;
		// The clips that the animation asset held; Play runs the one of that name and sends its events.
		public List<AnimationClip> clips = new List<AnimationClip>();
		AnimationClip playing;
		float playTime;
		int nextEvent;

		public void Play(string stateName)
		{
			state = stateName;
			playing = clips.Find(clip => clip.name == stateName);
			playTime = 0;
			nextEvent = 0;
		}

		void Update()
		{
			if (playing == null) return;
			playTime += Time.deltaTime;
			while (playing != null && nextEvent < playing.events.Count && playing.events[nextEvent].time <= playTime)
			{
				string function = playing.events[nextEvent++].functionName;
				foreach (MonoBehaviour behaviour in gameObject.GetComponents<MonoBehaviour>()) Headless.Send(behaviour, function);
			}
		}
	}

	public class AnimationClip : Object
	{
		public List<AnimationEvent> events = new List<AnimationEvent>();
	}

	public class AnimationEvent
	{
		public float time;
		public string functionName;
	}

	public class Texture2D : Object { }

	public class Sprite : Object { }

	public class TextAsset : Object
	{
		public string text { get; private set; }
		public TextAsset() { }
		public TextAsset(string text) { this.text = text; }
	}

	public class AudioClip : Object
	{
		public float length { get; internal set; }
	}

	// No sound: keeps its state; time runs while playing and stops at the clip's end.
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public float time;
		public bool isPlaying { get; private set; }
		public void Play() { isPlaying = clip != null; }
		public void Stop() { isPlaying = false; time = 0f; }
		public void Pause() { isPlaying = false; }
		void Update()
		{
			if (!isPlaying) return;
			time += Time.deltaTime;
			if (time < clip.length) return;
			isPlaying = false;
			time = 0f;
		}
	}

	public static class Resources
	{
		static readonly Dictionary<string, Object[]> cache = new Dictionary<string, Object[]>();
		static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

		public static Object Load(string path)
		{
			string dir = Path.Combine(Root, Path.GetDirectoryName(path) ?? "");
			if (!Directory.Exists(dir)) return null;
			string file = Directory.GetFiles(dir).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == Path.GetFileName(path));
			return file == null ? null : Assets(file)[0];
		}

		public static Object[] LoadAll(string path)
		{
			string dir = Path.Combine(Root, path);
			if (!Directory.Exists(dir)) return new Object[0];
			return Directory.GetFiles(dir, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal).SelectMany(Assets).ToArray();
		}

		// The assets of one file: text, a texture (the file's main asset, which Load returns) and its sprite, or a sound.
		static Object[] Assets(string file)
		{
			if (cache.TryGetValue(file, out Object[] found)) return found;
			string name = Path.GetFileNameWithoutExtension(file);
			Object[] assets;
			switch (Path.GetExtension(file).ToLowerInvariant())
			{
				case ".png":
					assets = new Object[] { new Texture2D { name = name }, new Sprite { name = name } };
					break;
				case ".wav":
					assets = new Object[] { new AudioClip { name = name, length = WavLength(File.ReadAllBytes(file)) } };
					break;
				default:
					assets = new Object[] { new TextAsset(File.ReadAllText(file)) { name = name } };
					break;
			}
			return cache[file] = assets;
		}

		// Seconds of sound: the data chunk's size over the format's bytes per second.
		static float WavLength(byte[] wav)
		{
			int byteRate = 0;
			for (int at = 12; at + 8 <= wav.Length;)
			{
				string id = System.Text.Encoding.ASCII.GetString(wav, at, 4);
				int size = BitConverter.ToInt32(wav, at + 4);
				if (id == "fmt ") byteRate = BitConverter.ToInt32(wav, at + 16);
				if (id == "data") return byteRate > 0 ? (float)size / byteRate : 0f;
				at += 8 + size + (size & 1);
			}
			return 0f;
		}
	}
}
