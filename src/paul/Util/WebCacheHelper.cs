/*
 * Typed access to the process-wide HttpRuntime.Cache: Get returns the stored value only when it is
 * a T, and Set inserts with absolute and sliding expiry or removes the key when the value is null.
 */
using System;
using System.Web;
using System.Web.Caching;

namespace paul.Util
{
    /// <summary>
    /// ASP.NET 缓存
    /// </summary>
    public class WebCacheHelper
    {
        /// <summary>
        /// 取缓存项，没有或类型不符时为 default(T)
        /// </summary>
        public T Get<T>(string key)
        {
            object obj = HttpRuntime.Cache.Get(key);
            // A missing key or a value of another type yields default(T) instead of an
            // InvalidCastException.
            if (obj is T)
            {
                return (T)obj;
            }
            return default(T);
        }

        /// <summary>
        /// 写缓存项（参数同 Cache.Insert）
        /// </summary>
        public void Set(string key, object value, DateTime absoluteExpiration, TimeSpan slidingExpiration)
        {
            // Cache.Insert does not accept null values, so null means removal.
            if (value == null)
            {
                HttpRuntime.Cache.Remove(key);
                return;
            }
            HttpRuntime.Cache.Insert(key, value, null, absoluteExpiration, slidingExpiration);
        }
    }
}
