// Stand-in for Unity's JsonUtility, handed on to Newtonsoft.Json: fields only (public and [SerializeField]), never properties.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
	public static class JsonUtility
	{
		class FieldsOnly : DefaultContractResolver
		{
			protected override List<MemberInfo> GetSerializableMembers(Type objectType)
			{
				var members = new List<MemberInfo>();
				for (var t = objectType; t != null && t != typeof(object); t = t.BaseType)
					members.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.Where(f => !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), false))));
				return members;
			}

			protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
			{
				var p = base.CreateProperty(member, memberSerialization);
				p.Readable = p.Writable = true;
				return p;
			}
		}

		static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
		{
			ContractResolver = new FieldsOnly(),
			ObjectCreationHandling = ObjectCreationHandling.Replace
		};

		public static string ToJson(object obj) { return ToJson(obj, false); }

		public static string ToJson(object obj, bool prettyPrint)
		{
			return JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, Settings);
		}

		/// <summary>
		/// Top-level arrays and dictionary fields are read here, while Unity's JsonUtility does not
		/// support them.
		/// </summary>
		public static T FromJson<T>(string json) { return JsonConvert.DeserializeObject<T>(json, Settings); }
	}
}
