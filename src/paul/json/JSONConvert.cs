/*
 * Serializes a JSONObject to JSON text using JsonHelper's date format and loop handling.
 */
using System;

namespace paul.json
{
    /// <summary>
    /// JSONObject 转JSON文本
    /// </summary>
    public static class JSONConvert
    {
        public static string SerializeObject(JSONObject obj)
        {
            return JsonHelper.JsonSerializer<JSONObject>(obj);
        }
    }
}
