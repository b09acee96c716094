/*
 * Wraps Newtonsoft.Json with one static settings object shared by serialization and
 * deserialization, so dates written here are read back in the same pattern.
 */
using System;
using Newtonsoft.Json;

namespace paul.json
{
    /// <summary>
    /// JSON序列化（Newtonsoft.Json）。时间写成 "yyyy-MM-dd HH:mm:ss"。
    /// </summary>
    public static class JsonHelper
    {
        /// <summary>
        /// Dates are written without milliseconds or time zone offset; reference loops are skipped
        /// instead of throwing.
        /// </summary>
        private static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            DateFormatString = "yyyy-MM-dd HH:mm:ss",
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore
        };

        /// <summary>
        /// 对象转JSON字符串
        /// </summary>
        public static string JsonSerializer<T>(T t)
        {
            return JsonConvert.SerializeObject(t, settings);
        }

        /// <summary>
        /// JSON字符串转对象
        /// </summary>
        public static T JsonDeserialize<T>(string jsonString)
        {
            return JsonConvert.DeserializeObject<T>(jsonString, settings);
        }
    }
}
