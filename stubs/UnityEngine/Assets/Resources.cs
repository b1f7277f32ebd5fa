// Stand-in for the Unity engine's Resources: text assets are read from Resources/ under
// Application.dataPath; art (textures, sprites, materials, shaders, fonts, audio clips, meshes) comes
// back as blank placeholders, one per path and type; prefabs exist only where the host registers them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly string[] s_TextExtensions = { ".json", ".txt", ".bytes" };
		static readonly Dictionary<string, Object> s_Registered = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
		static readonly Dictionary<string, List<Object>> s_Blanks = new Dictionary<string, List<Object>>(StringComparer.OrdinalIgnoreCase);
		static readonly Dictionary<string, Object> s_Builtin = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

		/// <summary>
		/// Not a Unity API: the stand-in's hook for the host, which registers here the prefabs and
		/// assets a project's Resources folder would hold. Load consults these first.
		/// </summary>
		public static void RegisterAsset(string path, Object asset)
		{
			s_Registered[Normalize(path)] = asset;
		}

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static T Load<T>(string path) where T : Object
		{
			return (T)Load(path, typeof(T));
		}

		// Returns null for a missing path or an asset of another type, as the engine does.
		public static Object Load(string path, Type systemTypeInstance)
		{
			if (string.IsNullOrEmpty(path) || systemTypeInstance == null) return null;
			string key = Normalize(path);
			Object registered;
			if (s_Registered.TryGetValue(key, out registered) && !Object.IsNull(registered))
				return Match(registered, systemTypeInstance);
			TextAsset text = LoadText(key);
			if (text != null) return systemTypeInstance.IsInstanceOfType(text) ? text : null;
			return Blank(key, systemTypeInstance);
		}

		// Unloaded assets stay usable (the engine reloads them on access), so nothing changes here.
		public static void UnloadAsset(Object assetToUnload)
		{
			if (assetToUnload is GameObject || assetToUnload is Component || assetToUnload is AssetBundle)
				Debug.LogError("UnloadAsset may only be used on individual assets and can not be used on GameObject's / Components / AssetBundles or GameManagers");
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			AsyncOperation op = new AsyncOperation();
			op.progress = 1f;
			op.isDone = true;
			return op;
		}

		public static Object GetBuiltinResource(Type type, string path)
		{
			if (type == null || string.IsNullOrEmpty(path)) return null;
			string key = type.FullName + ":" + path;
			Object asset;
			if (s_Builtin.TryGetValue(key, out asset) && !Object.IsNull(asset)) return asset;
			asset = CreateBlank(ConcreteType(type), Path.GetFileNameWithoutExtension(path), null);
			if (asset != null) s_Builtin[key] = asset;
			return asset;
		}

		static string Normalize(string path)
		{
			return (path ?? "").Replace('\\', '/').Trim('/');
		}

		static Object Match(Object asset, Type type)
		{
			if (type.IsInstanceOfType(asset)) return asset;
			GameObject go = asset as GameObject;
			if (go != null && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
			Component c = asset as Component;
			if (c != null && type == typeof(GameObject)) return c.gameObject;
			if (c != null && typeof(Component).IsAssignableFrom(type)) return c.gameObject.GetComponent(type);
			return null;
		}

		static TextAsset LoadText(string key)
		{
			string root = Path.Combine(Application.dataPath, "Resources");
			foreach (string extension in s_TextExtensions)
			{
				string file = Path.Combine(root, key + extension);
				if (!File.Exists(file)) continue;
				byte[] bytes = File.ReadAllBytes(file);
				TextAsset asset = new TextAsset(bytes);
				asset.name = Path.GetFileName(key);
				return asset;
			}
			return null;
		}

		// Art types get a blank placeholder; prefabs, components and text assets that are not there
		// stay missing. A URL is never a Resources path.
		static Object Blank(string key, Type type)
		{
			if (key.Contains("://")) return null;
			Type concrete = ConcreteType(type);
			if (concrete == null) return null;
			List<Object> loaded;
			if (!s_Blanks.TryGetValue(key, out loaded)) s_Blanks[key] = loaded = new List<Object>();
			foreach (Object o in loaded)
				if (type.IsInstanceOfType(o) && !Object.IsNull(o)) return o;
			Object blank = CreateBlank(concrete, Path.GetFileName(key), key);
			if (blank != null) loaded.Add(blank);
			return blank;
		}

		static Type ConcreteType(Type type)
		{
			if (type == typeof(Texture)) return typeof(Texture2D);
			if (type.IsAbstract || type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type)) return null;
			if (type == typeof(TextAsset) || type == typeof(AssetBundle)) return null;
			if (!Serialization.IsEngineType(type)) return type; // a game asset type (ScriptableObject): blank settings
			if (typeof(Texture).IsAssignableFrom(type) || type == typeof(Sprite) || type == typeof(Material) || type == typeof(Shader)
				|| type == typeof(Font) || type == typeof(AudioClip) || type == typeof(Mesh))
				return type;
			return null;
		}

		static Object CreateBlank(Type type, string name, string key)
		{
			if (type == null) return null;
			Object blank;
			try { blank = (Object)Activator.CreateInstance(type, true); }
			catch (MissingMethodException) { return null; }
			blank.name = name;
			if (!Serialization.IsEngineType(type)) Serialization.InitCollections(blank);
			Sprite sprite = blank as Sprite;
			if (sprite != null && key != null)
			{
				// A sprite shares the blank texture loaded from the same path, as an imported sprite does.
				Texture2D texture = (Texture2D)Blank(key, typeof(Texture2D));
				sprite.SetTexture(texture);
			}
			return blank;
		}
	}
}
