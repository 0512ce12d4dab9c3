// Stand-in for Unity's runtime services: Debug (a line on standard output), Application, Screen,
// Input (nothing pressed unless the host presses a key), PlayerPrefs (a file in
// Application.persistentDataPath), Resources and every piece of art (blank placeholders), the
// rendering and audio components (plain holders of the values the scripts set), Physics2D
// (trigger contacts between BoxCollider2D), Social (no signed-in user).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace UnityEngine {

	public static class Debug {
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Console.WriteLine("Fault: " + message); }
		public static void LogException(Exception e) { Console.WriteLine("Exception: " + e); }
	}

	public enum RuntimePlatform { WindowsEditor, WindowsPlayer, LinuxPlayer, Android, IPhonePlayer }

	public enum SystemLanguage {
		English, Russian, Belarusian, Ukrainian, Basque, Spanish, Catalan, German, French, Polish, Korean, Japanese,
		Chinese, ChineseSimplified, ChineseTraditional, Unknown
	}

	public static class Application {
		/// <summary>
		/// These report a fixed desktop Linux player in English, unlike Unity, which reports the
		/// device actually running.
		/// </summary>
		public static bool isMobilePlatform { get { return false; } }
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
		public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }

		// Set by the host before the game starts (Unity gives a per-user folder).
		public static string persistentDataPath = Path.GetTempPath();

		/// <summary>
		/// OpenURL and Quit only log a line here, unlike Unity, which opens the link or closes the
		/// player.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("OpenURL " + url); }
		public static void Quit() { Debug.Log("Application.Quit"); }
	}

	public static class Screen {
		public static int width = 1280;
		public static int height = 720;
	}

	public enum KeyCode { None, Escape, Tab, Return, Space }

	public static class Input {
		static HashSet<KeyCode> down = new HashSet<KeyCode>();
		static int downFrame;

		public static Vector3 mousePosition { get { return Vector3.zero; } }
		public static int touchCount { get { return 0; } }
		public static bool GetMouseButtonDown(int button) { return false; }
		public static bool GetMouseButton(int button) { return false; }
		public static bool GetMouseButtonUp(int button) { return false; }
		public static bool GetKeyDown(KeyCode key) { return downFrame == Engine.Frame && down.Contains(key); }

		// The stand-in's own: the host presses a key for the next frame.
		public static void PressKey(KeyCode key) {
			if (downFrame != Engine.Frame + 1)
				down.Clear();
			downFrame = Engine.Frame + 1;
			down.Add(key);
		}
	}

	public static class PlayerPrefs {
		static Dictionary<string, string> values;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

		static Dictionary<string, string> Values {
			get {
				if (values == null)
					values = File.Exists(FilePath)
						? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(FilePath))
						: new Dictionary<string, string>();
				return values;
			}
		}

		internal static void Forget() { values = null; }

		/// <summary>
		/// Each change is written to the file at once, unlike Unity, which writes on Save or when
		/// the player quits.
		/// </summary>
		static void Set(string key, string value) {
			Values[key] = value;
			Save();
		}

		public static void Save() {
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values));
		}

		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteAll() { Values.Clear(); Save(); }
		public static void DeleteKey(string key) { Values.Remove(key); Save(); }
		public static void SetString(string key, string value) { Set(key, value); }
		public static void SetInt(string key, int value) { Set(key, value.ToString()); }
		public static void SetFloat(string key, float value) { Set(key, value.ToString("R", System.Globalization.CultureInfo.InvariantCulture)); }
		public static string GetString(string key) { return GetString(key, string.Empty); }
		public static string GetString(string key, string defaultValue) { return Values.TryGetValue(key, out string v) ? v : defaultValue; }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { return Values.TryGetValue(key, out string v) && int.TryParse(v, out int i) ? i : defaultValue; }
		public static float GetFloat(string key) { return GetFloat(key, 0f); }

		public static float GetFloat(string key, float defaultValue) {
			return Values.TryGetValue(key, out string v) && float.TryParse(v, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float f) ? f : defaultValue;
		}
	}

	// Art and assets: blank placeholders.
	public class Sprite : Object { }
	public class Texture : Object { }
	public class Texture2D : Texture { }
	public class AudioClip : Object { }
	public class Mesh : Object { }

	public class TextAsset : Object {
		public string text = string.Empty;
	}

	public class Material : Object {
		public Color color = Color.white;
		Dictionary<string, object> values = new Dictionary<string, object>();

		public Material() { }
		public Material(Material source) { color = source.color; values = new Dictionary<string, object>(source.values); }

		public void SetFloat(string property, float value) { values[property] = value; }
		public float GetFloat(string property) { return values.TryGetValue(property, out object v) ? (float)v : 0f; }
		public void SetColor(string property, Color value) { values[property] = value; }
		public Color GetColor(string property) { return values.TryGetValue(property, out object v) ? (Color)v : Color.white; }
	}

	public static class Resources {
		// No asset files here: text assets are absent, anything else is a blank placeholder.
		public static Object Load(string path, Type type) {
			if (type == typeof(TextAsset))
				return null;
			// Any type but TextAsset gets a new blank object for any path, where Unity returns
			// null for a path with no asset.
			return (Object)Activator.CreateInstance(type, true);
		}

		public static Object Load(string path) { return null; }

		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
	}

	public class Renderer : Component {
		public Material material = new Material();
		public Material sharedMaterial;
		public int sortingOrder;
		public int sortingLayerID;
		public string sortingLayerName = "Default";
		public bool enabled = true;
	}

	public class MeshRenderer : Renderer { }

	public class SpriteRenderer : Renderer {
		public Sprite sprite;
		public Color color = Color.white;
		public bool flipX;
	}

	public class TextMesh : Component {
		public string text = string.Empty;
		public Color color = Color.white;
	}

	public class AudioSource : Behaviour {
		public AudioClip clip;
		public float volume = 1f;
		public bool loop;
		public bool isPlaying { get; private set; }

		/// <summary>
		/// isPlaying stays true until Pause or Stop, unlike Unity, where it turns false once a
		/// non-looping clip ends.
		/// </summary>
		public void Play() { isPlaying = true; }
		public void Pause() { isPlaying = false; }
		public void Stop() { isPlaying = false; }
		/// <summary>
		/// PlayOneShot does nothing here, where Unity plays the clip.
		/// </summary>
		public void PlayOneShot(AudioClip c) { }
	}

	public class Camera : Behaviour {
		/// <summary>
		/// Gives the first Camera found, whatever its tag, unlike Unity, which looks for an enabled
		/// camera tagged MainCamera.
		/// </summary>
		public static Camera main { get { return Engine.FindAll<Camera>().FirstOrDefault(); } }

		public float orthographicSize = 5f;

		// Orthographic camera centred on its position: world units to screen pixels.
		public Vector3 WorldToScreenPoint(Vector3 p) {
			float unit = Screen.height / (2f * orthographicSize);
			Vector3 c = transform.position;
			return new Vector3((p.x - c.x) * unit + Screen.width * 0.5f, (p.y - c.y) * unit + Screen.height * 0.5f, p.z);
		}
	}

	public class Canvas : Behaviour {
		public float scaleFactor = 1f;
		public Camera worldCamera;
		public int sortingOrder;
	}

	public class CanvasGroup : Component {
		public float alpha = 1f;
		public bool interactable = true;
		public bool blocksRaycasts = true;
	}

	public class Collider2D : Behaviour {
		public bool isTrigger;
		public Vector2 offset;
	}

	public class BoxCollider2D : Collider2D {
		public Vector2 size = Vector2.one;
	}

	public struct RaycastHit2D {
		public Vector2 point;
		public Collider2D collider;
		public static implicit operator bool(RaycastHit2D h) { return h.collider != null; }
	}

	public static class Physics2D {
		internal static HashSet<(BoxCollider2D, BoxCollider2D)> contacts = new HashSet<(BoxCollider2D, BoxCollider2D)>();

		// Nothing is found by a ray: clicks reach the scripts through the host.
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask) { return new RaycastHit2D(); }

		static bool Overlap(BoxCollider2D a, BoxCollider2D b) {
			Rect ra = Bounds(a), rb = Bounds(b);
			return ra.x < rb.xMax && rb.x < ra.xMax && ra.y < rb.yMax && rb.y < ra.yMax;
		}

		/// <summary>
		/// Bounds ignore rotation, unlike Unity's BoxCollider2D, which turns with its transform.
		/// </summary>
		static Rect Bounds(BoxCollider2D c) {
			Vector3 s = c.transform.lossyScale;
			Vector3 p = c.transform.position;
			float w = Math.Abs(c.size.x * s.x), h = Math.Abs(c.size.y * s.y);
			return new Rect(p.x + c.offset.x * s.x - w / 2, p.y + c.offset.y * s.y - h / 2, w, h);
		}

		// Each fixed step: colliders that begin to overlap, one of them a trigger, call
		// OnTriggerEnter2D on the scripts of both objects.
		internal static void Simulate() {
			List<BoxCollider2D> all = Engine.FindAll<BoxCollider2D>().Where(c => c.isEnabled && c.gameObject.activeInHierarchy).ToList();
			HashSet<(BoxCollider2D, BoxCollider2D)> now = new HashSet<(BoxCollider2D, BoxCollider2D)>();
			for (int i = 0; i < all.Count; i++)
				for (int j = i + 1; j < all.Count; j++) {
					BoxCollider2D a = all[i], b = all[j];
					if ((!a.isTrigger && !b.isTrigger) || a.gameObject == b.gameObject || !Overlap(a, b))
						continue;
					now.Add((a, b));
					if (contacts.Contains((a, b)))
						continue;
					Notify(a, b);
					Notify(b, a);
				}
			// Contacts that end call no OnTriggerExit2D and ongoing ones no OnTriggerStay2D,
			// unlike Unity.
			contacts = now;
		}

		static void Notify(BoxCollider2D self, BoxCollider2D other) {
			if (self.destroyed || other.destroyed || !self.gameObject.activeInHierarchy)
				return;
			foreach (Component c in self.gameObject.components.ToArray())
				if (c is MonoBehaviour m && m.isEnabled)
					Engine.Call(c, "OnTriggerEnter2D", other);
		}
	}
}

namespace UnityEngine.SocialPlatforms {
	public interface IUserProfile {
		string id { get; }
	}
}

namespace UnityEngine {
	// No platform sign-in here: the local user has an empty id.
	public static class Social {
		class LocalUser : SocialPlatforms.IUserProfile {
			public string id { get { return string.Empty; } }
		}

		public static SocialPlatforms.IUserProfile localUser { get; } = new LocalUser();
	}
}
