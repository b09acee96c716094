/*
 * Returns every PT menu code and name from pt_menu in id order on the default connection, with no
 * status filter.
 */
using System;
using System.Data;

namespace ClsDatabase
{
    /// <summary>
    /// PT游戏菜单 pt_menu
    /// </summary>
    public class CDBPT_menu
    {
        /// <summary>
        /// 所有菜单
        /// </summary>
        public DataTable loadAllPTMenu()
        {
            ssc.system.manageDB db = new ssc.system.manageDB();
            string sql = "SELECT [pt_menu_code],[pt_menu_name] FROM [pt_menu] ORDER BY [id]";
            return db.getDataTable(sql);
        }
    }
}
