// Stand-in for UnityEngine (Unity is not on this machine): the base of the game's scripts.
// Engine.RunFrame sends Awake/OnEnable/Start/Update/LateUpdate/OnDisable/OnDestroy by reflection
// and steps the coroutines started here.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>A scripted behaviour: life-cycle messages come from the frame loop (Engine), coroutines run in it.</summary>
	public class MonoBehaviour : Behaviour
	{
		internal bool started;
		internal readonly List<Coroutine> coroutines = new List<Coroutine>();

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return this.StartCoroutine(routine, null);
		}

		/// <summary>Starts the coroutine method of that name (with one argument or none).</summary>
		public Coroutine StartCoroutine(string methodName)
		{
			return this.StartCoroutine(methodName, null);
		}

		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo method = Messaging.FindMethod(this.GetType(), methodName);
			if (method == null)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			object[] args = method.GetParameters().Length == 0 ? null : new[] { value };
			return this.StartCoroutine((IEnumerator)method.Invoke(this, args), methodName);
		}

		Coroutine StartCoroutine(IEnumerator routine, string methodName)
		{
			if (!this.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + this.name + "' is inactive!");
				return null;
			}
			Coroutine coroutine = new Coroutine(this, routine, methodName);
			this.coroutines.Add(coroutine);
			coroutine.Step();
			return coroutine;
		}

		public void StopCoroutine(string methodName)
		{
			this.Stop(this.coroutines.Where(c => c.methodName == methodName));
		}

		public void StopCoroutine(IEnumerator routine)
		{
			this.Stop(this.coroutines.Where(c => c.routine == routine));
		}

		public void StopCoroutine(Coroutine routine)
		{
			this.Stop(this.coroutines.Where(c => c == routine));
		}

		public void StopAllCoroutines()
		{
			this.Stop(this.coroutines);
		}

		void Stop(IEnumerable<Coroutine> which)
		{
			foreach (Coroutine c in which.ToList())
			{
				c.finished = true;
				this.coroutines.Remove(c);
			}
		}

		/// <summary>Steps this behaviour's coroutines once (from the frame loop); true if one of them ended.</summary>
		internal bool StepCoroutines()
		{
			foreach (Coroutine c in this.coroutines.ToList())
			{
				c.Step();
			}
			return this.coroutines.RemoveAll(c => c.finished) > 0;
		}
	}
}
