// Stand-in for the Unity engine's cameras, sprites, materials, textures, particle systems,
// animators and 2D colliders. Nothing is drawn and no clip plays: each keeps the state that the
// scripts set and read.
using System.Collections.Generic;
using System.Linq;
using System.IO;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float orthographicSize = 5f;
		public Color backgroundColor;

		public static Camera main
		{
			get
			{
				foreach (GameObject go in World.Live())
					if (go.CompareTag("MainCamera") && go.GetComponent<Camera>() != null)
						return go.GetComponent<Camera>();
				return null;
			}
		}

		public float aspect { get { return (float)Screen.width / Screen.height; } }

		/// <summary>
		/// Unlike Unity's, this ignores the camera's rotation and always projects orthographically,
		/// adding p.z to the camera's z.
		/// </summary>
		public Vector3 ViewportToWorldPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3(c.x + (p.x - 0.5f) * 2f * orthographicSize * aspect, c.y + (p.y - 0.5f) * 2f * orthographicSize, c.z + p.z);
		}
	}

	public class Texture
	{
		public int width { get; protected set; }
		public int height { get; protected set; }
	}

	public class Texture2D : Texture
	{
		private readonly Color[] _pixels;

		// A blank texture of the given size.
		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
			_pixels = new Color[width * height];
		}

		// A real JPEG of the pixels, row 0 at the bottom as in Unity.
		public byte[] EncodeToJPG()
		{
			using (Image<Rgba32> image = new Image<Rgba32>(width, height))
			using (MemoryStream stream = new MemoryStream())
			{
				for (int y = 0; y < height; y++)
					for (int x = 0; x < width; x++)
					{
						Color c = _pixels[y * width + x];
						image[x, height - 1 - y] = new Rgba32(c.r, c.g, c.b, c.a);
					}
				image.SaveAsJpeg(stream);
				return stream.ToArray();
			}
		}
	}

	public class Sprite : Object
	{
		private readonly Vector2 _size;

		// A blank sprite of the given size in world units.
		public Sprite(string name, float width, float height) { this.name = name; _size = new Vector2(width, height); }

		/// <summary>
		/// Always centered on the origin, as if the pivot were the sprite's center; Unity places it
		/// by the sprite's pivot.
		/// </summary>
		public Bounds bounds { get { return new Bounds(Vector3.zero, _size); } }
	}

	public class Material : Object
	{
		public Vector2 mainTextureOffset;
		public Material(Material source) { name = source.name; mainTextureOffset = source.mainTextureOffset; }
		public Material(string name) { this.name = name; }
	}

	public class Renderer : Component
	{
		private Material _material;
		private bool _ownMaterial;
		public bool enabled = true;
		public string sortingLayerName;
		public int sortingOrder;

		public Material sharedMaterial { get { return _material; } set { _material = value; _ownMaterial = false; } }

		// Reading material gives this renderer its own copy, as in Unity.
		public Material material
		{
			get
			{
				if (!_ownMaterial) _material = _material == null ? new Material("Default") : new Material(_material);
				_ownMaterial = true;
				return _material;
			}
			set { _material = value; _ownMaterial = true; }
		}

		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;

		public override Bounds bounds
		{
			get
			{
				// Scale only: rotation is ignored here, while Unity's bounds enclose the rotated
				// sprite.
				Vector3 size = sprite == null ? Vector3.zero : Vector3.Scale(sprite.bounds.size, transform.lossyScale);
				return new Bounds(transform.position, new Vector3(Mathf.Abs(size.x), Mathf.Abs(size.y), Mathf.Abs(size.z)));
			}
		}
	}

	public class ParticleSystem : Component
	{
		/// <summary>
		/// Starts stopped, unlike Unity, where a system plays on awake by default; Stop ends it at
		/// once, while Unity's isStopped stays false until emitted particles die.
		/// </summary>
		private bool _playing;
		public bool isStopped { get { return !_playing; } }
		public void Play() { _playing = true; }
		public void Stop() { _playing = false; }
	}

	// Keeps the parameters; a trigger reads as a bool until it is reset.
	public class Animator : Behaviour
	{
		private Dictionary<string, object> _parameters = new Dictionary<string, object>();

		internal override void Cloned() { _parameters = new Dictionary<string, object>(_parameters); }

		public void SetTrigger(string name) { _parameters[name] = true; }
		public void ResetTrigger(string name) { _parameters[name] = false; }
		public void SetBool(string name, bool value) { _parameters[name] = value; }
		public bool GetBool(string name) { object v; return _parameters.TryGetValue(name, out v) && (bool)v; }
		public void SetInteger(string name, int value) { _parameters[name] = value; }
		public int GetInteger(string name) { object v; return _parameters.TryGetValue(name, out v) ? (int)v : 0; }
	}

	public class Collider2D : Behaviour { }

	// Trigger contacts, as 2D physics reports them for trigger colliders: each frame, boxes that
	// begin to overlap get OnTriggerEnter2D on both objects, each with the other's collider, and
	// boxes that stop overlapping get OnTriggerExit2D. No forces, no solver.
	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = Vector2.one;
		public Vector2 offset;

		private static List<KeyValuePair<BoxCollider2D, BoxCollider2D>> _touching = new List<KeyValuePair<BoxCollider2D, BoxCollider2D>>();

		static BoxCollider2D() { World.Physics += Step; }

		private bool Live { get { return !destroyed && enabled && awoken && gameObject.activeInHierarchy; } }

		private Bounds Box
		{
			get
			{
				Vector3 s = transform.lossyScale;
				return new Bounds(transform.TransformPoint(offset), new Vector3(Mathf.Abs(size.x * s.x), Mathf.Abs(size.y * s.y), 0f));
			}
		}

		private static bool Overlap(BoxCollider2D a, BoxCollider2D b)
		{
			Bounds x = a.Box, y = b.Box;
			return x.min.x < y.max.x && y.min.x < x.max.x && x.min.y < y.max.y && y.min.y < x.max.y;
		}

		/// <summary>
		/// Every live pair on different objects counts as triggers, with no isTrigger flag and no
		/// Rigidbody2D, which Unity needs for these messages.
		/// </summary>
		private static void Step()
		{
			List<BoxCollider2D> live = World.Live().SelectMany(g => g.components.OfType<BoxCollider2D>()).Where(c => c.Live).ToList();
			List<KeyValuePair<BoxCollider2D, BoxCollider2D>> now = new List<KeyValuePair<BoxCollider2D, BoxCollider2D>>();
			for (int i = 0; i < live.Count; i++)
				for (int j = i + 1; j < live.Count; j++)
					if (live[i].gameObject != live[j].gameObject && Overlap(live[i], live[j]))
						now.Add(new KeyValuePair<BoxCollider2D, BoxCollider2D>(live[i], live[j]));
			List<KeyValuePair<BoxCollider2D, BoxCollider2D>> before = _touching;
			_touching = now;
			foreach (KeyValuePair<BoxCollider2D, BoxCollider2D> p in before.Where(p => !now.Contains(p)))
				Report(p, "OnTriggerExit2D");
			foreach (KeyValuePair<BoxCollider2D, BoxCollider2D> p in now.Where(p => !before.Contains(p)))
				Report(p, "OnTriggerEnter2D");
		}

		private static void Report(KeyValuePair<BoxCollider2D, BoxCollider2D> pair, string message)
		{
			foreach (Component c in pair.Key.gameObject.components.ToList())
				if (!pair.Key.destroyed) World.Call(c, message, pair.Value, true);
			foreach (Component c in pair.Value.gameObject.components.ToList())
				if (!pair.Value.destroyed) World.Call(c, message, pair.Key, true);
		}
	}

	public class RectOffset
	{
		public int left, right, top, bottom;
	}
}
