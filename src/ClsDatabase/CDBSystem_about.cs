/*
 * Looks up one content page in system_about by code and returns its id, code, title and content
 * row, or null when no row has that code. With TOP 1 and no ORDER BY, a duplicate code yields just
 * one of its rows, and which one is not set.
 */
using System;
using System.Data;

namespace ClsDatabase
{
    /// <summary>
    /// 关于我们等页面内容 system_about
    /// </summary>
    public class CDBSystem_about
    {
        /// <summary>
        /// 按代码取一条内容，没有时返回null
        /// </summary>
        public DataRow getSystemAbout4Code(string code)
        {
            ssc.system.manageDB db = new ssc.system.manageDB();
            db.comm.Parameters.Add("@code", SqlDbType.VarChar, 50).Value = code ?? "";
            string sql = "SELECT TOP 1 [id],[code],[title],[content] FROM [system_about] WHERE [code]=@code";
            DataTable dt = db.getDataTable(sql);
            if (dt.Rows.Count > 0)
            {
                return dt.Rows[0];
            }
            return null;
        }
    }
}
