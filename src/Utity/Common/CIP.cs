using System;
using System.Web;

namespace Utity.Common
{
    /// <summary>
    /// 客户端IP
    /// </summary>
    public static class CIP
    {
        /// <summary>
        /// 客户端的真实IP：代理转发时取 X-Forwarded-For 的第一个地址，其次 X-Real-IP，最后是连接地址
        /// </summary>
        public static string GetRealIp(HttpRequestBase request)
        {
            string ip = request.Headers["X-Forwarded-For"];
            if (!string.IsNullOrEmpty(ip))
            {
                // The first entry that is neither empty nor "unknown" is taken, so later proxy
                // hops are ignored.
                foreach (string part in ip.Split(','))
                {
                    string p = part.Trim();
                    if (p.Length > 0 && !"unknown".Equals(p, StringComparison.OrdinalIgnoreCase))
                    {
                        return p;
                    }
                }
            }
            ip = request.Headers["X-Real-IP"];
            if (!string.IsNullOrEmpty(ip))
            {
                return ip.Trim();
            }
            // An empty string is returned when no address is known at all.
            return request.UserHostAddress ?? "";
        }
    }
}
