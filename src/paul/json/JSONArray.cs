/*
 * A list of arbitrary values whose ToString serializes it as a JSON array using JsonHelper's
 * shared settings.
 */
using System;
using System.Collections.Generic;

namespace paul.json
{
    /// <summary>
    /// JSON数组，ToString() 得到JSON文本
    /// </summary>
    public class JSONArray : List<object>
    {
        public override string ToString()
        {
            return JsonHelper.JsonSerializer<JSONArray>(this);
        }
    }
}
