/*
 * Asks the database for GETDATE() so that times follow the database clock. When the scalar comes
 * back null, the web server's DateTime.Now is used instead.
 */
using System;

namespace ClsDatabase
{
    /// <summary>
    /// 数据库服务器信息
    /// </summary>
    public static class CDBServer
    {
        /// <summary>
        /// 数据库服务器的当前时间
        /// </summary>
        public static DateTime GetServerCurrentTime()
        {
            ssc.system.manageDB db = new ssc.system.manageDB();
            object obj = db.GetScalar("SELECT GETDATE()");
            if (obj == null)
            {
                return DateTime.Now;
            }
            return Convert.ToDateTime(obj);
        }
    }
}
