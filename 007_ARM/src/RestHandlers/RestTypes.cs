using System;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace ARM.RestHandlers
{
    /// <summary>
    /// A handler that answers a request body with its data.
    /// </summary>
    internal interface IRestHandler
    {
        object GetData(string body, UserInfo userInfo, out string err);
    }

    /// <summary>
    /// Form of an SQL maket result.
    /// </summary>
    public enum ResultType
    {
        Json,
        Xml,
        CSV,
    }

    /// <summary>
    /// State of an asynchronous request.
    /// </summary>
    public enum ReqState
    {
        Processing,
    }

    /// <summary>
    /// Writes the property names of serialized objects in lower case.
    /// </summary>
    public class LowercaseContractResolver : DefaultContractResolver
    {
        protected override string ResolvePropertyName(string propertyName)
        {
            return propertyName.ToLower();
        }
    }

    /// <summary>
    /// Reads and writes JSON as it is, changing only the case of the first letter of each property
    /// name to lower ("IdFiders" reads as "idFiders", "Data" as "data").
    /// </summary>
    public class CaseOnlyConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(object) || typeof(JToken).IsAssignableFrom(objectType);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            return reader.TokenType == JsonToken.Null ? null : Fix(JToken.Load(reader));
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            Fix(value as JToken ?? JToken.FromObject(value)).WriteTo(writer);
        }

        private static JToken Fix(JToken token)
        {
            switch (token)
            {
                case JObject obj:
                    return new JObject(obj.Properties().Select(p => new JProperty(
                        p.Name.Length == 0 ? p.Name : char.ToLowerInvariant(p.Name[0]) + p.Name.Substring(1), Fix(p.Value))));
                case JArray arr:
                    return new JArray(arr.Select(Fix));
                default:
                    return token;
            }
        }
    }
}
