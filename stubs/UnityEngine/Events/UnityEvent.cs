// Stand-in for UnityEngine.Events (Unity is not on this machine): events that keep a list of
// listeners and call them, in the order added, on Invoke.
using System.Collections.Generic;

namespace UnityEngine.Events
{
	/// <summary>An event without arguments (Button.onClick).</summary>
	public class UnityEvent
	{
		readonly List<UnityAction> listeners = new List<UnityAction>();

		public void AddListener(UnityAction call)
		{
			this.listeners.Add(call);
		}

		public void RemoveListener(UnityAction call)
		{
			this.listeners.Remove(call);
		}

		public void RemoveAllListeners()
		{
			this.listeners.Clear();
		}

		/// <summary>Calls every listener; a listener added or removed meanwhile counts from the next call.</summary>
		public void Invoke()
		{
			foreach (UnityAction call in this.listeners.ToArray())
			{
				call();
			}
		}
	}

	/// <summary>An event with one argument.</summary>
	public class UnityEvent<T0>
	{
		readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

		public void AddListener(UnityAction<T0> call)
		{
			this.listeners.Add(call);
		}

		public void RemoveListener(UnityAction<T0> call)
		{
			this.listeners.Remove(call);
		}

		public void RemoveAllListeners()
		{
			this.listeners.Clear();
		}

		public void Invoke(T0 arg0)
		{
			foreach (UnityAction<T0> call in this.listeners.ToArray())
			{
				call(arg0);
			}
		}
	}

	/// <summary>An event with two arguments.</summary>
	public class UnityEvent<T0, T1>
	{
		readonly List<UnityAction<T0, T1>> listeners = new List<UnityAction<T0, T1>>();

		public void AddListener(UnityAction<T0, T1> call)
		{
			this.listeners.Add(call);
		}

		public void RemoveListener(UnityAction<T0, T1> call)
		{
			this.listeners.Remove(call);
		}

		public void RemoveAllListeners()
		{
			this.listeners.Clear();
		}

		public void Invoke(T0 arg0, T1 arg1)
		{
			foreach (UnityAction<T0, T1> call in this.listeners.ToArray())
			{
				call(arg0, arg1);
			}
		}
	}
}
