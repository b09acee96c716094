/*
 * Returns every MG menu code and name from mg_menu in id order on the default connection, with no
 * status filter.
 */
using System;
using System.Data;

namespace ClsDatabase
{
    /// <summary>
    /// MG游戏菜单 mg_menu
    /// </summary>
    public class CDBMG_menu
    {
        /// <summary>
        /// 所有菜单
        /// </summary>
        public DataTable loadAllMGMenu()
        {
            ssc.system.manageDB db = new ssc.system.manageDB();
            string sql = "SELECT [mg_menu_code],[mg_menu_name] FROM [mg_menu] ORDER BY [id]";
            return db.getDataTable(sql);
        }
    }
}
