// Stand-in for the EasyJSON serializer (namespace EasyJSON: Serializer.Serialize/Deserialize):
// hands on to Newtonsoft.Json, writing the fields the engine's serializer writes (public fields
// and [SerializeField] ones; not static, readonly, const or [NonSerialized]) and no properties.
using System;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace EasyJSON
{
	public static class Serializer
	{
		class FieldsResolver : DefaultContractResolver
		{
			protected override List<MemberInfo> GetSerializableMembers(Type objectType)
			{
				List<MemberInfo> members = new List<MemberInfo>();
				for (Type t = objectType; t != null && t != typeof(object); t = t.BaseType)
				{
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (f.IsInitOnly || f.IsNotSerialized) continue;
						if (!f.IsPublic && !f.IsDefined(typeof(UnityEngine.SerializeField), true)) continue;
						members.Add(f);
					}
				}
				return members;
			}

			protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
			{
				JsonProperty property = base.CreateProperty(member, memberSerialization);
				property.Readable = true;
				property.Writable = true;
				return property;
			}
		}

		static JsonSerializerSettings Settings(bool readable)
		{
			JsonSerializerSettings settings = new JsonSerializerSettings();
			settings.ContractResolver = new FieldsResolver();
			// Lists made by a constructor are replaced, not appended to.
			settings.ObjectCreationHandling = ObjectCreationHandling.Replace;
			settings.ReferenceLoopHandling = ReferenceLoopHandling.Ignore;
			settings.Formatting = readable ? Formatting.Indented : Formatting.None;
			return settings;
		}

		/// <summary>The object as JSON text; readable gives indented text.</summary>
		public static string Serialize<T>(T obj, bool readable)
		{
			return JsonConvert.SerializeObject(obj, typeof(T), Settings(readable));
		}

		public static T Deserialize<T>(string json)
		{
			return JsonConvert.DeserializeObject<T>(json, Settings(false));
		}
	}
}
