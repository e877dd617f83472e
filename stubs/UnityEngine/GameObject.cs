// Stand-in for UnityEngine (Unity is not on this machine): a named object in the scene tree
// holding components. Its Transform holds the parent/child hierarchy.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// A named scene object with components. <see cref="IsPlaceholder"/> marks blank content that stands
	/// for what a scene or prefab would hold: on such objects a missing child (Transform.Find) or a
	/// missing component (GetComponent) is made blank on demand.
	/// </summary>
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelfValue = true;
		internal bool activeCached;
		internal bool inScene = true;
		internal int placeholderDepth;

		/// <summary>Blank content standing for a scene or prefab part: lookups inside it make what they ask for.</summary>
		public bool IsPlaceholder { get; set; }

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name) : this(name, true)
		{
		}

		public GameObject(string name, params Type[] components) : this(name, true, components)
		{
		}

		internal GameObject(string name, bool inScene, params Type[] components)
		{
			this.name = name;
			this.inScene = inScene;
			bool rect = components.Any(t => typeof(RectTransform).IsAssignableFrom(t));
			Transform t = rect ? new RectTransform() : new Transform();
			t.gameObject = this;
			this.components.Add(t);
			if (inScene)
			{
				Engine.roots.Add(this);
			}
			foreach (Type type in components)
			{
				if (!typeof(Transform).IsAssignableFrom(type))
				{
					this.AddComponent(type);
				}
			}
			Engine.RefreshActive(this);
		}

		public Transform transform
		{
			get { return (Transform)this.components[0]; }
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		public int layer { get; set; }

		public bool activeSelf
		{
			get { return this.activeSelfValue; }
		}

		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = this.transform; t != null; t = t.parent)
				{
					if (!t.gameObject.activeSelfValue)
					{
						return false;
					}
				}
				return this.inScene && !this.destroyed;
			}
		}

		public void SetActive(bool value)
		{
			if (this.activeSelfValue == value)
			{
				return;
			}
			this.activeSelfValue = value;
			Engine.RefreshActive(this);
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)this.AddComponent(typeof(T));
		}

		/// <summary>Adds a component (and the ones its [RequireComponent] names); it wakes at once if the object is active.</summary>
		public Component AddComponent(Type componentType)
		{
			foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
			{
				foreach (Type needed in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
				{
					if (needed != null && this.FindComponent(needed) == null)
					{
						this.AddComponent(needed);
					}
				}
			}
			if (typeof(Transform).IsAssignableFrom(componentType))
			{
				if (componentType == typeof(RectTransform) && !(this.transform is RectTransform))
				{
					this.transform.ReplaceWith(new RectTransform());
				}
				return this.transform;
			}
			Component c = (Component)Activator.CreateInstance(componentType, true);
			c.gameObject = this;
			c.serialized = Engine.scriptDepth == 0 || this.IsPlaceholder;
			this.components.Add(c);
			if (this.activeCached && !Engine.loadingScene)
			{
				Engine.Awaken(c);
			}
			return c;
		}

		internal Component FindComponent(Type type)
		{
			foreach (Component c in this.components)
			{
				if (!c.destroyed && type.IsInstanceOfType(c))
				{
					return c;
				}
			}
			return null;
		}

		public T GetComponent<T>()
		{
			return (T)(object)this.GetComponent(typeof(T));
		}

		/// <summary>
		/// The first component of that type; on a placeholder object a missing concrete one is added blank,
		/// except a game script on a top placeholder that the host built with its scripts (its content is
		/// known, as a prefab's is).
		/// </summary>
		public Component GetComponent(Type type)
		{
			Component found = this.FindComponent(type);
			bool known = this.placeholderDepth == 0 && type.Assembly != typeof(Object).Assembly && this.components.Any(c => c.GetType().Assembly != typeof(Object).Assembly);
			if (found == null && this.IsPlaceholder && !known && typeof(Component).IsAssignableFrom(type) && !type.IsAbstract)
			{
				found = this.AddComponent(type);
			}
			return found;
		}

		public Component[] GetComponents(Type type)
		{
			return this.components.Where(c => !c.destroyed && type.IsInstanceOfType(c)).ToArray();
		}

		public T[] GetComponentsInChildren<T>()
		{
			return this.GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			return this.GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
		}

		/// <summary>Components of that type on this object and its descendants, depth first (inactive ones only if asked).</summary>
		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			List<Component> found = new List<Component>();
			this.CollectInChildren(type, includeInactive, found);
			return found.ToArray();
		}

		void CollectInChildren(Type type, bool includeInactive, List<Component> found)
		{
			if (!includeInactive && !this.activeInHierarchy)
			{
				return;
			}
			found.AddRange(this.GetComponents(type));
			foreach (Transform child in this.transform.children.ToList())
			{
				child.gameObject.CollectInChildren(type, includeInactive, found);
			}
		}

		/// <summary>The active scene object with that name (a real one before a placeholder), or at that path ("a/b"; "/a/b" starts at a root).</summary>
		public static GameObject Find(string name)
		{
			if (name.Contains("/"))
			{
				bool fromRoot = name.StartsWith("/");
				string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
				IEnumerable<GameObject> starts = fromRoot ? Engine.roots.ToList() : Engine.AllSceneObjects();
				foreach (GameObject start in starts)
				{
					if (start.name == parts[0] && start.activeInHierarchy)
					{
						Transform found = parts.Length > 1 ? start.transform.FindExisting(parts[1]) : start.transform;
						if (found != null && found.gameObject.activeInHierarchy)
						{
							return found.gameObject;
						}
					}
				}
				return null;
			}
			return Engine.Prefer(Engine.AllSceneObjects().Where(go => go.name == name && go.activeInHierarchy));
		}

		public void SendMessage(string methodName)
		{
			Messaging.Send(this, methodName, null, false, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, object value)
		{
			Messaging.Send(this, methodName, value, true, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			Messaging.Send(this, methodName, null, false, options);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			Messaging.Send(this, methodName, value, true, options);
		}

		public void BroadcastMessage(string methodName)
		{
			Messaging.Broadcast(this, methodName, null, false, SendMessageOptions.RequireReceiver);
		}

		public void BroadcastMessage(string methodName, object parameter)
		{
			Messaging.Broadcast(this, methodName, parameter, true, SendMessageOptions.RequireReceiver);
		}

		public void BroadcastMessage(string methodName, SendMessageOptions options)
		{
			Messaging.Broadcast(this, methodName, null, false, options);
		}

		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			Messaging.Broadcast(this, methodName, parameter, true, options);
		}

		public void SendMessageUpwards(string methodName)
		{
			Messaging.Upwards(this, methodName, null, false, SendMessageOptions.RequireReceiver);
		}
	}
}
