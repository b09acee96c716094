using System;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace ClsDatabase
{
    /// <summary>
    /// Names of the tables that are split by month. Bets and money orders are kept in monthly
    /// tables (lottery_bet_yyyyMM, money_order_yyyyMM), as the callers build them for past
    /// months; the current table is the one of the current month, so a record can be found
    /// again by the month of its date.
    /// </summary>
    public static class CTableName
    {
        /// <summary>
        /// 投注表的列（每月一张 lottery_bet_yyyyMM，都是这些列）
        /// </summary>
        private const string LOTTERY_BET_COLUMNS = "([id] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,"
            + "[order_id] NVARCHAR(50) NOT NULL,[user_id] NVARCHAR(50) NOT NULL,[lottery_type] INT NOT NULL,"
            + "[lottery_pan] NVARCHAR(10) NULL,[expect_number] NVARCHAR(50) NOT NULL,[bet_id] INT NULL,"
            + "[bet_mode] INT NOT NULL DEFAULT 1,[bet_money] DECIMAL(18,4) NOT NULL DEFAULT 0,"
            + "[reward] DECIMAL(18,4) NULL,[account] DECIMAL(18,4) NULL,[return_point] DECIMAL(18,4) NULL,"
            + "[bet_content] NVARCHAR(MAX) NULL,[bet_record] NVARCHAR(MAX) NULL,[bet_record_bz] NVARCHAR(MAX) NULL,"
            + "[bet_record_number] NVARCHAR(50) NULL,[open_number] NVARCHAR(100) NULL,"
            + "[status] NVARCHAR(10) NOT NULL DEFAULT N'否',[date_time] DATETIME NOT NULL DEFAULT GETDATE())";

        private static readonly HashSet<string> ensured = new HashSet<string>();

        /// <summary>
        /// 当月投注表；每个进程每月第一次取表名时，在每个投注库（CUser_lottery_pan）中建好当月的表
        /// </summary>
        public static string GetlotteryBetTableName()
        {
            string name = "lottery_bet_" + DateTime.Now.ToString("yyyyMM");
            lock (ensured)
            {
                if (!ensured.Contains(name))
                {
                    foreach (string conn in paul.SLApi.CUser_lottery_pan.GetAllConnectionString().Values)
                    {
                        createLotteryBetTable(conn, name);
                    }
                    ensured.Add(name);
                }
            }
            return name;
        }

        /// <summary>
        /// 建投注表；表已存在时什么也不做
        /// </summary>
        private static void createLotteryBetTable(string connString, string name)
        {
            ssc.system.manageDB db = new ssc.system.manageDB(connString);
            try
            {
                db.excuteSQL("CREATE TABLE [" + name + "] " + LOTTERY_BET_COLUMNS);
            }
            catch (SqlException)
            {
                // 表已存在
            }
        }

        /// <summary>
        /// 当月资金明细表（不存在时建立）
        /// </summary>
        public static string money_order()
        {
            string name = "money_order_" + DateTime.Now.ToString("yyyyMM");
            CDBMoney_order.CheckTable(name);
            return name;
        }
    }
}
