// Stand-in for UnityEngine (Unity is not on this machine): Object.Instantiate. A GameObject is copied
// with its children and components; fields are copied as Unity's serializer would (the game's public
// and [SerializeField] fields; every field of the stand-ins' own components), and references to objects
// or components inside the copied tree are pointed at their copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>Copies objects for Object.Instantiate.</summary>
	internal static class Cloning
	{
		static readonly Dictionary<Type, FieldInfo[]> copiedFields = new Dictionary<Type, FieldInfo[]>();
		static readonly MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

		internal static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
		{
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			if (original is GameObject go)
			{
				return CloneTree(go, parent, worldPositionStays, position, rotation, map);
			}
			if (original is Component component)
			{
				CloneTree(component.gameObject, parent, worldPositionStays, position, rotation, map);
				return map[component];
			}
			Object clone = (Object)memberwiseClone.Invoke(original, null);
			clone.NewInstanceId();
			clone.name = original.name + "(Clone)";
			return clone;
		}

		static GameObject CloneTree(GameObject original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation, Dictionary<Object, Object> map)
		{
			GameObject root = CopyStructure(original, map);
			foreach (KeyValuePair<Object, Object> pair in map.ToList())
			{
				if (pair.Key is Component from && !(from is Transform))
				{
					CopyFields(from, (Component)pair.Value, map);
				}
			}
			root.name = original.name + "(Clone)";
			Transform t = root.transform;
			if (parent != null)
			{
				t.parentValue = parent;
				parent.children.Add(t);
				SetInScene(t, parent.gameObject.inScene);
			}
			else
			{
				SetInScene(t, true);
				Engine.roots.Add(root);
			}
			if (position.HasValue)
			{
				t.position = position.Value;
				t.rotation = rotation.Value;
			}
			else if (worldPositionStays && parent != null)
			{
				t.position = original.transform.position;
				t.rotation = original.transform.rotation;
			}
			Engine.RefreshActive(root);
			return root;
		}

		static void SetInScene(Transform t, bool inScene)
		{
			t.gameObject.inScene = inScene;
			foreach (Transform child in t.children)
			{
				SetInScene(child, inScene);
			}
		}

		/// <summary>New objects and blank components for the tree, outside the scene and not yet awake.</summary>
		static GameObject CopyStructure(GameObject original, Dictionary<Object, Object> map)
		{
			Transform from = original.transform;
			Type[] rect = from is RectTransform ? new[] { typeof(RectTransform) } : new Type[0];
			GameObject copy = new GameObject(original.name, false, rect);
			copy.activeSelfValue = original.activeSelfValue;
			copy.layer = original.layer;
			copy.IsPlaceholder = original.IsPlaceholder;
			copy.placeholderDepth = original.placeholderDepth;
			map[original] = copy;
			Transform to = copy.transform;
			map[from] = to;
			to.localPosition = from.localPosition;
			to.localRotation = from.localRotation;
			to.localScale = from.localScale;
			if (from is RectTransform)
			{
				foreach (FieldInfo field in typeof(RectTransform).GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					field.SetValue(to, field.GetValue(from));
				}
			}
			foreach (Component c in original.components.Skip(1))
			{
				if (c.destroyed)
				{
					continue;
				}
				Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
				cc.gameObject = copy;
				cc.serialized = true;
				if (c is Behaviour b)
				{
					((Behaviour)cc).enabled = b.enabled;
				}
				copy.components.Add(cc);
				map[c] = cc;
			}
			foreach (Transform child in from.children)
			{
				if (child.gameObject.destroyed)
				{
					continue;
				}
				GameObject childCopy = CopyStructure(child.gameObject, map);
				childCopy.transform.parentValue = to;
				to.children.Add(childCopy.transform);
			}
			return copy;
		}

		/// <summary>Fields that Instantiate copies: every field of the stand-ins' own types, the serialized ones of the game's.</summary>
		static FieldInfo[] CopiedFields(Type type)
		{
			FieldInfo[] fields;
			if (!copiedFields.TryGetValue(type, out fields))
			{
				List<FieldInfo> list = new List<FieldInfo>();
				for (Type t = type; t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
				{
					if (t.Assembly == typeof(Object).Assembly)
					{
						list.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly));
					}
				}
				list.AddRange(Placeholders.SerializedFields(type));
				fields = list.ToArray();
				copiedFields[type] = fields;
			}
			return fields;
		}

		static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
		{
			foreach (FieldInfo field in CopiedFields(from.GetType()))
			{
				field.SetValue(to, Remap(field.GetValue(from), map));
			}
		}

		/// <summary>A reference into the copied tree becomes the copy; arrays and lists of objects are copied the same way; events start empty.</summary>
		static object Remap(object value, Dictionary<Object, Object> map)
		{
			if (value != null && IsUnityEvent(value.GetType()))
			{
				return Activator.CreateInstance(value.GetType(), true);
			}
			Object copy;
			if (value is Object o && map.TryGetValue(o, out copy))
			{
				return copy;
			}
			if (value is Array array && typeof(Object).IsAssignableFrom(array.GetType().GetElementType()))
			{
				Array result = (Array)array.Clone();
				for (int i = 0; i < result.Length; i++)
				{
					result.SetValue(Remap(result.GetValue(i), map), i);
				}
				return result;
			}
			if (value is IList list && value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>)
				&& typeof(Object).IsAssignableFrom(value.GetType().GetGenericArguments()[0]))
			{
				IList result = (IList)Activator.CreateInstance(value.GetType());
				foreach (object item in list)
				{
					result.Add(Remap(item, map));
				}
				return result;
			}
			return value;
		}

		/// <summary>UnityEvents are copied without their listeners (Unity keeps only listeners set in the editor).</summary>
		static bool IsUnityEvent(Type type)
		{
			for (Type t = type; t != null; t = t.BaseType)
			{
				if (t.Namespace == "UnityEngine.Events" && t.Name.StartsWith("UnityEvent"))
				{
					return true;
				}
			}
			return false;
		}
	}
}
