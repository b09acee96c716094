/*
 * A string-keyed dictionary whose Add overwrites an existing name instead of throwing, and whose
 * ToString produces JSON through JSONConvert.
 */
using System;
using System.Collections.Generic;

namespace paul.json
{
    /// <summary>
    /// JSON对象：名称到值的有序集合，ToString() 得到JSON文本
    /// </summary>
    public class JSONObject : Dictionary<string, object>
    {
        /// <summary>
        /// 设置名称的值（同名时覆盖）
        /// </summary>
        public new void Add(string key, object value)
        {
            // This Add hides the base method, so calls made through a Dictionary reference still
            // throw on a duplicate key.
            this[key] = value;
        }

        public override string ToString()
        {
            return JSONConvert.SerializeObject(this);
        }
    }
}
