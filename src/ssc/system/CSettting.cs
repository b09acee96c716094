using System;
using ClsDatabase;

namespace ssc.system
{
    /// <summary>
    /// 系统参数（system_config，见 CDBSystem_config）
    /// </summary>
    public static class CSettting
    {
        /// <summary>
        /// 读取参数值（允许缓存）
        /// </summary>
        public static string getSetting(string key)
        {
            return new CDBSystem_config().GetInfo(key);
        }

        /// <summary>
        /// 读取参数值；isCache=false 时直接读数据库
        /// </summary>
        public static string getSetting(string key, bool isCache)
        {
            return new CDBSystem_config().GetInfo(key, isCache);
        }
    }
}
