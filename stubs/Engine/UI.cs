// Stand-in for UnityEngine.UI, UnityEngine.Events, UnityEngine.EventSystems and
// UnityEngine.SceneManagement: plain holders of the values the scripts set and read; no ray finds
// anything (a click reaches a script through the host); scenes are built by registered builders.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events {
	public delegate void UnityAction();

	public class UnityEvent {
		List<UnityAction> listeners = new List<UnityAction>();

		public void AddListener(UnityAction call) { listeners.Add(call); }
		public void RemoveListener(UnityAction call) { listeners.Remove(call); }
		public void RemoveAllListeners() { listeners.Clear(); }
		public void Invoke() { foreach (UnityAction a in listeners.ToArray()) a(); }
	}

	public class UnityEvent<T> {
		List<Action<T>> listeners = new List<Action<T>>();

		public void AddListener(Action<T> call) { listeners.Add(call); }
		public void RemoveAllListeners() { listeners.Clear(); }
		public void Invoke(T value) { foreach (Action<T> a in listeners.ToArray()) a(value); }
	}
}

namespace UnityEngine.UI {
	using UnityEngine.Events;

	public class Graphic : Behaviour {
		public Color color = Color.white;
		public Material material;
		public bool raycastTarget = true;
		public RectTransform rectTransform { get { return (RectTransform)transform; } }
		/// <summary>
		/// Empty here; Unity resizes the RectTransform to the sprite's native size.
		/// </summary>
		public void SetNativeSize() { }
	}

	public class MaskableGraphic : Graphic { }

	public class Text : MaskableGraphic {
		string content = string.Empty;
		public string text { get { return content; } set { content = value ?? string.Empty; } }   // as Unity's: null is kept as ""
		public int fontSize = 14;

		// A line of about 40 characters, 20 units high.
		public float preferredHeight { get { return 20f * Math.Max(1, (text.Length + 39) / 40 + text.Count(ch => ch == '\n')); } }
		public float preferredWidth { get { return 10f * text.Length; } }
	}

	public class Image : MaskableGraphic {
		public Sprite sprite;
		public float fillAmount = 1f;
		public Sprite overrideSprite;
	}

	public class RawImage : MaskableGraphic {
		public Texture texture;
	}

	public class Selectable : Behaviour {
		public bool interactable = true;
		Image targetImage;

		public Image image {
			// Unlike Unity, which gives the target graphic as an Image or null, this getter falls
			// back to the object's own Image and adds one if there is none.
			get { return targetImage ? targetImage : targetImage = GetComponent<Image>() ?? gameObject.AddComponent<Image>(); }
			set { targetImage = value; }
		}
	}

	public class Button : Selectable {
		public class ButtonClickedEvent : UnityEvent { }

		public ButtonClickedEvent onClick = new ButtonClickedEvent();
	}

	public class Toggle : Selectable {
		public class ToggleEvent : UnityEvent<bool> { }

		public ToggleEvent onValueChanged = new ToggleEvent();
		bool on;

		public bool isOn {
			get { return on; }
			set {
				if (on == value)
					return;
				on = value;
				onValueChanged.Invoke(value);
			}
		}
	}

	public class Slider : Selectable {
		public class SliderEvent : UnityEvent<float> { }

		public SliderEvent onValueChanged = new SliderEvent();
		public float minValue;
		public float maxValue = 1f;
		public bool wholeNumbers;
		float current;

		public float value {
			get { return current; }
			set {
				float v = Mathf.Clamp(value, minValue, maxValue);
				if (wholeNumbers)
					v = Mathf.Round(v);
				if (v == current)
					return;
				current = v;
				onValueChanged.Invoke(v);
			}
		}
	}

	public class InputField : Selectable {
		public class SubmitEvent : UnityEvent<string> { }

		public SubmitEvent onEndEdit = new SubmitEvent();
		public string text = string.Empty;
		public int characterLimit;
	}

	public class ScrollRect : Behaviour {
		public RectTransform content;
		public bool horizontal = true;
		public bool vertical = true;
		public Vector2 velocity;
		public Vector2 normalizedPosition;
		/// <summary>
		/// These are plain fields: setting a normalized position moves no content, unlike Unity.
		/// </summary>
		public float verticalNormalizedPosition;
		public float horizontalNormalizedPosition;

		public void StopMovement() { velocity = Vector2.zero; }
	}

	public class LayoutElement : Behaviour {
		public float preferredHeight;
		public float preferredWidth;
	}
}

namespace UnityEngine.EventSystems {
	public class BaseEventData {
		public BaseEventData(EventSystem eventSystem) { }
	}

	public class PointerEventData : BaseEventData {
		public Vector2 position;
		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
	}

	public struct RaycastResult {
		public GameObject gameObject;
		public Vector2 screenPosition;
	}

	public class EventSystem : Behaviour {
		static EventSystem none;

		public static EventSystem current {
			// With no EventSystem present, this gives one shared detached instance, where Unity
			// gives null.
			get { return Engine.FindAll<EventSystem>().FirstOrDefault() ?? (none ??= new EventSystem()); }
		}

		// No screen here: a ray finds only the object the host points at (Engine.Pointed), if any.
		public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults) {
			raycastResults.Clear();
			if (Engine.Pointed != null && Engine.Pointed.activeInHierarchy)
				raycastResults.Add(new RaycastResult { gameObject = Engine.Pointed, screenPosition = eventData.position });
		}
	}
}

namespace UnityEngine.SceneManagement {
	public enum LoadSceneMode { Single, Additive }

	public static class SceneManager {
		// Builds the scene with its registered builder (see Engine.RegisterScene).
		public static void LoadScene(string name, LoadSceneMode mode) {
			if (!Engine.sceneBuilders.TryGetValue(name, out Action builder)) {
				Debug.Log("Scene not registered: " + name);
				return;
			}
			Engine.BuildScene(name, builder);
		}

		public static void LoadScene(string name) { LoadScene(name, LoadSceneMode.Single); }

		public static AsyncOperation LoadSceneAsync(string name, LoadSceneMode mode) {
			// The mode is passed on but never used, and the scene is built before the operation
			// returns, whereas Unity loads over later frames.
			LoadScene(name, mode);
			return new AsyncOperation();
		}

		// Destroys the scene's root objects at once.
		public static bool UnloadScene(string name) {
			foreach (GameObject g in Engine.objects.Where(o => o.scene == name && o.transform.parent == null).ToList())
				Engine.DestroyNow(g);
			return true;
		}
	}
}
