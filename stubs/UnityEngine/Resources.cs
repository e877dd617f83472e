// Stand-in for UnityEngine (Unity is not on this machine): assets from the Resources folder, read
// from Engine.ResourceRoot. "a/b" is the file "a/b.*" (or "a/b") there. A TextAsset holds the file's
// bytes, and is null when there is no file. Any other asset (Sprite, AudioClip, Texture2D, fonts, ...)
// is a blank one named after the file; a GameObject (or an untyped load) is a blank prefab outside
// the scene, marked IsPlaceholder so lookups inside its copies make what they ask for.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	/// <summary>Loads assets by path from the resource folder (Engine.ResourceRoot); loads are cached.</summary>
	public static class Resources
	{
		static readonly Dictionary<Tuple<string, Type>, Object> cache = new Dictionary<Tuple<string, Type>, Object>();

		public static T Load<T>(string path) where T : Object
		{
			return Load(path, typeof(T)) as T;
		}

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			Tuple<string, Type> key = Tuple.Create(path, systemTypeInstance);
			Object asset;
			if (!cache.TryGetValue(key, out asset) || asset == null)
			{
				asset = Read(path, systemTypeInstance);
				cache[key] = asset;
			}
			return asset;
		}

		public static ResourceRequest LoadAsync<T>(string path) where T : Object
		{
			return LoadAsync(path, typeof(T));
		}

		public static ResourceRequest LoadAsync(string path)
		{
			return LoadAsync(path, typeof(Object));
		}

		/// <summary>Loads at once; the request is already done.</summary>
		public static ResourceRequest LoadAsync(string path, Type type)
		{
			ResourceRequest request = new ResourceRequest();
			request.loaded = Load(path, type);
			return request;
		}

		/// <summary>Drops the asset from the cache; the next load reads it again.</summary>
		public static void UnloadAsset(Object assetToUnload)
		{
			foreach (Tuple<string, Type> key in cache.Where(p => ReferenceEquals(p.Value, assetToUnload)).Select(p => p.Key).ToList())
			{
				cache.Remove(key);
			}
		}

		internal static void ClearCache()
		{
			cache.Clear();
		}

		static string FindFile(string path)
		{
			string full = Path.Combine(Engine.ResourceRoot, path);
			if (File.Exists(full))
			{
				return full;
			}
			string folder = Path.GetDirectoryName(full);
			if (!Directory.Exists(folder))
			{
				return null;
			}
			return Directory.GetFiles(folder, Path.GetFileName(full) + ".*").Where(f => !f.EndsWith(".meta")).OrderBy(f => f).FirstOrDefault();
		}

		static Object Read(string path, Type type)
		{
			string file = FindFile(path);
			string name = path.Substring(path.LastIndexOf('/') + 1);
			if (type == typeof(TextAsset) || (type == typeof(Object) && file != null && !IsImage(file)))
			{
				return file == null ? null : new TextAsset(File.ReadAllBytes(file)) { name = name };
			}
			if (type == typeof(GameObject) || type == typeof(Object))
			{
				GameObject prefab = Engine.NewPrefab(name);
				prefab.IsPlaceholder = true;
				return prefab;
			}
			if (type.IsAbstract || !typeof(Object).IsAssignableFrom(type))
			{
				return null;
			}
			Object asset;
			if (type == typeof(Texture2D) || type == typeof(Sprite))
			{
				Texture2D texture = file != null && IsImage(file) ? Texture2D.FromPng(File.ReadAllBytes(file)) : new Texture2D(0, 0);
				texture.name = name;
				asset = type == typeof(Sprite) ? Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f)) : texture;
			}
			else
			{
				asset = (Object)Activator.CreateInstance(type, true);
			}
			asset.name = name;
			return asset;
		}

		static bool IsImage(string file)
		{
			return file.EndsWith(".png", StringComparison.OrdinalIgnoreCase);
		}
	}
}
