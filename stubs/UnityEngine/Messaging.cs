// Stand-in for UnityEngine (Unity is not on this machine): calling script methods by name, as Unity
// does for life-cycle messages and SendMessage/BroadcastMessage/SendMessageUpwards.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>Finds (cached per type) and calls a behaviour's method by name, with one argument or none.</summary>
	internal static class Messaging
	{
		static readonly Dictionary<Tuple<Type, string>, MethodInfo> methods = new Dictionary<Tuple<Type, string>, MethodInfo>();

		/// <summary>The most derived instance method of that name (any visibility) with at most one parameter.</summary>
		internal static MethodInfo FindMethod(Type type, string name)
		{
			Tuple<Type, string> key = Tuple.Create(type, name);
			MethodInfo found;
			if (!methods.TryGetValue(key, out found))
			{
				for (Type t = type; t != null && found == null; t = t.BaseType)
				{
					found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.Where(m => m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1)
						.OrderBy(m => m.GetParameters().Length)
						.FirstOrDefault();
				}
				methods[key] = found;
			}
			return found;
		}

		/// <summary>Sends a life-cycle message (no argument) to a script; returns what the method returned.</summary>
		internal static object CallLifecycle(Component c, string name)
		{
			object result;
			Invoke(c, name, null, false, out result);
			return result;
		}

		/// <summary>Calls the method if the component is a script that has it; false when there is no receiver.</summary>
		internal static bool Call(Component c, string name, object arg, bool hasArg)
		{
			object result;
			return Invoke(c, name, arg, hasArg, out result);
		}

		static bool Invoke(Component c, string name, object arg, bool hasArg, out object result)
		{
			result = null;
			if (!(c is MonoBehaviour) || c.destroyed)
			{
				return false;
			}
			MethodInfo method = FindMethod(c.GetType(), name);
			if (method == null)
			{
				return false;
			}
			ParameterInfo[] parameters = method.GetParameters();
			object[] args = null;
			if (parameters.Length == 1)
			{
				if (!hasArg && !parameters[0].HasDefaultValue)
				{
					return false;
				}
				args = new[] { hasArg ? arg : parameters[0].DefaultValue };
			}
			Engine.scriptDepth++;
			try
			{
				result = method.Invoke(c, args);
			}
			catch (TargetInvocationException e)
			{
				Engine.ReportException(e.InnerException ?? e);
			}
			finally
			{
				Engine.scriptDepth--;
			}
			return true;
		}

		static void Deliver(IEnumerable<GameObject> targets, string name, object arg, bool hasArg, SendMessageOptions options)
		{
			bool received = false;
			foreach (GameObject go in targets.ToList())
			{
				if (!go.activeInHierarchy)
				{
					continue;
				}
				foreach (Component c in go.components.ToList())
				{
					received |= Call(c, name, arg, hasArg);
				}
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + name + " has no receiver!");
			}
		}

		internal static void Send(GameObject go, string name, object arg, bool hasArg, SendMessageOptions options)
		{
			Deliver(new[] { go }, name, arg, hasArg, options);
		}

		internal static void Broadcast(GameObject go, string name, object arg, bool hasArg, SendMessageOptions options)
		{
			Deliver(Descendants(go), name, arg, hasArg, options);
		}

		internal static void Upwards(GameObject go, string name, object arg, bool hasArg, SendMessageOptions options)
		{
			List<GameObject> chain = new List<GameObject>();
			for (Transform t = go.transform; t != null; t = t.parent)
			{
				chain.Add(t.gameObject);
			}
			Deliver(chain, name, arg, hasArg, options);
		}

		static IEnumerable<GameObject> Descendants(GameObject go)
		{
			yield return go;
			foreach (Transform child in go.transform.children.ToList())
			{
				foreach (GameObject d in Descendants(child.gameObject))
				{
					yield return d;
				}
			}
		}
	}
}
