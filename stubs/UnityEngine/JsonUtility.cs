// Engine stand-in (not the real engine): JsonUtility reads JSON into an object's serialized fields, as the engine does.
using System;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
	public static class JsonUtility
	{
		static readonly JsonSerializerOptions Values = new JsonSerializerOptions { IncludeFields = true };

		/// <summary>Fills a new T's public fields and [SerializeField] private ones (not [NonSerialized]) from the JSON's
		/// members of their names, nested objects and arrays alike; a field the JSON lacks keeps its default; properties are not read.</summary>
		public static T FromJson<T>(string json)
		{
			using (var document = JsonDocument.Parse(json)) return (T)Read(document.RootElement, typeof(T));
		}

		static object Read(JsonElement json, Type type)
		{
			if (json.ValueKind == JsonValueKind.Array && type.IsArray)
			{
				var array = Array.CreateInstance(type.GetElementType(), json.GetArrayLength());
				var i = 0;
				foreach (var item in json.EnumerateArray()) array.SetValue(Read(item, type.GetElementType()), i++);
				return array;
			}
			if (json.ValueKind != JsonValueKind.Object || type == typeof(string)) return json.Deserialize(type, Values);
			var o = Activator.CreateInstance(type, true);
			for (var t = type; t != null; t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if ((f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !f.IsDefined(typeof(NonSerializedAttribute), false) && json.TryGetProperty(f.Name, out var value))
						f.SetValue(o, Read(value, f.FieldType));
			return o;
		}
	}
}
