// The game's settings assets (ScriptableObjects), as the engine imports them: each file
// Resources/<Type>.asset.json holds the serialized fields of one asset of that game type, by field
// name; the host fills a new instance from it and registers it under the type's name, where
// ScriptableSingleton<T> loads it.
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Text.Json;
using UnityEngine;

namespace Host
{
	public static class Assets
	{
		public static void RegisterAll()
		{
			string folder = Path.Combine(Application.dataPath, "Resources");
			foreach (string file in Directory.GetFiles(folder, "*.asset.json"))
			{
				string name = Path.GetFileName(file).Replace(".asset.json", "");
				Type type = typeof(ShopCategorySettings).Assembly.GetType(name, true);
				ScriptableObject asset = ScriptableObject.CreateInstance(type);
				asset.name = name;
				using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file)))
					Fill(asset, doc.RootElement);
				Resources.RegisterAsset(name, asset);
			}
		}

		// Sets the fields named in the JSON object; the others keep their defaults.
		static void Fill(object target, JsonElement json)
		{
			foreach (JsonProperty p in json.EnumerateObject())
			{
				FieldInfo f = target.GetType().GetField(p.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				if (f == null) throw new MissingFieldException(target.GetType().Name, p.Name);
				f.SetValue(target, Read(f.FieldType, p.Value));
			}
		}

		// A value of the serializable kinds: numbers, bools, strings, enums (name or number),
		// Vector2 ([x, y]), lists and arrays, and serializable classes (objects).
		static object Read(Type type, JsonElement json)
		{
			if (type == typeof(string)) return json.GetString();
			if (type == typeof(bool)) return json.GetBoolean();
			if (type.IsEnum)
				return json.ValueKind == JsonValueKind.String ? Enum.Parse(type, json.GetString()) : Enum.ToObject(type, json.GetInt32());
			if (type.IsPrimitive) return Convert.ChangeType(json.GetDouble(), type);
			if (type == typeof(Vector2)) return new Vector2(json[0].GetSingle(), json[1].GetSingle());
			if (type.IsArray || typeof(IList).IsAssignableFrom(type))
			{
				Type item = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
				IList list = (IList)Activator.CreateInstance(typeof(System.Collections.Generic.List<>).MakeGenericType(item));
				foreach (JsonElement e in json.EnumerateArray()) list.Add(Read(item, e));
				if (!type.IsArray) return list;
				Array array = Array.CreateInstance(item, list.Count);
				list.CopyTo(array, 0);
				return array;
			}
			object value = Activator.CreateInstance(type, true);
			Fill(value, json);
			return value;
		}
	}
}
