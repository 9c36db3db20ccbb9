// Stand-in for JsonFx's JsonWriter: writes an object's public fields and settable properties as JSON, through Newtonsoft.Json.
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace JsonFx.Json
{
    public class JsonWriter
    {
        static readonly JsonSerializerSettings Settings = new JsonSerializerSettings { ContractResolver = new DataMembers() };

        public static string Serialize(object value) => JsonConvert.SerializeObject(value, Settings);

        // Computed read-only properties (such as a colour's linear form) are left out.
        class DataMembers : DefaultContractResolver
        {
            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var property = base.CreateProperty(member, memberSerialization);
                if (member is PropertyInfo p && p.GetSetMethod() == null) property.ShouldSerialize = _ => false;
                return property;
            }
        }
    }
}
