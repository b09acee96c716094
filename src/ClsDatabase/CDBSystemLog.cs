/*
 * Appends one row to system_log per call, stamped with the web server's clock. Null arguments are
 * stored as empty strings.
 */
using System;
using System.Data;

namespace ClsDatabase
{
    /// <summary>
    /// 系统日志 system_log
    /// </summary>
    public static class CDBSystemLog
    {
        /// <summary>
        /// 写入一条日志
        /// </summary>
        /// <param name="user_id">用户ID</param>
        /// <param name="log_type">日志类型，如 登录成功、行为可疑</param>
        /// <param name="log_content">内容</param>
        /// <param name="ip">IP</param>
        public static void addlog(string user_id, string log_type, string log_content, string ip)
        {
            ssc.system.manageDB db = new ssc.system.manageDB();
            // user_id and ip are sent as VARCHAR(50) and log_type as NVARCHAR(50). log_content is
            // given no size, so its length comes from the value.
            db.comm.Parameters.Add("@user_id", SqlDbType.VarChar, 50).Value = user_id ?? "";
            db.comm.Parameters.Add("@log_type", SqlDbType.NVarChar, 50).Value = log_type ?? "";
            db.comm.Parameters.Add("@log_content", SqlDbType.NVarChar).Value = log_content ?? "";
            db.comm.Parameters.Add("@ip", SqlDbType.VarChar, 50).Value = ip ?? "";
            // add_time is DateTime.Now on the web server, not the database's GETDATE().
            db.comm.Parameters.Add("@add_time", SqlDbType.DateTime).Value = DateTime.Now;
            string sql = "INSERT INTO [system_log] ([user_id],[log_type],[log_content],[ip],[add_time]) VALUES (@user_id,@log_type,@log_content,@ip,@add_time)";
            db.excuteSQL(sql);
        }
    }
}
