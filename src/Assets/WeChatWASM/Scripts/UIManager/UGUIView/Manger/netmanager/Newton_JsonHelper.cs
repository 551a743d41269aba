/*
 * Reads values from JSON object text with Json.NET, turning bad or missing input into null or an
 * empty string.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace cwbk_common
{
    /// <summary>
    /// Json 读取工具
    /// </summary>
    public static class Newton_JsonHelper
    {
        /// <summary>
        /// 解析 Json 对象，不是 Json 对象时返回 null
        /// </summary>
        public static JObject ParseJson(string json)
        {
            if (string.IsNullOrEmpty(json))
            {
                return null;
            }
            try
            {
                // Valid JSON that is not an object, such as [1] or 5, parses but gives null
                // through the cast.
                return JToken.Parse(json) as JObject;
            }
            catch (JsonException)
            {
                return null;
            }
        }

        /// <summary>
        /// 取 Json 对象中 key 的值：字符串与数字取原文，对象与数组取 Json 文本，没有时返回空串
        /// </summary>
        public static string GetValueFromJsonStr(string json, string key)
        {
            JObject jo = ParseJson(json);
            JToken value;
            if (jo == null || !jo.TryGetValue(key, out value) || value.Type == JTokenType.Null)
            {
                return string.Empty;
            }
            if (value.Type == JTokenType.Object || value.Type == JTokenType.Array)
            {
                // Objects and arrays come back compact, e.g. {"a":1}.
                return value.ToString(Formatting.None);
            }
            // Plain values come back without quotes: "abc" gives abc and 5 gives 5.
            return value.ToString();
        }
    }
}
