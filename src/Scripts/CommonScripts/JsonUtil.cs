/*
 * Lookups into a JsonData object that report success instead of throwing; each one also sets its
 * out value.
 */
namespace VirusGame
{
    /// <summary>
    /// 读取Json字段，字段不存在时返回false和默认值
    /// </summary>
    public static class JsonUtil
    {
        public static bool TryGetValue(JsonData data, string key, out int value)
        {
            value = 0;
            // A key holding a non-integer value, e.g. a string "5", is treated as missing.
            if (data == null || !data.ContainsKey(key) || !data[key].IsInt)
            {
                return false;
            }
            value = (int)data[key];
            return true;
        }

        public static bool TryGetValue(JsonData data, string key, out string value)
        {
            value = null;
            if (data == null || !data.ContainsKey(key))
            {
                return false;
            }
            // A value of any type is accepted and converted with ToString.
            value = data[key].ToString();
            return true;
        }

        public static bool TryGetValueNew(JsonData data, string key, out JsonData value)
        {
            value = null;
            if (data == null || !data.ContainsKey(key))
            {
                return false;
            }
            // The node itself is returned, so nested objects and arrays can be walked further.
            value = data[key];
            return true;
        }
    }
}
