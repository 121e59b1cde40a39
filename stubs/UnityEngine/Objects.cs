// Stand-in for Unity 4's UnityEngine: Object (Instantiate, Destroy, null when destroyed), Component, Behaviour,
// MonoBehaviour and GameObject (tree, active state, components, Find).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		// Fields of the stand-in marked [NonSerialized] are engine state: Instantiate does not copy them.
		[NonSerialized] internal bool destroyed;
		string objectName = "";

		public virtual string name
		{
			get { return objectName; }
			set { objectName = value; }
		}

		public static void Destroy(Object obj)
		{
			Engine.DestroyLater(obj, 0f);
		}

		// Destroyed at the end of the frame once t seconds of scaled time have passed.
		public static void Destroy(Object obj, float t)
		{
			Engine.DestroyLater(obj, t);
		}

		public static void DestroyImmediate(Object obj)
		{
			Engine.DestroyNow(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			if ((object)go == null && target is Component)
			{
				go = ((Component)target).go;
			}
			if ((object)go != null)
			{
				go.keepOnLoad = true;
			}
		}

		// Copies the GameObject (or the Component's GameObject) with its children and components; see Cloner.
		public static Object Instantiate(Object original)
		{
			return Cloner.Instantiate(original);
		}

		static bool IsNull(Object o)
		{
			return (object)o == null || o.destroyed;
		}

		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn)
			{
				return an && bn;
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static implicit operator bool(Object o)
		{
			return !IsNull(o);
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}
	}

	public class Component : Object
	{
		[NonSerialized] internal GameObject go;

		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }

		public override string name
		{
			get { return go.name; }
			set { go.name = value; }
		}

		public string tag
		{
			get { return go.tag; }
			set { go.tag = value; }
		}

		public T GetComponent<T>() where T : Component
		{
			return go.GetComponent<T>();
		}

		public bool CompareTag(string tag)
		{
			return go.tag == tag;
		}

		// Called on a copy made by Instantiate once its fields are copied (for state the copy must not share).
		internal virtual void AfterCopy()
		{
		}
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool awoken;
		[NonSerialized] internal bool started;

		// Calls the method (public or private, no parameters) after the given scaled time.
		public void Invoke(string methodName, float time)
		{
			Engine.AddInvoke(this, methodName, time);
		}
	}

	public sealed class GameObject : Object
	{
		[NonSerialized] internal List<Component> components = new List<Component>();
		[NonSerialized] internal Transform transformComponent;
		[NonSerialized] internal bool active = true;
		[NonSerialized] internal bool keepOnLoad;
		[NonSerialized] internal bool dying;

		public string tag = "Untagged";
		public int layer;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name)
		{
			this.name = name;
			transformComponent = new Transform();
			Attach(transformComponent);
			Engine.objects.Add(this);
		}

		public Transform transform { get { return transformComponent; } }
		public GameObject gameObject { get { return this; } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }

		public bool activeSelf { get { return active; } }

		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = transformComponent; (object)t != null; t = t.parentTransform)
				{
					if (!t.go.active)
					{
						return false;
					}
				}
				return !destroyed;
			}
		}

		/// <summary>
		/// Deactivating sends no message here, and activating only runs Awake on behaviours that
		/// have not yet awoken. Unity also sends OnDisable and OnEnable.
		/// </summary>
		public void SetActive(bool value)
		{
			if (destroyed || active == value)
			{
				return;
			}
			active = value;
			if (value)
			{
				Engine.AwakeTree(this);
			}
		}

		public T GetComponent<T>() where T : Component
		{
			foreach (Component c in components)
			{
				if (c is T && !c.destroyed)
				{
					return (T)c;
				}
			}
			return null;
		}

		// Finds a component by its type's name (or a base type's name), e.g. "LineRenderer".
		public Component GetComponent(string type)
		{
			foreach (Component c in components)
			{
				for (Type t = c.GetType(); t != null && !c.destroyed; t = t.BaseType)
				{
					if (t.Name == type)
					{
						return c;
					}
				}
			}
			return null;
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		internal Component AddComponent(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			Attach(c);
			if (c is MonoBehaviour)
			{
				Engine.AwakeObject(this);
			}
			return c;
		}

		internal void Attach(Component c)
		{
			c.go = this;
			components.Add(c);
		}

		// An active object by name, or by a path "a/b" (a leading "/" asks for a root).
		public static GameObject Find(string name)
		{
			int slash = name.IndexOf('/');
			foreach (GameObject g in Engine.objects)
			{
				if (!g.activeInHierarchy)
				{
					continue;
				}
				if (slash < 0)
				{
					if (g.name == name)
					{
						return g;
					}
					continue;
				}
				bool rooted = slash == 0;
				string path = rooted ? name.Substring(1) : name;
				int cut = path.IndexOf('/');
				string first = cut < 0 ? path : path.Substring(0, cut);
				if (g.name != first || (rooted && (object)g.transform.parentTransform != null))
				{
					continue;
				}
				if (cut < 0)
				{
					return g;
				}
				Transform t = g.transform.FindChild(path.Substring(cut + 1));
				if ((object)t != null && t.go.activeInHierarchy)
				{
					return t.go;
				}
			}
			return null;
		}

		/// <summary>
		/// Any tag string is accepted here, and an unknown one gives an empty array. Unity throws
		/// for a tag that is not defined in the project.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			List<GameObject> found = new List<GameObject>();
			foreach (GameObject g in Engine.objects)
			{
				if (g.tag == tag && g.activeInHierarchy)
				{
					found.Add(g);
				}
			}
			return found.ToArray();
		}
	}

	// Object.Instantiate: copies a hierarchy; every instance field of each component is copied (base types too),
	// references into the copied hierarchy point at the copies, List<T> and T[] become new collections.
	static class Cloner
	{
		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		internal static Object Instantiate(Object original)
		{
			GameObject source = original as GameObject;
			if ((object)source == null && original is Component)
			{
				source = ((Component)original).go;
			}
			// Only a GameObject or a Component can be copied here, and any other Object throws.
			// Unity's Instantiate also clones other Objects, such as materials.
			if ((object)source == null || original.destroyed)
			{
				throw new ArgumentException("The Object you want to instantiate is null or not a GameObject/Component.");
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			List<Component> sources = new List<Component>();
			GameObject root = CopyTree(source, null, map, sources);
			foreach (Component c in sources)
			{
				Component copy = (Component)map[c];
				CopyFields(c, copy, map);
				copy.AfterCopy();
			}
			root.name = source.name + "(Clone)";
			root.transform.localPosition = source.transform.position;
			root.transform.localRotation = source.transform.rotation;
			Engine.AwakeTree(root);
			return map[original];
		}

		static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> map, List<Component> sources)
		{
			GameObject copy = new GameObject(source.name);
			copy.tag = source.tag;
			copy.layer = source.layer;
			copy.active = source.active;
			map[source] = copy;
			if ((object)parent != null)
			{
				copy.transform.parentTransform = parent;
				parent.children.Add(copy.transform);
			}
			foreach (Component c in source.components)
			{
				if (c.destroyed)
				{
					continue;
				}
				Component made = c is Transform ? copy.transform : (Component)Activator.CreateInstance(c.GetType(), true);
				if (!(c is Transform))
				{
					copy.Attach(made);
				}
				map[c] = made;
				sources.Add(c);
			}
			foreach (Transform child in source.transform.children)
			{
				CopyTree(child.go, copy.transform, map, sources);
			}
			return copy;
		}

		static void CopyFields(Component source, Component copy, Dictionary<Object, Object> map)
		{
			Assembly engine = typeof(Object).Assembly;
			for (Type t = source.GetType(); t != null && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(Fields))
				{
					if (t.Assembly == engine && f.IsDefined(typeof(NonSerializedAttribute), false))
					{
						continue;
					}
					f.SetValue(copy, CopyValue(f.GetValue(source), map));
				}
			}
		}

		static object CopyValue(object value, Dictionary<Object, Object> map)
		{
			Array array = value as Array;
			if (array != null && array.Rank == 1)
			{
				Array made = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++)
				{
					made.SetValue(Remap(array.GetValue(i), map), i);
				}
				return made;
			}
			if (value != null && value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>))
			{
				IList made = (IList)Activator.CreateInstance(value.GetType());
				foreach (object e in (IList)value)
				{
					made.Add(Remap(e, map));
				}
				return made;
			}
			return Remap(value, map);
		}

		static object Remap(object value, Dictionary<Object, Object> map)
		{
			Object o = value as Object;
			Object copy;
			if ((object)o != null && map.TryGetValue(o, out copy))
			{
				return copy;
			}
			return value;
		}
	}
}
