// Stand-in for the Unity engine: JsonUtility (public and [SerializeField] fields of serializable types, no properties, enums as numbers, null arrays/strings written empty).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine
{
	public static class JsonUtility
	{
		private static readonly JsonSerializerOptions compact = Options(false), pretty = Options(true);

		public static string ToJson(object obj) => ToJson(obj, false);
		public static string ToJson(object obj, bool prettyPrint) => obj == null ? "" : JsonSerializer.Serialize(obj, obj.GetType(), prettyPrint ? pretty : compact);

		public static T FromJson<T>(string json)
		{
			// This stub puts no check on T, so it tries to build types derived from MonoBehaviour
			// or ScriptableObject; Unity refuses those here and points to FromJsonOverwrite.
			if (string.IsNullOrEmpty(json)) return default(T);
			try { return JsonSerializer.Deserialize<T>(json, compact); }
			catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message, e); }
		}

		private static JsonSerializerOptions Options(bool indented)
		{
			DefaultJsonTypeInfoResolver resolver = new DefaultJsonTypeInfoResolver();
			resolver.Modifiers.Add(FieldsOnly);
			JsonSerializerOptions o = new JsonSerializerOptions
			{
				IncludeFields = true,
				IgnoreReadOnlyFields = true,
				WriteIndented = indented,
				NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals,
				AllowTrailingCommas = true,
				TypeInfoResolver = resolver,
			};
			o.Converters.Add(new ByteArrayConverter());
			return o;
		}

		// Keeps the fields the engine serialises and adds the private [SerializeField] ones.
		private static void FieldsOnly(JsonTypeInfo info)
		{
			if (info.Kind != JsonTypeInfoKind.Object) return;
			for (int i = info.Properties.Count - 1; i >= 0; i--)
			{
				JsonPropertyInfo p = info.Properties[i];
				if (!(p.AttributeProvider is FieldInfo f) || f.IsDefined(typeof(NonSerializedAttribute), false) || !Serializable(f.FieldType)) info.Properties.RemoveAt(i);
				else EmptyForNull(p);
			}
			List<FieldInfo> hidden = new List<FieldInfo>();
			for (Type t = info.Type; t != null && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (f.IsDefined(typeof(SerializeField), false) && !f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsInitOnly && Serializable(f.FieldType)) hidden.Insert(0, f);
			foreach (FieldInfo f in hidden)
			{
				JsonPropertyInfo p = info.CreateJsonPropertyInfo(f.FieldType, f.Name);
				p.Get = f.GetValue;
				p.Set = f.SetValue;
				EmptyForNull(p);
				info.Properties.Add(p);
			}
		}

		// The engine writes a null array, list or string as an empty one, and a null serialisable class as its defaults.
		private static void EmptyForNull(JsonPropertyInfo p)
		{
			Type t = p.PropertyType;
			if (t.IsValueType || p.Get == null) return;
			Func<object, object> get = p.Get;
			p.Get = o => get(o) ?? (t == typeof(string) ? "" : t.IsArray ? Array.CreateInstance(t.GetElementType(), 0) : Activator.CreateInstance(t, true));
		}

		private static bool Serializable(Type t)
		{
			if (t.IsArray) return t.GetArrayRank() == 1 && Element(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Element(t.GetGenericArguments()[0]);
			return Element(t);
		}

		private static bool Element(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return t != typeof(IntPtr) && t != typeof(UIntPtr);
			if (t.IsArray || typeof(IEnumerable).IsAssignableFrom(t) || typeof(Object).IsAssignableFrom(t) || t.IsAbstract || t.IsGenericType) return false;
			return t.IsDefined(typeof(SerializableAttribute), false) && t.Namespace != "System";
		}

		// Byte arrays as arrays of numbers, as the engine writes them (not base64).
		private sealed class ByteArrayConverter : JsonConverter<byte[]>
		{
			public override byte[] Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
			{
				if (reader.TokenType == JsonTokenType.Null) return null;
				if (reader.TokenType != JsonTokenType.StartArray) throw new JsonException("byte array expected");
				List<byte> bytes = new List<byte>();
				while (reader.Read() && reader.TokenType != JsonTokenType.EndArray) bytes.Add(reader.GetByte());
				return bytes.ToArray();
			}

			public override void Write(Utf8JsonWriter writer, byte[] value, JsonSerializerOptions options)
			{
				writer.WriteStartArray();
				foreach (byte b in value) writer.WriteNumberValue(b);
				writer.WriteEndArray();
			}
		}
	}
}
