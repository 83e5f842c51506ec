// Stand-in for Unity's built-in components that the game reaches: camera, 2D colliders, renderers,
// text, audio and animation. Nothing is drawn or heard; what a component shows is kept so that the
// player can print it, and animation clips call their events' methods at their times.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		const float OrthographicSize = 6.4f;

		/// <summary>The enabled camera tagged "MainCamera".</summary>
		public static Camera main => Runtime.behaviours.OfType<Camera>().FirstOrDefault(c => c.isActiveAndEnabled && c.tag == "MainCamera");

		float PixelsPerUnit => Screen.height / (2f * OrthographicSize);

		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			var c = transform.position;
			return new Vector3(c.x + (p.x - Screen.width / 2f) / PixelsPerUnit, c.y + (p.y - Screen.height / 2f) / PixelsPerUnit, c.z + p.z);
		}

		internal Vector3 WorldToScreenPoint(Vector3 p)
		{
			var c = transform.position;
			return new Vector3((p.x - c.x) * PixelsPerUnit + Screen.width / 2f, (p.y - c.y) * PixelsPerUnit + Screen.height / 2f, p.z - c.z);
		}
	}

	public class Collider2D : Behaviour { }

	public class BoxCollider2D : Collider2D
	{
		[field: SerializeField] public Vector2 offset { get; set; }
		[field: SerializeField] public Vector2 size { get; set; } = new Vector2(1, 1);

		internal bool Holds(Vector2 p)
		{
			Vector3 c = transform.position;
			return Math.Abs(p.x - c.x - offset.x) <= size.x / 2 && Math.Abs(p.y - c.y - offset.y) <= size.y / 2;
		}
	}

	public static class Physics2D
	{
		/// <summary>The first enabled collider on an active object whose box holds the point.</summary>
		public static Collider2D OverlapPoint(Vector2 point)
			=> Runtime.behaviours.OfType<BoxCollider2D>().FirstOrDefault(c => c.isActiveAndEnabled && !c.destroyed && c.Holds(point));
	}

	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, name = texture.name };
	}

	public enum TextureFormat { RGBA32 }

	public class Texture2D : Object
	{
		public int width { get; private set; }
		public int height { get; private set; }
		public Texture2D(int width, int height, TextureFormat format, bool mipChain) { this.width = width; this.height = height; }

		/// <summary>Takes the size from a PNG's header; false when the bytes are not a PNG.</summary>
		public bool LoadImage(byte[] data)
		{
			if (data == null || data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G') return false;
			width = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
			height = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
			return true;
		}
	}

	public class SpriteRenderer : Behaviour
	{
		[field: SerializeField] public Sprite sprite { get; set; }
	}

	public class TextMesh : Component
	{
		[field: SerializeField] public string text { get; set; }
	}

	public class AudioClip : Object { }

	public class AudioSource : Behaviour
	{
		[field: SerializeField] public AudioClip clip { get; set; }
		public void Play() { EngineHost.Say($"music: {clip?.name} playing"); }
		public void Pause() { EngineHost.Say($"music: {clip?.name} paused"); }
	}

	[Serializable]
	public class AnimationEvent
	{
		public float time;
		public string functionName;
	}

	/// <summary>A clip as the scene gives it: a name, a length and its events.</summary>
	public class AnimationClip : Object
	{
		public float length;
		public List<AnimationEvent> events = new List<AnimationEvent>();
		public AnimationClip(string name, float length, params (float time, string function)[] events)
		{
			this.name = name;
			this.length = length;
			this.events.AddRange(events.Select(e => new AnimationEvent { time = e.time, functionName = e.function }));
		}
	}

	/// <summary>Base of Animator and Animation: plays a named clip, firing its events as time passes.
	/// The default clip starts again each time the component is enabled.</summary>
	public abstract class Animated : Behaviour
	{
		public List<AnimationClip> clips = new List<AnimationClip>();
		public string defaultClip;
		AnimationClip playing;
		float elapsed;

		public string lastPlayed { get; private set; }

		protected void PlayClip(string clipName)
		{
			lastPlayed = clipName;
			playing = clips.FirstOrDefault(c => c.name == clipName);
			elapsed = -1;
		}

		internal override void OnEngineEnable() { if (!string.IsNullOrEmpty(defaultClip)) PlayClip(defaultClip); }
		internal override void OnEngineDisable() { playing = null; }

		internal override void Tick(float dt)
		{
			var clip = playing;
			if (clip == null) return;
			float from = elapsed;
			elapsed = from < 0 ? 0 : elapsed + dt;
			foreach (var e in clip.events.ToList())
			{
				if (e.time > from && e.time <= elapsed)
				{
					foreach (var mb in gameObject.components.OfType<MonoBehaviour>().ToList())
						Runtime.Send(mb, e.functionName);
					if (playing != clip || !isActiveAndEnabled) return;
				}
			}
			if (elapsed >= clip.length) playing = null;
		}
	}

	public class Animator : Animated
	{
		public void Play(string stateName) => PlayClip(stateName);
	}

	public class Animation : Animated
	{
		public bool Play(string animation)
		{
			PlayClip(animation);
			return clips.Any(c => c.name == animation);
		}
	}
}
