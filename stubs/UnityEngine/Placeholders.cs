// Stand-in for UnityEngine (Unity is not on this machine): blank content for what scenes and prefabs
// would hold. Unity fills a script's serialized fields from the scene before Awake; here a field of a
// GameObject or component type that is still null gets a blank object named after the field, made as a
// child of the script's object and marked GameObject.IsPlaceholder (so lookups inside it make what they
// ask for). This is done only for scripts that stand for scene or prefab content: those the host adds
// (outside any script call), those on placeholders and copies made by Instantiate; a script that game
// code adds with AddComponent starts with empty fields, as in Unity. Placeholders two levels deep get
// no placeholders of their own. Null serialized arrays, lists and strings become empty, as Unity's
// serializer leaves them, and engine assets (Sprite, AudioClip, ...) become blank ones named after the field.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>Makes blank placeholder objects and fills a script's empty serialized fields with them.</summary>
	internal static class Placeholders
	{
		/// <summary>Placeholders nested deeper than this get no placeholders of their own (scripts referring to each other).</summary>
		const int MaxDepth = 4;

		static readonly Dictionary<Type, FieldInfo[]> serializedFields = new Dictionary<Type, FieldInfo[]>();

		/// <summary>A blank child object named <paramref name="name"/> under <paramref name="parent"/> (a UI rect under a UI rect), holding a blank component of that type.</summary>
		internal static GameObject Make(string name, GameObject parent, Type componentType)
		{
			GameObject go = new GameObject(name, parent.transform is RectTransform ? new[] { typeof(RectTransform) } : new Type[0]);
			go.IsPlaceholder = true;
			go.placeholderDepth = parent.placeholderDepth + 1;
			go.transform.SetParent(parent.transform, false);
			if (componentType != null && componentType != typeof(Transform))
			{
				go.AddComponent(componentType);
			}
			return go;
		}

		/// <summary>Serialized fields as Unity sees them: public ones and [SerializeField] ones, not [NonSerialized], in the game's own types.</summary>
		internal static FieldInfo[] SerializedFields(Type type)
		{
			FieldInfo[] fields;
			if (!serializedFields.TryGetValue(type, out fields))
			{
				List<FieldInfo> list = new List<FieldInfo>();
				for (Type t = type; t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
				{
					list.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.Where(f => !f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), true))));
				}
				fields = list.ToArray();
				serializedFields[type] = fields;
			}
			return fields;
		}

		/// <summary>Gives the script's empty serialized fields blank values (before its Awake).</summary>
		internal static void Fill(MonoBehaviour script)
		{
			GameObject owner = script.gameObject;
			if (!script.serialized || owner.placeholderDepth >= MaxDepth)
			{
				return;
			}
			foreach (FieldInfo field in SerializedFields(script.GetType()))
			{
				if (field.GetValue(script) != null)
				{
					continue;
				}
				object value = Blank(field, owner);
				if (value != null)
				{
					field.SetValue(script, value);
				}
			}
		}

		static object Blank(FieldInfo field, GameObject owner)
		{
			Type type = field.FieldType;
			if (type == typeof(GameObject))
			{
				return Make(field.Name, owner, null);
			}
			if (typeof(Component).IsAssignableFrom(type) && !type.IsAbstract)
			{
				return Make(field.Name, owner, type).GetComponent(type);
			}
			if (typeof(Object).IsAssignableFrom(type) && !type.IsAbstract && type.Assembly == typeof(Object).Assembly)
			{
				Object asset = (Object)Activator.CreateInstance(type, true);
				asset.name = field.Name;
				return asset;
			}
			if (type == typeof(string))
			{
				return "";
			}
			if (type.IsArray)
			{
				return Array.CreateInstance(type.GetElementType(), 0);
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				return Activator.CreateInstance(type);
			}
			return null;
		}
	}
}
