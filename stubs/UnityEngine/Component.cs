// Stand-in for UnityEngine (Unity is not on this machine): a part attached to a GameObject.
using System;
namespace UnityEngine
{
	/// <summary>A part attached to a GameObject; lookups and messages go through its object.</summary>
	public class Component : Object
	{
		internal GameObject owner;
		internal bool awoken;

		/// <summary>Stands for scene or prefab content (added by the host, made as a placeholder or copied by Instantiate), not added by a script.</summary>
		internal bool serialized;

		public GameObject gameObject
		{
			get { return this.owner; }
			internal set { this.owner = value; }
		}

		public Transform transform
		{
			get { return this.owner.transform; }
		}

		public override string name
		{
			get { return this.owner != null ? this.owner.name : base.name; }
			set
			{
				if (this.owner != null)
				{
					this.owner.name = value;
				}
				else
				{
					base.name = value;
				}
			}
		}

		public T GetComponent<T>()
		{
			return this.owner.GetComponent<T>();
		}

		public Component GetComponent(Type type)
		{
			return this.owner.GetComponent(type);
		}

		public T[] GetComponentsInChildren<T>()
		{
			return this.owner.GetComponentsInChildren<T>();
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			return this.owner.GetComponentsInChildren<T>(includeInactive);
		}

		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
		{
			return this.owner.GetComponentsInChildren(type, includeInactive);
		}

		public void SendMessage(string methodName)
		{
			this.owner.SendMessage(methodName);
		}

		public void SendMessage(string methodName, object value)
		{
			this.owner.SendMessage(methodName, value);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			this.owner.SendMessage(methodName, options);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			this.owner.SendMessage(methodName, value, options);
		}

		public void BroadcastMessage(string methodName)
		{
			this.owner.BroadcastMessage(methodName);
		}

		public void BroadcastMessage(string methodName, object parameter)
		{
			this.owner.BroadcastMessage(methodName, parameter);
		}

		public void BroadcastMessage(string methodName, SendMessageOptions options)
		{
			this.owner.BroadcastMessage(methodName, options);
		}

		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			this.owner.BroadcastMessage(methodName, parameter, options);
		}

		public void SendMessageUpwards(string methodName)
		{
			this.owner.SendMessageUpwards(methodName);
		}
	}
}
