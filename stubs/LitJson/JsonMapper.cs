// Stand-in for LitJson (not served by the package registry here): the members the game calls,
// handed on to System.Text.Json.
using System.Collections.Generic;
using System.Text.Json;

namespace LitJson
{
    public static class JsonMapper
    {
        public static JsonData ToObject(string json) => new JsonData(JsonDocument.Parse(json).RootElement.Clone());
    }

    public class JsonData
    {
        readonly JsonElement element;
        internal JsonData(JsonElement element) { this.element = element; }

        /// <summary>The length of an array.</summary>
        public int Count => element.GetArrayLength();
        public JsonData this[int index] => new JsonData(element[index]);
        public JsonData this[string key] => element.TryGetProperty(key, out var value) ? new JsonData(value) : throw new KeyNotFoundException(key);
        /// <summary>
        /// For an array this stub gives false, where LitJson throws.
        /// </summary>
        public bool ContainsKey(string key) => element.ValueKind == JsonValueKind.Object && element.TryGetProperty(key, out _);
        public bool IsInt => element.ValueKind == JsonValueKind.Number && element.TryGetInt32(out _);
        public static explicit operator int(JsonData data) => data.element.GetInt32();
        /// <summary>A string's value; anything else as JSON text.</summary>
        public override string ToString() => element.ValueKind == JsonValueKind.String ? element.GetString() : element.GetRawText();
    }
}
