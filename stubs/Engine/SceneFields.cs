// The stand-in's way of playing the unwritten scenes and prefabs (Unity reads them from files that
// are not here). In one place, as DESIGN.md says:
// - When a component wakes, each serialized field (public, or [SerializeField]) that is still null
//   gets what a scene would have given it: a field of one of the game's MonoBehaviour types gets the
//   scene's existing instance of that type if there is one (not a part made for another field, unless
//   the type is a singleton with an Instance); any other Component field gets a fresh
//   child object carrying that component; a GameObject field gets a bare child, inactive (windows
//   and panels start hidden); art (Sprite, Material, ...) a blank placeholder; a string "", a list
//   or array an empty one, a [Serializable] class a new instance (as Unity's deserializer does).
// - Objects made this way act as prefabs: GetComponent<T> on them or their copies adds T, its fields
//   filled at once (a scene object has them before it is shown).
// - Instantiate copies the serialized fields, pointing references inside the copy into the copy.
// - The start gives what the scene files would: Engine.Prefab makes a prefab, Engine.SceneValues
//   gives the values that a scene sets on each component of a type, after the filling and before
//   it wakes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {

	internal static class SceneFields {
		static Dictionary<Type, FieldInfo[]> cache = new Dictionary<Type, FieldInfo[]>();
		static Assembly engine = typeof(Object).Assembly;

		// The serialized fields of the game's own classes (the engine's own types hold no such fields).
		static FieldInfo[] Serialized(Type type) {
			if (cache.TryGetValue(type, out FieldInfo[] fields))
				return fields;
			List<FieldInfo> list = new List<FieldInfo>();
			for (Type t = type; t != null && t.Assembly != engine; t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if ((f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !f.IsNotSerialized && !f.IsInitOnly
						&& !typeof(Delegate).IsAssignableFrom(f.FieldType))
						list.Add(f);
			return cache[type] = list.ToArray();
		}

		internal static Dictionary<Type, List<Action<Component>>> values = new Dictionary<Type, List<Action<Component>>>();

		internal static void Fill(Component c) {
			if (c is Behaviour b) {
				if (b.filled)
					return;
				b.filled = true;
			}
			foreach (FieldInfo f in Serialized(c.GetType())) {
				object value = f.GetValue(c);
				if (value is Object o ? o : value != null)
					continue;
				object made = Make(f.FieldType, f.Name, c);
				if (made != null)
					f.SetValue(c, made);
			}
			for (Type t = c.GetType(); t != null && t.Assembly != engine; t = t.BaseType)
				if (values.TryGetValue(t, out List<Action<Component>> list))
					foreach (Action<Component> set in list)
						set(c);
		}

		// The scene's instance of a script type that a field refers to: the owner's own or its parents',
		// else one the scene holds (made by the start) or the single one of a type with an Instance; a part
		// made for another script's field is that script's own
		static Component Shared(Type type, Component owner) {
			for (Transform t = owner.transform; t != null; t = t.parent)
				if (t.gameObject.FindComponent(type, true) is Component mine)
					return mine;
			bool single = type.GetField("Instance", BindingFlags.Static | BindingFlags.Public) != null;
			return Engine.FindAll<Component>().FirstOrDefault(c => type.IsInstanceOfType(c) && (single || !c.part)
				&& c.transform.root.gameObject.scene != "prefabs");
		}

		static object Make(Type type, string name, Component owner) {
			if (type == typeof(string))
				return string.Empty;
			if (type == typeof(GameObject)) {
				GameObject g = new GameObject(name, false) { prefab = true };
				g.transform.SetParent(owner.transform, false);
				return g;
			}
			if (typeof(Component).IsAssignableFrom(type)) {
				if (type.IsAbstract)
					return null;
				if (type.Assembly != engine && Shared(type, owner) is Component existing)
					return existing;
				if (type == typeof(Transform) || type == typeof(RectTransform)) {
					GameObject holder = new GameObject(name, true) { prefab = true };
					holder.transform.SetParent(owner.transform, false);
					return holder.transform;
				}
				GameObject child = new GameObject(name, false) { prefab = true };
				child.transform.SetParent(owner.transform, false);
				Component made = child.AddComponent(type);
				made.part = true;
				child.SetActive(true);
				return made;
			}
			if (typeof(Object).IsAssignableFrom(type))
				return type.IsAbstract ? null : Activator.CreateInstance(type, true);
			if (type.IsArray)
				return Array.CreateInstance(type.GetElementType(), 0);
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
				return Activator.CreateInstance(type);
			if (type.IsClass && type.IsDefined(typeof(SerializableAttribute), false) && type.GetConstructor(Type.EmptyTypes) != null)
				return Activator.CreateInstance(type);
			return null;
		}

		// Instantiate: copies what Unity would serialize, remapping references into the copy.
		internal static void CopyFields(Component from, Component to, Dictionary<Object, Object> map) {
			if (from.GetType().Assembly == engine) {
				for (Type t = from.GetType(); t != typeof(Component); t = t.BaseType)
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (!f.IsNotSerialized && !f.IsInitOnly)
							f.SetValue(to, Remap(f.GetValue(from), map));
				return;
			}
			foreach (FieldInfo f in Serialized(from.GetType()))
				f.SetValue(to, Remap(f.GetValue(from), map));
		}

		static object Remap(object value, Dictionary<Object, Object> map) {
			if (value is Object o)
				return map.TryGetValue(o, out Object mapped) ? mapped : o;
			if (value is Array array) {
				Array copy = (Array)array.Clone();
				for (int i = 0; i < copy.Length; i++)
					copy.SetValue(Remap(copy.GetValue(i), map), i);
				return copy;
			}
			if (value is IList list && value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>)) {
				IList copy = (IList)Activator.CreateInstance(value.GetType());
				foreach (object item in list)
					copy.Add(Remap(item, map));
				return copy;
			}
			return value;
		}
	}

	public static partial class Engine {
		// A prefab (an asset, not in any scene): an inactive object carrying the given components
		public static GameObject Prefab(string name, params Type[] components) {
			GameObject g = new GameObject(name, false) { prefab = true, scene = "prefabs" };
			foreach (Type t in components)
				g.AddComponent(t);
			return g;
		}

		// Gives a component its scene fields now, before it is shown (a hidden window the game fills first)
		public static void Fill(Component c) {
			SceneFields.Fill(c);
		}

		// The values a scene sets on every component of type T: given to each T before it wakes
		public static void SceneValues<T>(Action<T> set) where T : Component {
			if (!SceneFields.values.TryGetValue(typeof(T), out List<Action<Component>> list))
				SceneFields.values[typeof(T)] = list = new List<Action<Component>>();
			list.Add(c => set((T)c));
		}
	}
}
