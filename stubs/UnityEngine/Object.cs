/*
 * Stand-in for the Unity engine (not rebuilt): objects, game objects, components and transforms,
 * with only the members that the game's scripts and the other stubs call. Frames are run by the
 * host through EngineHost.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
	public class Object
	{
		string objectName = "";
		[NonSerialized] internal bool destroyed;

		public virtual string name { get { return objectName; } set { objectName = value; } }

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = (object)a == null || a.destroyed, bNull = (object)b == null || b.destroyed;
			return aNull || bNull ? aNull && bNull : (object)a == (object)b;
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public static implicit operator bool(Object o) { return o != null; }

		/// <summary>Clones a game object with its children and components; references into the
		/// original's hierarchy point into the clone, and each renderer gets its own materials.</summary>
		public static Object Instantiate(Object original)
		{
			// Unity's Instantiate takes any Object, and for a component it clones that component's
			// game object and returns the copied component; this stub casts to GameObject, so
			// anything else throws an InvalidCastException.
			GameObject source = (GameObject)original;
			Dictionary<object, object> map = new Dictionary<object, object>();
			GameObject copy = CloneTree(source, null, map);
			foreach (KeyValuePair<object, object> pair in map)
			{
				if (pair.Key is Transform || pair.Key is GameObject)
					continue;
				for (Type t = pair.Key.GetType(); t != typeof(Object); t = t.BaseType)
				{
					// Unity copies only serialised fields, which are public ones and those marked
					// SerializeField; this stub also copies private fields, and it skips only
					// those marked NonSerialized.
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						object value = f.GetValue(pair.Key);
						if (f.IsDefined(typeof(NonSerializedAttribute)))
							continue;
						object mapped;
						f.SetValue(pair.Value, value != null && map.TryGetValue(value, out mapped) ? mapped : value);
					}
				}
				Renderer renderer = pair.Value as Renderer;
				if (renderer != null)
					renderer.materials = Array.ConvertAll(renderer.materials, m => new Material(m));
			}
			copy.name = source.name + "(Clone)";
			return copy;
		}

		static GameObject CloneTree(GameObject source, Transform parent, Dictionary<object, object> map)
		{
			GameObject copy = new GameObject(source.name);
			copy.tag = source.tag;
			map[source] = copy;
			map[source.transform] = copy.transform;
			copy.transform.parent = parent;
			copy.transform.localPosition = source.transform.localPosition;
			copy.transform.localRotation = source.transform.localRotation;
			foreach (Component c in source.components)
			{
				if (!(c is Transform))
					map[c] = copy.AddComponent(c.GetType(), false);
			}
			foreach (Transform child in source.transform.children)
				CloneTree(child.gameObject, copy.transform, map);
			return copy;
		}

		/// <summary>Takes effect at the end of the frame.</summary>
		public static void Destroy(Object obj)
		{
			if (obj)
				EngineHost.toDestroy.Add(obj);
		}

		public static void DestroyImmediate(Object obj)
		{
			if (obj)
				obj.Kill();
		}

		internal virtual void Kill() { destroyed = true; }

		public override bool Equals(object o) { return base.Equals(o); }
		public override int GetHashCode() { return base.GetHashCode(); }
	}

	public sealed class GameObject : Object
	{
		internal List<Component> components = new List<Component>();
		public string tag = "Untagged";
		public Transform transform { get; private set; }

		public GameObject(string name)
		{
			this.name = name;
			transform = (Transform)AddComponent(typeof(Transform), false);
			EngineHost.scene.Add(this);
		}

		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public ParticleEmitter particleEmitter { get { return GetComponent<ParticleEmitter>(); } }

		/// <summary>Any live scene object with that name, children too; prefabs are not in the scene.</summary>
		public static GameObject Find(string name)
		{
			// Unity's Find skips inactive objects and reads a name containing '/' as a path
			// through the hierarchy; this stub has no active state and compares whole names only.
			return EngineHost.scene.Find(go => go.name == name);
		}

		public static GameObject FindGameObjectWithTag(string tag)
		{
			// Unity throws when the tag is not defined in the project; this stub accepts any
			// string and gives null when no object has it.
			return EngineHost.scene.Find(go => go.tag == tag);
		}

		/// <summary>A public GUIStyle field left null gets a new GUIStyle named after the field, as
		/// the editor's serialised defaults would.</summary>
		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T), true);
		}

		internal Component AddComponent(Type type, bool defaults)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			c.gameObject = this;
			components.Add(c);
			foreach (FieldInfo f in type.GetFields())
			{
				if (defaults && f.FieldType == typeof(GUIStyle) && f.GetValue(c) == null)
					f.SetValue(c, new GUIStyle { name = f.Name });
			}
			return c;
		}

		public T GetComponent<T>() where T : Component
		{
			foreach (Component c in components)
			{
				if (c is T)
					return (T)c;
			}
			return null;
		}

		public T[] GetComponentsInChildren<T>() where T : Component
		{
			List<T> found = new List<T>();
			foreach (Component c in components)
			{
				if (c is T)
					found.Add((T)c);
			}
			foreach (Transform child in transform.children)
				found.AddRange(child.gameObject.GetComponentsInChildren<T>());
			return found.ToArray();
		}

		/// <summary>Calls that method, public or private, on each of the object's MonoBehaviours.</summary>
		public void SendMessage(string methodName, object value = null)
		{
			bool received = false;
			foreach (Component c in components.ToArray())
			{
				if (c is MonoBehaviour && c)
					received |= ((MonoBehaviour)c).Call(methodName, value);
			}
			if (!received)
				Debug.Log("SendMessage " + methodName + " has no receiver!");
		}

		internal override void Kill()
		{
			base.Kill();
			foreach (Component c in components)
				c.destroyed = true;
			foreach (Transform child in transform.children.ToArray())
				child.gameObject.Kill();
			transform.parent = null;
			EngineHost.scene.Remove(this);
		}
	}

	public class Component : Object
	{
		[NonSerialized] internal GameObject gameObjectRef;

		public GameObject gameObject { get { return gameObjectRef; } internal set { gameObjectRef = value; } }
		public Transform transform { get { return gameObject.transform; } }
		public string tag { get { return gameObject.tag; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public Renderer renderer { get { return gameObject.renderer; } }
		public Rigidbody rigidbody { get { return gameObject.rigidbody; } }
		public ParticleEmitter particleEmitter { get { return gameObject.particleEmitter; } }

		public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }
		public T[] GetComponentsInChildren<T>() where T : Component { return gameObject.GetComponentsInChildren<T>(); }
		public void SendMessage(string methodName, object value = null) { gameObject.SendMessage(methodName, value); }

		internal override void Kill()
		{
			base.Kill();
			gameObject.components.Remove(this);
		}
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool started;
		static Dictionary<KeyValuePair<Type, string>, MethodInfo> methods = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();

		/// <summary>Calls the named method if this behaviour has one; says whether it had.</summary>
		internal bool Call(string methodName, object value = null)
		{
			KeyValuePair<Type, string> key = new KeyValuePair<Type, string>(GetType(), methodName);
			MethodInfo m;
			if (!methods.TryGetValue(key, out m))
				methods[key] = m = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (m == null)
				return false;
			try
			{
				m.Invoke(this, m.GetParameters().Length == 0 ? null : new object[] { value });
			}
			catch (TargetInvocationException e)
			{
				ExceptionDispatchInfo.Capture(e.InnerException).Throw();
			}
			return true;
		}
	}

	public class Transform : Component
	{
		[NonSerialized] internal Vector3 localPosition;
		[NonSerialized] internal Quaternion localRotation = Quaternion.identity;
		[NonSerialized] internal List<Transform> children = new List<Transform>();
		[NonSerialized] Transform parentTransform;

		/// <summary>Setting it keeps the world position and rotation.</summary>
		public Transform parent
		{
			get { return parentTransform; }
			set
			{
				Vector3 p = position;
				Quaternion r = rotation;
				if (parentTransform != null)
					parentTransform.children.Remove(this);
				parentTransform = value;
				if (value != null)
					value.children.Add(this);
				position = p;
				rotation = r;
			}
		}

		public Transform root { get { return parent == null ? this : parent.root; } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }
		public Transform FindChild(string name) { return children.Find(c => c.name == name); }

		public Vector3 position
		{
			// Unity scales a child's offset by the parent's scale; this stub's Transform has no
			// scale, so world position is only the parent's position plus its rotated offset.
			get { return parent == null ? localPosition : parent.position + parent.rotation * localPosition; }
			set { localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position); }
		}

		/// <summary>Setting it normalises the quaternion; a zero quaternion becomes the identity.</summary>
		public Quaternion rotation
		{
			get { return parent == null ? localRotation : parent.rotation * localRotation; }
			set
			{
				Quaternion q = value.Normalized();
				localRotation = parent == null ? q : Quaternion.Inverse(parent.rotation) * q;
			}
		}

		public Vector3 eulerAngles { get { return rotation.eulerAngles; } }

		public void Translate(Vector3 translation, Space relativeTo = Space.Self)
		{
			position += relativeTo == Space.Self ? rotation * translation : translation;
		}

		public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z)); }

		public void Rotate(Vector3 eulerAngles) { localRotation = localRotation * Quaternion.Euler(eulerAngles); }

		public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z)); }

		public void LookAt(Vector3 worldPosition) { rotation = Quaternion.LookRotation(worldPosition - position); }

		public Vector3 TransformDirection(Vector3 direction) { return rotation * direction; }

		public Vector3 InverseTransformDirection(Vector3 direction) { return Quaternion.Inverse(rotation) * direction; }
	}
}
