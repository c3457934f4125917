// Stands in for UnityEngine.JsonUtility: hands on to Newtonsoft.Json with the engine serializer's rules: public fields
// and [SerializeField] non-public fields, no properties, no [NonSerialized] fields, no dictionaries, no references to
// engine objects, no fields of class types that are not [Serializable]; a read replaces lists rather than adding.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
	public static class JsonUtility
	{
		sealed class FieldsOnlyResolver : DefaultContractResolver
		{
			protected override List<MemberInfo> GetSerializableMembers(Type objectType)
			{
				var members = new List<MemberInfo>();
				var chain = new List<Type>();
				for (var t = objectType; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType) chain.Insert(0, t);
				foreach (var t in chain)
				{
					foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
						if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
						if (!Supported(f.FieldType)) continue;
						members.Add(f);
					}
				}
				return members;
			}

			protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
			{
				var p = base.CreateProperty(member, memberSerialization);
				p.Readable = true;
				p.Writable = true;
				return p;
			}

			protected override JsonObjectContract CreateObjectContract(Type objectType)
			{
				var c = base.CreateObjectContract(objectType);
				c.MemberSerialization = MemberSerialization.Fields;
				return c;
			}

			protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
			{
				var list = new List<JsonProperty>();
				foreach (var m in GetSerializableMembers(type)) list.Add(CreateProperty(m, memberSerialization));
				return list;
			}

			static bool Supported(Type t)
			{
				if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return true;
				if (typeof(Object).IsAssignableFrom(t) || typeof(Delegate).IsAssignableFrom(t)) return false;
				if (t.IsArray) return t.GetArrayRank() == 1 && Supported(t.GetElementType());
				if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Supported(t.GetGenericArguments()[0]);
				if (typeof(IDictionary).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract) return false;
				if (t.IsValueType) return !t.IsGenericType || t.GetGenericTypeDefinition() != typeof(Nullable<>);
				return t.IsSerializable;
			}
		}

		/// <summary>
		/// Null fields are written as JSON null here. Unity's serializer has no null for these
		/// fields: it writes a null string as "" and a null field of a [Serializable] class as an
		/// object holding that class's default values.
		/// </summary>
		static readonly JsonSerializerSettings s_Settings = new JsonSerializerSettings
		{
			ContractResolver = new FieldsOnlyResolver(),
			ObjectCreationHandling = ObjectCreationHandling.Replace,
			ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
			MissingMemberHandling = MissingMemberHandling.Ignore,
			NullValueHandling = NullValueHandling.Include,
			FloatParseHandling = FloatParseHandling.Double,
		};

		public static string ToJson(object obj)
		{
			return ToJson(obj, false);
		}

		public static string ToJson(object obj, bool prettyPrint)
		{
			if (obj == null) return "";
			var serializer = JsonSerializer.Create(s_Settings);
			var sw = new StringWriter(System.Globalization.CultureInfo.InvariantCulture);
			using (var writer = new JsonTextWriter(sw))
			{
				writer.Formatting = prettyPrint ? Formatting.Indented : Formatting.None;
				writer.Indentation = 4;
				serializer.Serialize(writer, obj);
			}
			return sw.ToString();
		}

		public static T FromJson<T>(string json)
		{
			var o = FromJson(json, typeof(T));
			return o == null ? default(T) : (T)o;
		}

		public static object FromJson(string json, Type type)
		{
			// An empty document gives null: the scripts rely on it for a first run with no saved key.
			if (string.IsNullOrWhiteSpace(json)) return null;
			if (typeof(Object).IsAssignableFrom(type))
				throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
			try
			{
				// A top-level JSON array is read into an array or list type here. Unity accepts
				// only a JSON object at the top level and throws an ArgumentException for anything
				// else.
				return JsonConvert.DeserializeObject(json, type, s_Settings);
			}
			catch (JsonException e)
			{
				throw new ArgumentException("JSON parse error: " + e.Message);
			}
		}

		public static void FromJsonOverwrite(string json, object objectToOverwrite)
		{
			if (objectToOverwrite == null) throw new ArgumentNullException("objectToOverwrite");
			if (string.IsNullOrWhiteSpace(json)) throw new ArgumentException("JSON parse error: The document is empty.");
			try
			{
				JsonConvert.PopulateObject(json, objectToOverwrite, s_Settings);
			}
			catch (JsonException e)
			{
				throw new ArgumentException("JSON parse error: " + e.Message);
			}
		}
	}
}
