// Stand-in for the Unity engine's object model (UnityEngine.Object, GameObject, Component,
// Transform, MonoBehaviour) and its frame loop. Not Unity: a headless engine that runs the
// game's scripts as the Unity player would: life cycle, coroutines, Invoke, Destroy.
// `Engine` is the stand-in's own API: the host steps frames with it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {

	[AttributeUsage(AttributeTargets.Field)]
	public class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class RequireComponent : Attribute {
		public RequireComponent(Type t) { }
	}

	public class Object {
		static int nextID = 1;
		internal int instanceID = nextID++;
		internal bool destroyed;
		string objectName = string.Empty;

		public virtual string name { get { return objectName; } set { objectName = value; } }

		public int GetInstanceID() { return instanceID; }

		/// <summary>
		/// Gives only the name in this stub, while Unity's ToString also adds the object's type in
		/// parentheses.
		/// </summary>
		public override string ToString() { return name; }

		static bool Dead(Object o) { return (object)o == null || o.destroyed; }

		public static bool operator ==(Object a, Object b) {
			if (Dead(a) || Dead(b))
				return Dead(a) && Dead(b);
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public override bool Equals(object o) { return ReferenceEquals(this, o) || (o == null && destroyed); }

		public override int GetHashCode() { return instanceID; }

		public static implicit operator bool(Object o) { return !Dead(o); }

		public static void Destroy(Object o) { Destroy(o, 0f); }

		/// <summary>
		/// The delay t is ignored in this stub, and the object is destroyed at the end of the
		/// current Engine.Step, while Unity waits t seconds before destroying it.
		/// </summary>
		public static void Destroy(Object o, float t) {
			if (Dead(o))
				return;
			Engine.pendingDestroy.Add(o);
		}

		public static void DestroyImmediate(Object o) { Engine.DestroyNow(o); }

		public static T Instantiate<T>(T original) where T : Object { return Engine.Clone(original, null); }

		public static T Instantiate<T>(T original, Transform parent) where T : Object { return Engine.Clone(original, parent); }

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object {
			T copy = Engine.Clone(original, null);
			Transform t = copy is GameObject g ? g.transform : (copy as Component)?.transform;
			if (t != null) {
				t.position = position;
				t.rotation = rotation;
			}
			return copy;
		}

		/// <summary>
		/// FindLive does not check activeInHierarchy, so an inactive object can be returned in this
		/// stub, while Unity's FindObjectOfType skips inactive objects.
		/// </summary>
		public static T FindObjectOfType<T>() where T : Object { return Engine.FindLive(typeof(T)) as T; }
	}

	public class GameObject : Object {
		internal List<Component> components = new List<Component>();
		internal bool active = true;
		internal bool everActive;
		internal bool prefab;        // made by the stand-in for an unwritten scene field: GetComponent adds
		internal string scene;
		public string tag = "Untagged";
		public int layer;
		Transform t;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name) : this(name, true) { }

		internal GameObject(string name, bool startActive) {
			this.name = name;
			active = startActive;
			scene = Engine.buildingScene;
			t = new RectTransform();
			t.gameObject = this;
			components.Add(t);
			Engine.objects.Add(this);
		}

		public GameObject(string name, params Type[] types) : this(name) {
			foreach (Type type in types)
				AddComponent(type);
		}

		public Transform transform { get { return t; } }

		public GameObject gameObject { get { return this; } }

		public bool activeSelf { get { return active; } }

		public bool activeInHierarchy { get { return !destroyed && active && (t.parent == null || t.parent.gameObject.activeInHierarchy); } }

		public void SetActive(bool value) {
			if (active == value || destroyed)
				return;
			bool was = activeInHierarchy;
			active = value;
			bool now = activeInHierarchy;
			if (!was && now)
				Engine.Activate(this);
			else if (was && !now)
				Engine.Deactivate(this);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type type) {
			if (type == typeof(Transform) || type == typeof(RectTransform))
				return t;
			// This loop has an empty body, so no required component is added in this stub, while
			// Unity adds each type named by RequireComponent along with the new component.
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true)) { }
			Component c = (Component)Activator.CreateInstance(type, true);
			c.gameObject = this;
			c.name = name;
			components.Add(c);
			Engine.Register(c);
			if (activeInHierarchy)
				Engine.Wake(c);
			return c;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

		public Component GetComponent(Type type) {
			foreach (Component c in components)
				if (type.IsInstanceOfType(c) && !c.destroyed)
					return c;
			// Unity's GetComponent never adds a component. In this stub, an object flagged as
			// prefab instead gets one made, marked part and filled with scene field values, rather
			// than giving null.
			if (prefab && !type.IsAbstract && typeof(Component).IsAssignableFrom(type) && !type.IsInterface) {
				Component added = AddComponent(type);
				added.part = true;
				SceneFields.Fill(added);    // a scene object's fields are there before it is shown
				return added;
			}
			return null;
		}

		internal Component FindComponent(Type type, bool includeInactive) {
			if (!includeInactive && !activeInHierarchy)
				return null;
			foreach (Component c in components)
				if (type.IsInstanceOfType(c) && !c.destroyed)
					return c;
			return null;
		}

		public T[] GetComponents<T>() { return components.Where(c => c is T && !c.destroyed).Cast<T>().ToArray(); }

		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

		public T GetComponentInChildren<T>(bool includeInactive) {
			foreach (GameObject g in Engine.Descendants(this))
				if (g.FindComponent(typeof(T), includeInactive || g == this) is Component c)
					return (T)(object)c;
			// With no match, a prefab-flagged object gets the component added on itself in this
			// stub, where Unity gives null.
			return prefab ? GetComponent<T>() : default(T);
		}

		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

		public T[] GetComponentsInChildren<T>(bool includeInactive) {
			List<T> list = new List<T>();
			foreach (GameObject g in Engine.Descendants(this))
				if (includeInactive || g.activeInHierarchy)
					list.AddRange(g.GetComponents<T>());
			return list.ToArray();
		}

		/// <summary>
		/// Passing true to FindComponent makes inactive parents count in this stub, while Unity's
		/// GetComponentInParent without arguments looks only at active objects.
		/// </summary>
		public T GetComponentInParent<T>() {
			for (Transform p = t; p != null; p = p.parent)
				if (p.gameObject.FindComponent(typeof(T), true) is Component c)
					return (T)(object)c;
			return default(T);
		}

		/// <summary>
		/// A method that no component has is skipped silently here and in SendMessage below, while
		/// Unity's default SendMessageOptions.RequireReceiver logs an error when nothing receives
		/// the message.
		/// </summary>
		public void SendMessageUpwards(string method, object value) {
			for (Transform p = t; p != null; p = p.parent)
				foreach (Component c in p.gameObject.components.ToArray())
					if (c is MonoBehaviour)
						Engine.Call(c, method, value);
		}

		public void SendMessage(string method, object value) {
			foreach (Component c in components.ToArray())
				if (c is MonoBehaviour)
					Engine.Call(c, method, value);
		}

		/// <summary>
		/// Matches the whole name only in this stub, while Unity's GameObject.Find also reads a
		/// name containing '/' as a path through the hierarchy.
		/// </summary>
		public static GameObject Find(string name) {
			return Engine.objects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
		}

		public bool CompareTag(string value) { return tag == value; }
	}

	public class Component : Object {
		[NonSerialized] internal GameObject owner;
		[NonSerialized] internal bool part;     // made by the stand-in as a part of an unwritten scene object

		public GameObject gameObject { get { return owner; } internal set { owner = value; } }

		public Transform transform { get { return owner.transform; } }

		public string tag { get { return owner.tag; } set { owner.tag = value; } }

		public override string name { get { return owner != null ? owner.name : base.name; } set { if (owner != null) owner.name = value; else base.name = value; } }

		public T GetComponent<T>() { return owner.GetComponent<T>(); }

		public Component GetComponent(Type type) { return owner.GetComponent(type); }

		public T[] GetComponents<T>() { return owner.GetComponents<T>(); }

		public T GetComponentInChildren<T>() { return owner.GetComponentInChildren<T>(); }

		public T GetComponentInChildren<T>(bool includeInactive) { return owner.GetComponentInChildren<T>(includeInactive); }

		public T[] GetComponentsInChildren<T>() { return owner.GetComponentsInChildren<T>(); }

		public T[] GetComponentsInChildren<T>(bool includeInactive) { return owner.GetComponentsInChildren<T>(includeInactive); }

		public T GetComponentInParent<T>() { return owner.GetComponentInParent<T>(); }

		public void SendMessageUpwards(string method, object value) { owner.SendMessageUpwards(method, value); }

		public void SendMessage(string method, object value) { owner.SendMessage(method, value); }

		public bool CompareTag(string value) { return owner.tag == value; }
	}

	public class Behaviour : Component {
		[NonSerialized] internal bool isEnabled = true;

		public bool enabled {
			get { return isEnabled; }
			set {
				if (isEnabled == value)
					return;
				isEnabled = value;
				if (gameObject != null && gameObject.activeInHierarchy && awoken)
					Engine.Call(this, value ? "OnEnable" : "OnDisable");
			}
		}

		public bool isActiveAndEnabled { get { return isEnabled && gameObject.activeInHierarchy; } }

		[NonSerialized] internal bool awoken;
		[NonSerialized] internal bool started;
		[NonSerialized] internal bool filled;
	}

	public class YieldInstruction { }

	public class Coroutine : YieldInstruction {
		internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal MonoBehaviour owner;
		internal bool done;
		internal float waitUntil;
		internal object waitFor;
		internal string method;
	}

	public class WaitForSeconds : YieldInstruction {
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	/// <summary>
	/// Ready treats this as a plain yield, so the coroutine resumes in the next Step, while Unity
	/// resumes it at the end of the same frame, after rendering.
	/// </summary>
	public class WaitForEndOfFrame : YieldInstruction { }

	public class WaitForFixedUpdate : YieldInstruction { }

	public class AsyncOperation : YieldInstruction {
		public bool isDone { get; internal set; } = true;
		/// <summary>
		/// isDone starts true in this stub, so progress reads 1 and a waiting coroutine goes on at
		/// the next Step, while Unity's operation reports progress until its work ends.
		/// </summary>
		public float progress { get { return isDone ? 1f : 0f; } }
	}

	public class MonoBehaviour : Behaviour {
		[NonSerialized] internal List<Coroutine> coroutines = new List<Coroutine>();
		[NonSerialized] internal List<Invocation> invokes = new List<Invocation>();

		internal class Invocation {
			public string method;
			public float time;
			public float rate;
		}

		public Coroutine StartCoroutine(IEnumerator routine) {
			Coroutine c = new Coroutine { owner = this };
			c.stack.Push(routine);
			if (!Engine.Advance(c, true))
				coroutines.Add(c);
			return c;
		}

		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

		public Coroutine StartCoroutine(string methodName, object value) {
			MethodInfo m = Engine.FindMethod(GetType(), methodName);
			IEnumerator e = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value });
			Coroutine c = StartCoroutine(e);
			c.method = methodName;
			return c;
		}

		public void StopCoroutine(string methodName) { coroutines.RemoveAll(c => c.method == methodName); }

		public void StopCoroutine(Coroutine routine) { coroutines.Remove(routine); }

		public void StopCoroutine(IEnumerator routine) { coroutines.RemoveAll(c => c.stack.Contains(routine)); }

		public void StopAllCoroutines() { coroutines.Clear(); }

		public void Invoke(string methodName, float time) {
			invokes.Add(new Invocation { method = methodName, time = Time.time + time });
		}

		public void InvokeRepeating(string methodName, float time, float repeatRate) {
			invokes.Add(new Invocation { method = methodName, time = Time.time + time, rate = repeatRate });
		}

		public void CancelInvoke() { invokes.Clear(); }

		public void CancelInvoke(string methodName) { invokes.RemoveAll(i => i.method == methodName); }

		public bool IsInvoking(string methodName) { return invokes.Any(i => i.method == methodName); }

		public static void print(object message) { Debug.Log(message); }
	}

	public static class Time {
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float timeScale = 1f;
		public static float realtimeSinceStartup { get; internal set; }
		public static float unscaledDeltaTime { get; internal set; }
		/// <summary>
		/// Gives the frame's deltaTime in this stub, and Step calls FixedUpdate once a frame, while
		/// Unity's fixedDeltaTime is its own settable step and FixedUpdate can run zero or several
		/// times a frame.
		/// </summary>
		public static float fixedDeltaTime { get { return deltaTime; } }
		public static int frameCount { get { return Engine.Frame; } }
	}

	// The stand-in's own API: the host (the example, the tests) runs the engine through it.
	public static partial class Engine {
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<Component> components = new List<Component>();
		internal static Dictionary<Type, List<Component>> byType = new Dictionary<Type, List<Component>>();
		internal static List<Object> pendingDestroy = new List<Object>();
		internal static Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
		internal static string buildingScene;
		static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

		public static int Frame { get; private set; }

		// The object under the pointer for the next press (no screen here: the host points at it).
		public static GameObject Pointed;

		// Objects that were made and are not destroyed, in order of creation.
		public static IEnumerable<GameObject> Objects { get { return objects.Where(g => !g.destroyed); } }

		// Every live component of type T, in order of creation.
		public static IEnumerable<T> FindAll<T>() { return components.Where(c => !c.destroyed && c is T).Cast<T>(); }

		// Registers the code that builds a scene (scene files are not read: a scene is built in code).
		public static void RegisterScene(string name, Action builder) { sceneBuilders[name] = builder; }

		// Builds a scene's root objects: objects made during `builder` belong to the scene.
		public static void BuildScene(string name, Action builder) {
			string previous = buildingScene;
			buildingScene = name;
			try { builder(); }
			finally { buildingScene = previous; }
		}

		// Forgets every object and resets the static fields of the given assemblies, as a new
		// start of the player process would.
		public static void Reset(params Assembly[] assemblies) {
			foreach (GameObject g in objects.ToArray())
				g.destroyed = true;
			foreach (Component c in components)
				c.destroyed = true;
			objects.Clear();
			components.Clear();
			byType.Clear();
			pendingDestroy.Clear();
			unfilled.Clear();
			sceneBuilders.Clear();
			SceneFields.values.Clear();
			Go.tweens.Clear();
			Time.time = 0;
			Time.timeScale = 1f;
			Frame = 0;
			PlayerPrefs.Forget();
			Physics2D.contacts.Clear();
			Pointed = null;
			foreach (Assembly a in assemblies)
				foreach (Type type in a.GetTypes()) {
					if (type.IsGenericTypeDefinition)
						continue;
					foreach (FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (!f.IsLiteral && !f.IsInitOnly)
							f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
					if (type.TypeInitializer != null)
						RunInitializer(type.TypeInitializer);
				}
		}

		// Runs a static constructor again, restoring the static field initializers (the runtime runs a
		// type initializer once only: invoking it through reflection does nothing after the first time).
		static void RunInitializer(ConstructorInfo initializer) {
			System.Reflection.Emit.DynamicMethod run = new System.Reflection.Emit.DynamicMethod("Reinitialize", null, Type.EmptyTypes, initializer.Module, true);
			System.Reflection.Emit.ILGenerator il = run.GetILGenerator();
			il.Emit(System.Reflection.Emit.OpCodes.Call, initializer);
			il.Emit(System.Reflection.Emit.OpCodes.Ret);
			run.Invoke(null, null);
		}

		// Runs one frame of `seconds` of game time.
		public static void Step(float seconds) {
			Frame++;
			while (unfilled.Count > 0) {
				Component[] fill = unfilled.ToArray();
				unfilled.Clear();
				foreach (Behaviour b in fill)
					if (!b.destroyed && b.transform.root.gameObject.scene != "prefabs")
						Fill(b);
			}
			Time.unscaledDeltaTime = seconds;
			Time.realtimeSinceStartup += seconds;
			Time.deltaTime = seconds * Time.timeScale;
			Time.time += Time.deltaTime;

			List<MonoBehaviour> live = components.OfType<MonoBehaviour>().Where(Runs).ToList();
			foreach (MonoBehaviour b in live)
				if (!b.started && Runs(b)) {
					b.started = true;
					if (Call(b, "Start") is IEnumerator e)
						b.StartCoroutine(e);
				}
			foreach (MonoBehaviour b in live)
				if (b.started && Runs(b))
					Call(b, "FixedUpdate");
			Physics2D.Simulate();
			foreach (MonoBehaviour b in live)
				if (b.started && Runs(b))
					Call(b, "Update");
			foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().ToList()) {
				if (b.destroyed || !b.gameObject.activeInHierarchy)
					continue;
				foreach (MonoBehaviour.Invocation i in b.invokes.ToList()) {
					if (i.time > Time.time || !b.invokes.Contains(i))
						continue;
					if (i.rate > 0)
						i.time += i.rate;
					else
						b.invokes.Remove(i);
					Call(b, i.method);
				}
				foreach (Coroutine c in b.coroutines.ToList())
					if (b.coroutines.Contains(c) && !b.destroyed && b.gameObject.activeInHierarchy && Advance(c, false))
						b.coroutines.Remove(c);
			}
			Go.Update(Time.deltaTime);
			foreach (MonoBehaviour b in live)
				if (b.started && Runs(b))
					Call(b, "LateUpdate");
			foreach (Object o in pendingDestroy.ToList())
				DestroyNow(o);
			pendingDestroy.Clear();
		}

		// Tells the scripts that the application was paused or resumed.
		public static void Pause(bool paused) {
			foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().Where(Runs).ToList())
				Call(b, "OnApplicationPause", paused);
		}

		static bool Runs(MonoBehaviour b) { return !b.destroyed && b.isEnabled && b.gameObject.activeInHierarchy; }

		// Advances a coroutine; true when it has ended.
		internal static bool Advance(Coroutine c, bool first) {
			if (!first && !Ready(c))
				return false;
			c.waitFor = null;
			while (c.stack.Count > 0) {
				IEnumerator top = c.stack.Peek();
				bool more;
				try {
					more = top.MoveNext();
				}
				catch (Exception e) {
					Debug.LogException(e);
					c.stack.Clear();
					break;
				}
				if (!more) {
					c.stack.Pop();
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator nested) {
					c.stack.Push(nested);
					continue;
				}
				if (y is WaitForSeconds w)
					c.waitUntil = Time.time + w.seconds;
				else
					c.waitFor = y;
				return false;
			}
			c.done = true;
			return true;
		}

		static bool Ready(Coroutine c) {
			if (Time.time < c.waitUntil)
				return false;
			switch (c.waitFor) {
				case WWW w: return w.isDone;
				case AsyncOperation a: return a.isDone;
				case Coroutine other: return other.done || other.owner == null || other.owner.destroyed;
				default: return true;
			}
		}

		internal static MethodInfo FindMethod(Type type, string name) {
			if (methods.TryGetValue((type, name), out MethodInfo m))
				return m;
			for (Type t = type; t != null && m == null; t = t.BaseType)
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(x => x.Name == name).OrderBy(x => x.GetParameters().Length).FirstOrDefault();
			methods[(type, name)] = m;
			return m;
		}

		// Calls a script's message method by name, if it has one (as Unity calls Awake, Update, ...).
		internal static object Call(Component c, string name, object arg = null) {
			MethodInfo m = FindMethod(c.GetType(), name);
			if (m == null)
				return null;
			object[] args = m.GetParameters().Length == 0 ? null : new[] { arg };
			try {
				return m.Invoke(c, args);
			}
			catch (TargetInvocationException e) {
				Debug.LogException(e.InnerException);
				return null;
			}
		}

		internal static void Register(Component c) {
			components.Add(c);
			if (c is Behaviour)
				unfilled.Add(c);
			for (Type t = c.GetType(); t != typeof(Component); t = t.BaseType) {
				if (!byType.TryGetValue(t, out List<Component> list))
					byType[t] = list = new List<Component>();
				list.Add(c);
			}
		}

		internal static Component FindLive(Type type) {
			if (byType.TryGetValue(type, out List<Component> list))
				return list.FirstOrDefault(c => !c.destroyed && c.transform.root.gameObject.scene != "prefabs");
			return null;
		}

		internal static IEnumerable<GameObject> Descendants(GameObject g) {
			yield return g;
			foreach (Transform child in g.transform.children.ToArray())
				foreach (GameObject d in Descendants(child.gameObject))
					yield return d;
		}

		// The object became active in the hierarchy: wake what never woke, enable the behaviours.
		internal static void Activate(GameObject g) {
			g.everActive = true;
			foreach (Component c in g.components.ToArray())
				if (!c.destroyed)
					Wake(c);
			foreach (Transform child in g.transform.children.ToArray())
				if (child.gameObject.active)
					Activate(child.gameObject);
		}

		internal static void Wake(Component c) {
			if (c is Behaviour b) {
				if (!b.awoken) {
					b.awoken = true;
					Fill(b);
					Call(c, "Awake");
				}
				if (b.isEnabled && !c.destroyed && c.gameObject.activeInHierarchy)
					Call(c, "OnEnable");
			}
		}

		// A scene's fields are there once it is loaded, on inactive objects too (Unity reads them from the
		// scene file): what did not wake is filled at the next frame
		static List<Component> unfilled = new List<Component>();

		internal static void Deactivate(GameObject g) {
			foreach (Transform child in g.transform.children.ToArray())
				if (child.gameObject.active)
					Deactivate(child.gameObject);
			foreach (Component c in g.components.ToArray())
				if (c is MonoBehaviour m) {
					m.coroutines.Clear();
					if (m.isEnabled && m.awoken)
						Call(c, "OnDisable");
				}
		}

		internal static void DestroyNow(Object o) {
			if (o == null)
				return;
			if (o is GameObject g) {
				if (g.activeInHierarchy)
					Deactivate(g);
				foreach (GameObject d in Descendants(g).Reverse().ToList()) {
					foreach (Component c in d.components) {
						if (c is MonoBehaviour m && m.awoken)
							Call(c, "OnDestroy");
						c.destroyed = true;
					}
					d.destroyed = true;
				}
				if (g.transform.parent != null)
					g.transform.parent.children.Remove(g.transform);
				Sweep();
			}
			else if (o is Component c) {
				// Destroying a Transform is ignored silently in this stub, while Unity refuses it
				// and logs an error.
				if (c is Transform)
					return;
				if (c is MonoBehaviour m && m.awoken && m.isEnabled && c.gameObject.activeInHierarchy)
					Call(c, "OnDisable");
				// Only OnDisable is called when a single component is destroyed in this stub,
				// while Unity also calls its OnDestroy if it had woken.
				c.destroyed = true;
				c.gameObject.components.Remove(c);
				Sweep();
			}
			else
				o.destroyed = true;
		}

		static void Sweep() {
			objects.RemoveAll(x => x.destroyed);
			components.RemoveAll(x => x.destroyed);
			foreach (List<Component> list in byType.Values)
				list.RemoveAll(x => x.destroyed);
		}

		// Unity's Instantiate: a deep copy of the object and its children, references inside the
		// copied hierarchy pointing into the copy.
		internal static T Clone<T>(T original, Transform parent) where T : Object {
			GameObject source = original is GameObject g ? g : (original as Component)?.gameObject;
			if (source == null)
				return (T)Activator.CreateInstance(original.GetType(), true);
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject copy = CopyTree(source, map, parent);
			foreach (KeyValuePair<Object, Object> pair in map.ToList())
				if (pair.Key is Component from && !(from is Transform))
					SceneFields.CopyFields(from, (Component)pair.Value, map);
			copy.name = source.name + "(Clone)";
			if (source.scene == "prefabs")
				copy.active = true; // Unity's prefab assets are saved active: only the stand-in keeps its own asleep
			if (copy.activeInHierarchy)
				Activate(copy);
			return (T)map[original];
		}

		static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map, Transform parent) {
			GameObject copy = new GameObject(source.name, false);
			copy.prefab = source.prefab;
			copy.tag = source.tag;
			map[source] = copy;
			map[source.transform] = copy.transform;
			RectTransform from = (RectTransform)source.transform, to = (RectTransform)copy.transform;
			to.sizeDelta = from.sizeDelta;
			to.anchoredPosition = from.anchoredPosition;
			if (parent != null)
				copy.transform.SetParent(parent, false);
			to.localPosition = from.localPosition;
			to.localRotation = from.localRotation;
			to.localScale = from.localScale;
			foreach (Component c in source.components) {
				if (c is Transform || c.destroyed)
					continue;
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.gameObject = copy;
				if (c is Behaviour b)
					((Behaviour)n).isEnabled = b.isEnabled;
				copy.components.Add(n);
				Register(n);
				map[c] = n;
			}
			foreach (Transform child in source.transform.children)
				CopyTree(child.gameObject, map, copy.transform);
			copy.active = source.active;
			return copy;
		}
	}
}
