// Stand-in for UnityEngine (Unity is not on this machine): the base of every engine object.
// A destroyed object compares equal to null, as in Unity.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>Base of every engine object: a name, an id, and Unity's "destroyed equals null" rule.</summary>
	public class Object
	{
		static int nextInstanceId = 1;

		internal bool destroyed;
		int instanceId = nextInstanceId++;
		string objectName;

		public virtual string name
		{
			get { return this.objectName; }
			set { this.objectName = value; }
		}

		internal void NewInstanceId()
		{
			this.instanceId = nextInstanceId++;
		}

		public int GetInstanceID()
		{
			return this.instanceId;
		}

		public override int GetHashCode()
		{
			return this.instanceId;
		}

		public override bool Equals(object other)
		{
			return other is Object o ? this == o : other == null && this.destroyed;
		}

		public override string ToString()
		{
			return (this.name ?? "") + " (" + this.GetType().FullName + ")";
		}

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = (object)a == null || a.destroyed;
			bool bNull = (object)b == null || b.destroyed;
			if (aNull || bNull)
			{
				return aNull && bNull;
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static implicit operator bool(Object o)
		{
			return (object)o != null && !o.destroyed;
		}

		/// <summary>Removes the object (a GameObject with its children, or one component) at the end of the frame.</summary>
		public static void Destroy(Object obj)
		{
			Engine.ScheduleDestroy(obj, 0f);
		}

		public static void Destroy(Object obj, float t)
		{
			Engine.ScheduleDestroy(obj, t);
		}

		/// <summary>
		/// Does nothing in this stub, unlike Unity, which moves the object into a scene that is
		/// kept when another scene loads.
		/// </summary>
		public static void DontDestroyOnLoad(Object target)
		{
		}

		public static Object Instantiate(Object original)
		{
			return Cloning.Clone(original, null, false, null, null);
		}

		public static Object Instantiate(Object original, Transform parent)
		{
			return Cloning.Clone(original, parent, false, null, null);
		}

		public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace)
		{
			return Cloning.Clone(original, parent, instantiateInWorldSpace, null, null);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Cloning.Clone(original, null, true, position, rotation);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent)
		{
			return Cloning.Clone(original, parent, true, position, rotation);
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Cloning.Clone(original, null, false, null, null);
		}

		public static T Instantiate<T>(T original, Transform parent) where T : Object
		{
			return (T)Cloning.Clone(original, parent, false, null, null);
		}

		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
		{
			return (T)Cloning.Clone(original, parent, worldPositionStays, null, null);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			return (T)Cloning.Clone(original, null, true, position, rotation);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
		{
			return (T)Cloning.Clone(original, parent, true, position, rotation);
		}

		/// <summary>The first live, active scene object of that type (a component, or a GameObject), a real one before a placeholder.</summary>
		public static Object FindObjectOfType(Type type)
		{
			Object[] found = FindObjectsOfType(type);
			// Placeholder objects exist only in this stub. A component on a placeholder is
			// returned only when no match outside placeholders is found.
			return found.FirstOrDefault(o => !(o is Component c) || !c.gameObject.IsPlaceholder) ?? found.FirstOrDefault();
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			return (T)FindObjectOfType(typeof(T));
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in Engine.AllSceneObjects())
			{
				if (!go.activeInHierarchy)
				{
					continue;
				}
				if (type.IsInstanceOfType(go))
				{
					found.Add(go);
				}
				foreach (Component c in go.components)
				{
					if (type.IsInstanceOfType(c) && (!(c is Behaviour b) || b.enabled))
					{
						found.Add(c);
					}
				}
			}
			return found.ToArray();
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			return FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
		}
	}
}
