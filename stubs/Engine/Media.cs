// Stand-in for Unity's textures and sprites, the audio device and the Android host: sound and calls are printed.
using System;
using System.Linq;
using BigGustave;

namespace UnityEngine
{
	public class Texture2D : Object
	{
		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}

		public int width { get; private set; }
		public int height { get; private set; }

		public bool LoadImage(byte[] data)
		{
			// Only the PNG size is read, no pixels are kept, and the result is true whenever
			// Png.Open returns. Unity's LoadImage also decodes JPG data into the texture.
			var png = Png.Open(data);
			width = png.Width;
			height = png.Height;
			return true;
		}

		public void Apply() { }
	}

	public sealed class Sprite : Object
	{
		public Rect rect { get; private set; }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) { return new Sprite { rect = rect }; }
	}

	public sealed class AudioClip : Object { }

	public class AudioSource : Behaviour
	{
		[SerializeField] private float level = 1;

		[field: SerializeField] public AudioClip clip { get; set; }
		[field: SerializeField] public bool loop { get; set; }

		public float volume
		{
			get { return level; }
			set
			{
				level = Mathf.Clamp01(value);
				Say("volume changed");
			}
		}

		public void Play()
		{
			Say("play " + Name(clip) + (loop ? " looped" : ""));
		}

		public void PlayDelayed(float delay)
		{
			Say("play " + Name(clip) + " in " + delay + " s");
		}

		public void PlayOneShot(AudioClip clip)
		{
			Say("play " + Name(clip) + " once");
		}

		public void Stop()
		{
			Say("stop");
		}

		private static string Name(AudioClip clip)
		{
			return clip == null ? "nothing" : clip.name;
		}

		private void Say(string what)
		{
			Debug.LogFormat("[audio {0}] {1} (volume {2:0.##})", name, what, level);
		}
	}

	public class AndroidJavaObject
	{
		private readonly string description;

		public AndroidJavaObject(string className, params object[] args) : this("new " + className + Args(args), true)
		{
			Debug.Log("[android] " + description);
		}

		protected AndroidJavaObject(string description, bool described)
		{
			if (Application.platform != RuntimePlatform.Android)
			{
				throw new Exception("no Java VM on " + Application.platform);
			}
			this.description = description;
		}

		public void Call(string methodName, params object[] args) { Debug.Log("[android] " + description + "." + methodName + Args(args)); }
		public override string ToString() { return description; }

		protected static T Result<T>(string call)
		{
			Debug.Log("[android] " + call);
			// No Java code runs here: any result other than an AndroidJavaObject is default(T), so
			// 0, false or null, rather than a value from the Java side.
			return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(call, true) : default(T);
		}

		protected static string Args(object[] args)
		{
			return "(" + string.Join(", ", args.Select(a => a is string ? "\"" + a + "\"" : a)) + ")";
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className, true) { }

		public T GetStatic<T>(string fieldName) { return Result<T>(this + "." + fieldName); }
		public T CallStatic<T>(string methodName, params object[] args) { return Result<T>(this + "." + methodName + Args(args)); }
	}
}
