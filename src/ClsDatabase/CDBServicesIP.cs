/*
 * Returns the address and name of each servicesip row whose enabled flag is '是', ordered by
 * order_key.
 */
using System;
using System.Data;

namespace ClsDatabase
{
    /// <summary>
    /// 线路地址 servicesip
    /// </summary>
    public class CDBServicesIP
    {
        /// <summary>
        /// 所有启用的线路，按 order_key 排序
        /// </summary>
        public DataTable GetAll()
        {
            ssc.system.manageDB db = new ssc.system.manageDB();
            string sql = "SELECT [address],[name] FROM [servicesip] WHERE [enabled]='是' ORDER BY [order_key]";
            return db.getDataTable(sql);
        }
    }
}
